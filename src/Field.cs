/*
 * Builds and runs the puzzle board. A coroutine reads the map JSON for the current world and map,
 * lays out a grid of Cell objects inside that world's parent rect, and decodes the difficulty
 * flags. It then either starts a fresh game or restores a saved one from FieldData. A turn runs
 * from CellPressed through CheckMove's breadth-first search and MoveCell's animated flight into
 * CheckMergerCoroutine, which merges equal groups, chains further merges and drops the next pieces
 * through AddNumbersToFieldCoroutine. The activeGame flag is the shared input gate: each step
 * clears it while animating, and only some paths set it back. Flying sprites come from reusable
 * pools and are parked at TempCellPoolPosition afterwards.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Newtonsoft.Json;
using UnityEngine.UI;
using UnityEngine.Networking;

public class Field : MonoBehaviour
{
    /// <summary>
    /// Set false in Start and true only at the end of LoadFieldData, so it marks that a saved board
    /// has been fully restored.
    /// </summary>
    public static bool fieldInit = false;

    /// <summary>
    /// Cached waits shared by all coroutines. A WaitForSeconds holds no per-use state, so one
    /// instance can be yielded many times and no wait allocates a new object.
    /// </summary>
    [HideInInspector] public static YieldInstruction wait_0 = new WaitForSeconds(0f);
    [HideInInspector] public static YieldInstruction wait_01 = new WaitForSeconds(0.1f);
    [HideInInspector] public static YieldInstruction wait_03 = new WaitForSeconds(0.3f);
    [HideInInspector] public static YieldInstruction wait_05 = new WaitForSeconds(0.5f);
    [HideInInspector] public static YieldInstruction wait_1 = new WaitForSeconds(1);
    [HideInInspector] public static YieldInstruction wait_2_3 = new WaitForSeconds(2.3f);

    /// <summary>
    /// Each of these per-world lists is indexed by gameJSON.world (0 to 3 in the radius switch), so
    /// every list needs an entry for each world that is played.
    /// </summary>
    [SerializeField] public List<GameObject> cellPrefab = new List<GameObject>();
    [SerializeField] public List<GameObject> cellSpritePrefabs = new List<GameObject>();
    [SerializeField] public List<Transform> cellParent = new List<Transform>();
    [SerializeField] public List<Sprite> cellSprite = new List<Sprite>();
    [SerializeField] public List<Sprite> cellSecondSprite = new List<Sprite>();
    [SerializeField] public List<Color> fireColor = new List<Color>();
    [SerializeField] public List<GameObject> fencePrefab = new List<GameObject>();

    public GameObject lineSnakePrefab;
    public Transform PoolParentTransform;
    public Transform PoolNextParentTransform;
    public Transform PoolMagicScoreParentTransform;
    public Transform MagicTargetTransform;
    public GameObject MagicScorePrefab;
    [SerializeField] private ParticleSystem MagicPS;

    /// <summary>
    /// Parking spot for pooled sprites once their flight ends. It is taken from a freshly
    /// instantiated pool object, so it is the pool parent's own position.
    /// </summary>
    [HideInInspector] public Vector3 TempCellPoolPosition = Vector3.zero;
    /// <summary>
    /// Number of cell sprites created up front by SetCellSpritePool. GetCellSpriteFromPool adds
    /// more whenever none is free, so this is only a starting size.
    /// </summary>
    public int CellPoolAmount = 10;
    public List<GameObject> PoolOfCellSprites = new List<GameObject>();
    public int NextCellPoolAmount = 5;
    public List<GameObject> PoolOfNextCellSprites = new List<GameObject>();
    public int MagicScorePoolAmount = 1;
    public List<GameObject> PoolOfMagicScoreSprites = new List<GameObject>();
    /// <summary>
    /// Set true when a magic-score sprite reaches its target. Nothing in this class sets it back to
    /// false.
    /// </summary>
    public bool startAddScore = false;

    [SerializeField] private Transform textFailMove;
    public Animator FailMoveAnimator;

    private MapJSON mapJSON;
    public List<Snake> snake = new List<Snake>();

    public float moveSpeed = 10;
    public float failTime = 0.5f;
    public int width = 7;
    public int height = 8;
    /// <summary>
    /// Number of next pieces dropped per turn. It is overwritten by the map's countBorn and can be
    /// changed with ChengeCount. CheckReadyNextCellCoroutine and the landed-piece counter compare
    /// against it.
    /// </summary>
    public int count = 5;

    /// <summary>
    /// Cells in row-major order, top row first, so index = row * width + column. Saved cell values,
    /// excludeCell entries and rocketFail flags all rely on this order.
    /// </summary>
    public List<Cell> cell = new List<Cell>();
    public List<NextCell> nextCell = new List<NextCell>();
    /// <summary>
    /// Input gate checked by CellPressed. Moves, merges and drops clear it, and it is set back only
    /// when a path decides the board has settled.
    /// </summary>
    public bool activeGame = true;

    private static Field _instance;

    /// <summary>
    /// The four flags below are decoded from bits 0 to 3 of the difficulty value in CreateField.
    /// </summary>
    public bool dragon;  // Драконы
    public bool birth;  // Удвоение
    public bool greatMerger;  // Великан
    public bool secondChain;  // Двойная цепочка

    public GameObject nextCellPrefab;

    public Transform nextCellParent;
    public bool activeHelper = false;

    public bool activeDisaster = false;  //если чуть не закончилось время на Землерясение или Нло - запрет хода

    public bool gameOver = false;

    [HideInInspector]
    public Cell pressedCell;

    private Cell targetCell;

    /// <summary>
    /// Breadth-first search result from CheckMove. Each entry carries its step count in
    /// Cell.weight. MoveCell reads and prunes it, so the two must run as a pair with no other
    /// search in between.
    /// </summary>
    private List<Cell> trace = new List<Cell>();

    [SerializeField]
    public List<Cell> RocketFailCell;

    /// <summary>
    /// Refers to the first Field that ran Awake. Later instances do not replace it.
    /// </summary>
    public static Field Instance
    {
        get
        {
            return _instance;
        }
    }

    /// <summary>
    /// Search radius for neighbour lookups in CheckMove, MoveCell, GetMergeList and RuinFence. It
    /// is set per world from the grid spacing, so it decides which cells count as adjacent.
    /// </summary>
    public float radius;
    /// <summary>
    /// World-space corners of the world's cell parent rect, in the GetWorldCorners order: 0 is
    /// bottom-left and 2 is top-right.
    /// </summary>
    public Vector3[] corners;
    public CellLightControll CellLightControll;

    /// <summary>
    /// Helper flags and prices are overwritten from the save in LoadFieldData. A new game keeps the
    /// inspector values.
    /// </summary>
    [HideInInspector]
    public bool helper0 = false;

    [HideInInspector]
    public bool helper1 = false;

    [HideInInspector]
    public bool helper2 = false;

    [HideInInspector]
    public bool helper3 = false;

    [HideInInspector]
    public bool helper4 = false;

    public int helperPrice0 = 250;
    public int helperPrice1 = 100;
    public int helperPrice2 = 350;
    public int helperPrice3 = 150;
    public int helperPrice4 = 200;

    /// <summary>
    /// Shared result buffers, reassigned by every physics query in this class. After any helper
    /// such as GetCellOfNumber runs, they hold that helper's results, not the caller's.
    /// </summary>
    private Collider2D[] close;
    private RaycastHit2D[] hit;

    //addNumberCount нужен для подстраховки того как не учитываются getComponent<ference>.knockFence(alien)
    //из-за этого происходили фактические превышения countBorn в next Cell
    private int addNewNumberCount { get; set; }

    /// <summary>
    /// Only the first Field becomes Instance. GameManager.Init still runs for every Field that
    /// wakes.
    /// </summary>
    private void Awake()
    {
        if (_instance == null)
        {
            _instance = this;
        }

        GameManager.Instance.Init();
    }

    void Start()
    {
        // Cleared until LoadFieldData finishes restoring a save.
        fieldInit = false;

        // The fail-move text starts hidden. The "NoWay" animation played from ShowFailTrace is
        // what shows it.
        if (textFailMove != null)
        {
            textFailMove.gameObject.SetActive(false);
        }

        GameManager.Instance.UpdateCanvasScaler();

        StartCoroutine(CreateField());
    }

    /// <summary>
    /// Builds the StreamingAssets path of the map file as World{w}Map{m}.json. When a MapJSON is
    /// given, its world and map fields take the place of the two numbers.
    /// </summary>
    string MapDataPath(int world, int map, MapJSON json = null)
    {
        string path = null;

        if(json == null)
        {
            path = Application.streamingAssetsPath + "/Maps/World" + world + "Map" + map + ".json";
        }
        else
        {
            path = Application.streamingAssetsPath + "/Maps/World" + json.world + "Map" + json.map + ".json";
        }
      
        return path;
    }

    /// <summary>
    /// Runs the whole field setup over several frames: leaderboard registration, map load, grid
    /// layout, excluded cells, difficulty flags, then either a new game or a restored one. Each
    /// grid row yields a frame, so the board is built over at least height frames.
    /// </summary>
    IEnumerator CreateField()
    {
        yield return null;
        GameManager.Instance.UpdateADS();
        
        LeaderboardsController.Instance.RegisterScoreOnLeaderboard(
            FieldData.Instance.gameJSON.LeaderboardName(),
            World.GetMaxScore(FieldData.Instance.gameJSON.world, FieldData.Instance.gameJSON.map),
            null);

        yield return null;

        // Reads the map straight from disk when File can see it. Otherwise it falls back to WWW,
        // which can fetch StreamingAssets paths that the file API cannot open.
        if (File.Exists(MapDataPath(FieldData.Instance.gameJSON.world, FieldData.Instance.gameJSON.map, null)))
        {
            string json = File.ReadAllText(MapDataPath(FieldData.Instance.gameJSON.world, FieldData.Instance.gameJSON.map, null));

            mapJSON = JsonConvert.DeserializeObject<MapJSON>(json);

            Debug.Log("Map LOADED");
        }
        else
        {
            Debug.LogWarning("Map NOT FINDED!!!!");

            WWW reader = new WWW(MapDataPath(FieldData.Instance.gameJSON.world, FieldData.Instance.gameJSON.map, null));
            yield return reader;

            string json = reader.text;
            mapJSON = JsonConvert.DeserializeObject<MapJSON>(json);
        }

        CloudsController.Instance.UpdateClouds();

        // The map decides the grid size and the number of pieces dropped per turn, replacing the
        // inspector defaults.
        width = mapJSON.width; height = mapJSON.height; count = mapJSON.countBorn;

        corners = new Vector3[4];
        cellParent[FieldData.Instance.gameJSON.world].GetComponent<RectTransform>().GetWorldCorners(corners);
        // Bottom-left (CLD) and top-right (CRU) corners of the rect. Cells span the rect edge to
        // edge, so spacing is span / (cells - 1). For example, x from -3 to 3 with width 7 gives
        // deltaX = 1, and cells sit at x = -3, -2, ..., 3.
        float CLDx = corners[0].x; float CLDy = corners[0].y;
        float CRUx = corners[2].x; float CRUy = corners[2].y;
        float CZ = corners[0].z;
        float deltaX = (CRUx - CLDx) / (width - 1); float deltaY = (CRUy - CLDy) / (height - 1);

        // Neighbour radius per world, scaled from the spacing. In world 0 it equals deltaX, so
        // only cells about one column away fall inside it. Smaller factors in the other worlds
        // narrow it to suit their layouts.
        switch (FieldData.Instance.gameJSON.world)
        {
            case 0: radius = deltaX; break;
            case 1: radius = deltaX * 0.6f; break;
            case 2: radius = deltaY * 0.6f; break;
            case 3: radius = deltaX * 0.8f; break;
        }

        // Rows are placed from the top edge down, because y = CRUy - deltaY * row.
        for (int iy = 0; iy < height; iy++)
        {
            yield return null;

            for (int c = 0; c < width; c++)
            {
                Vector3 cpos = Vector3.zero;
                cpos.x = CLDx + deltaX * c;
                cpos.y = CRUy - deltaY * iy;
                Quaternion q = Quaternion.identity;

                // In worlds 0 and 2, odd columns are raised by half a row, which staggers the
                // grid. Worlds 1 and 3 keep a plain square layout.
                switch (FieldData.Instance.gameJSON.world)
                {
                    case 0:
                        if (c % 2 != 0){
                            cpos.y = cpos.y + deltaY / 2;
                        }
                        break;
                    case 1:
                        break;
                    case 2:
                        if (c % 2 != 0)
                        {
                            cpos.y = cpos.y + deltaY / 2;
                        }
                        break;
                }

                GameObject clon;
                cpos.z = CZ;
                clon = Instantiate(cellPrefab[FieldData.Instance.gameJSON.world], cpos, q, transform);
                clon.name = "Cell" + cell.Count;
                // Each cell shows its own list index, which is the same index used by saves and
                // excludeCell.
                clon.GetComponent<Cell>().text.text = cell.Count.ToString();
                clon.GetComponent<Cell>().image.transform.rotation = Quaternion.identity;
                clon.GetComponent<Cell>().text.transform.rotation = Quaternion.identity;
                clon.SetActive(true);
                cell.Add(clon.GetComponent<Cell>());
            }
        }

        // Excluded cells are set to -1. GetEmptyCells and CheckMove only accept 0, so these cells
        // never take pieces or paths.
        List<int> exclude = new List<int>();
        exclude.AddRange(mapJSON.excludeCell);

        for (int i = 0; i < exclude.Count; i++)
        {
            cell[exclude[i]].SetNumber(-1, false);
        }

        // A stored "LastDificulty" value takes priority over the map's own difficulty.
        int df = 0;
        if (PlayerPrefs.HasKey("LastDificulty")) df = PlayerPrefs.GetInt("LastDificulty");
        else df = mapJSON.difficulty;

        // Bits, lowest first, set dragon, birth, greatMerger and secondChain. For example, 5
        // (binary 0101) gives dragon = true, birth = false, greatMerger = true and secondChain =
        // false.
        dragon = (df % 2) == 1; df = df / 2;
        birth = (df % 2) == 1; df = df / 2;
        greatMerger = (df % 2) == 1; df = df / 2;
        secondChain = (df % 2) == 1;

        // With no saved field JSON, a new game starts: snakes come from the map, the score resets,
        // the first next pieces are made, and they are dropped at once. Otherwise the saved state
        // is applied.
        if (FieldData.Instance.json == null)
        {
            snake.AddRange(mapJSON.snake);
            foreach (Snake s in snake)
            {
                s.CreateSnake();
            }

            Disaster.Instance.CreateCountdown();
            Score.Instance.score = 0;
            CreateNextNumbers();
            RocketData.Instance.UpdateRocketValue();
            CellLightControll.GetCellLight();
            StartCoroutine(AddNumbersToFieldCoroutine());

        }
        else
        {
            LoadFieldData();

        }

        // One second later, registers social achievements. If any "recommended" key exists,
        // "Recommendation" is registered. When all networks are also connected, "PartyAnimal" is
        // queued to register a second after that achievement's window closes. Without a
        // recommendation, "PartyAnimal" is registered directly.
        GameManager.Instance.InvokeWithDelay(
            GameManager.wait_1,
            delegate {
                if (PlayerPrefs.HasKey("isFacebookRecommended") == true ||
                    PlayerPrefs.HasKey("isGoogleRecommended") == true ||
                    PlayerPrefs.HasKey("isTwitterRecommended") == true)
                {
                    if (PlayerPrefs.HasKey("isAllSocialConnected") == true)
                    {
                        Achievements.ActionOnCloseAchievement =
                            delegate {
                                GameManager.Instance.InvokeWithDelay(GameManager.wait_1, delegate {
                                    Achievements.RegisterAchievement("PartyAnimal");
                                });
                            };
                    }
                    Achievements.RegisterAchievement("Recommendation");
                }
                else
                {
                    if (PlayerPrefs.HasKey("isAllSocialConnected") == true)
                    {
                        Achievements.RegisterAchievement("PartyAnimal");
                    }
                }
            }
        );
    }

    /// <summary>
    /// Copies every saved value back into this field and into the Score, Disaster, RocketData,
    /// GameOverPanel and helper state. It then rebuilds the cells, next pieces, snakes and pools,
    /// and finally re-runs the game-over check.
    /// </summary>
    private void LoadFieldData()
    {
        GameOverPanel.Instance.videoViewed = FieldData.Instance.json.videoViewed;
        gameOver = FieldData.Instance.json.gameOver;
        Score.Instance.score = FieldData.Instance.json.score;
        Score.Instance.fullScore = FieldData.Instance.json.fullScore;
        Score.Instance.ShowScore();
        Score.Instance.ShowFullScore();
        CellLightControll.GetCellLight();
        Disaster.Instance.tornado = FieldData.Instance.json.tornado;
        Disaster.Instance.ufo = FieldData.Instance.json.ufo;
        Disaster.Instance.ufoPut = FieldData.Instance.json.ufoPut;
        Disaster.Instance.mayUfoPut = FieldData.Instance.json.mayUfoPut;
        Disaster.Instance.earth = FieldData.Instance.json.earth;
        Disaster.Instance.meteorit = FieldData.Instance.json.meteorit;
        Disaster.Instance.armagedon = FieldData.Instance.json.armagedon;
        RocketData.Instance.currentRocketStart = FieldData.Instance.json.currentRocketStart;
        RocketData.Instance.UpdateRocketValue();

        // A negative armagedon value triggers a delayed game-over check, 0.1 s later.
        if (Disaster.Instance.armagedon < 0)
        {
            Disaster.Instance.InvokeWithDelay(wait_01, delegate { CheckGameOver(); });
        }

        helper0 = FieldData.Instance.json.helper0;
        helper1 = FieldData.Instance.json.helper1;
        helper2 = FieldData.Instance.json.helper2;
        helper3 = FieldData.Instance.json.helper3;
        helper4 = FieldData.Instance.json.helper4;
        helperPrice0 = FieldData.Instance.json.helperPrice0;
        helperPrice1 = FieldData.Instance.json.helperPrice1;
        helperPrice2 = FieldData.Instance.json.helperPrice2;
        helperPrice3 = FieldData.Instance.json.helperPrice3;
        helperPrice4 = FieldData.Instance.json.helperPrice4;

        // Saved cell values map to cells by index, so the saved board must come from a map with
        // the same cell count. A value of -2 also marks the cell as a rocket-fail cell.
        for (int i = 0; i < cell.Count; i++)
        {
            cell[i].SetNumber(FieldData.Instance.json.cell[i], false);
            cell[i].rocketFail = FieldData.Instance.json.rocketFail[i];
            if (FieldData.Instance.json.cell[i] == -2)
            {
                RocketFailCell.Add(cell[i]);
            }
        }

        for (int i = 0; i < FieldData.Instance.json.nextCell.Count; i++)
        {
            GameObject clon = GetCellSpriteFromPool(
                                FieldData.Instance.gameJSON.world,
                                Vector3.zero,
                                PoolNextParentTransform,
                                PoolOfNextCellSprites,
                                instObject: nextCellPrefab);
            clon.GetComponent<NextCell>().SetNumber(FieldData.Instance.json.nextCell[i]);
            clon.SetActive(true);
            nextCell.Add(clon.GetComponent<NextCell>());
        }

        // Clears the snakes before adding the saved ones, so snakes are not duplicated.
        snake.Clear();
        snake.AddRange(FieldData.Instance.json.snake);
        foreach (Snake s in snake)
        {
            s.CreateSnake();
        }

        // Pre-fills the flying-cell and magic-score pools. On the new-game path nothing pre-fills
        // them, and GetCellSpriteFromPool creates objects as needed.
        SetCellSpritePool(FieldData.Instance.gameJSON.world, CellPoolAmount, PoolParentTransform, PoolOfCellSprites, instObjectList: cellSpritePrefabs);
        SetCellSpritePool(FieldData.Instance.gameJSON.world, MagicScorePoolAmount, PoolMagicScoreParentTransform, PoolOfMagicScoreSprites, instObject: MagicScorePrefab);

        fieldInit = true;
        // Runs after fieldInit is set, so the alarms reflect the restored board. A saved game-over
        // state reopens the game-over panel.
        CheckGameOver();
        if (gameOver)
        {
            GameOver();
        }
    }

    /// <summary>
    /// Adds count next pieces, each with a fresh random value, to nextCell in order.
    /// AddNumbersToFieldCoroutine consumes them in that order.
    /// </summary>
    private void CreateNextNumbers()
    {
        for (int i = 0; i < count; i++)
        {
            GameObject clone = GetCellSpriteFromPool(
                                FieldData.Instance.gameJSON.world,
                                Vector3.zero,
                                PoolNextParentTransform,
                                PoolOfNextCellSprites,
                                instObject: nextCellPrefab);
            clone.GetComponent<NextCell>().SetNumber(GetRandomNumber());
            clone.SetActive(true);
            nextCell.Add(clone.GetComponent<NextCell>());
        }
    }

    /// <summary>
    /// Range(1, 4) on integers excludes 4, so the base value is 1, 2 or 3. With secondChain, a
    /// further coin flip adds 10, giving 11, 12 or 13 half of the time.
    /// </summary>
    private int GetRandomNumber()
    {
        int risk = UnityEngine.Random.Range(1, 4);
        if (secondChain && risk < 4 && UnityEngine.Random.Range(0, 2) == 0) risk += 10;

        return risk;
    }

    public void AddNumbersToField()
    {
        StartCoroutine(AddNumbersToFieldCoroutine());
    }

    /// <summary>
    /// Drops every next piece onto a different random empty cell, then refills nextCell after a
    /// one-second wait. It blocks input until CheckReadyNextCellCoroutine sees a full nextCell
    /// again.
    /// </summary>
    private IEnumerator AddNumbersToFieldCoroutine()
    {
        activeGame = false;
        // Counts pieces that have landed this drop. MoveNewCell increments it, and
        // CheckMergerCoroutine compares it with count before giving play back.
        addNewNumberCount = 0;
        List<Cell> emptyCell = GetEmptyCells();

        // Game over when there are fewer empty cells than pieces to drop. For example, 3 empty
        // cells and 5 next pieces ends the game before anything moves.
        if (emptyCell.Count < nextCell.Count)
        {
            Debug.LogWarning("Game Over !!!");
            GameOver();
        }
        else
        {
            List<Cell> mergeCell = new List<Cell>();

            foreach (NextCell n in nextCell)
            {
                yield return null;
                // Each chosen cell is removed from emptyCell, so no two pieces in one drop share a
                // target.
                Cell cl = emptyCell[UnityEngine.Random.Range(0, emptyCell.Count)];
                mergeCell.Add(cl);
                emptyCell.Remove(cl);

                // The flight runs alongside this loop. The pieces are hidden and the list cleared
                // below while they fly, because each flight has already copied its piece's number
                // and position in its first frame.
                StartCoroutine(MoveNewCell(n, cl));
            }

            foreach (NextCell n in nextCell)
            {
                n.gameObject.SetActive(false);
            }

            nextCell.Clear();
            yield return wait_1;
            CreateNextNumbers();
        }
        // On the game-over branch the save, readiness wait and end-of-turn step still run.
        // CellPressed keeps refusing input because it checks gameOver first.
        FieldData.Instance.Save();
        StartCoroutine(CheckReadyNextCellCoroutine());
        OnEndTurn();
    }

    /// <summary>
    /// Waits for nextCell to reach count again, which happens after CreateNextNumbers, then one
    /// more frame before input reopens.
    /// </summary>
    private IEnumerator CheckReadyNextCellCoroutine()
    {
        // Берем 5 новых значений из nextCell
        while (nextCell.Count != count)
        {
            yield return null;
        }

        // Ждем ресета nextCell 
        yield return null;
        activeGame = true;
    }

    /// <summary>
    /// Tap handler working as a two-step selection. The first tap on a piece (number &gt; 0)
    /// selects it. Tapping it again deselects it, and tapping another piece switches to it. Tapping
    /// any other cell tries a move there.
    /// </summary>
    public void CellPressed(Cell cl)
    {
        // Input is ignored after game over, while animations have play closed, during a
        // near-expired disaster, and during a score exchange.
        if (gameOver || !activeGame || activeDisaster) { return; }
        if (Score.Instance.exchangeTime) { return; }

        if (activeHelper)
        {
            Helpers.Instance.HelperOnCell(cl);
        }
        else
        {
            if (pressedCell == null)
            {
                if (cl.number > 0)
                {
                    pressedCell = cl;
                    pressedCell.SetStartMove();
                }
            }
            else
            {
                if (pressedCell == cl)
                {
                    pressedCell.UnsetStartMove(false);
                    pressedCell = null;
                }
                else
                {
                    if (cl.number > 0)
                    {
                        pressedCell.UnsetStartMove(true);
                        pressedCell = cl;
                        pressedCell.SetStartMove();
                    }
                    else
                    {
                        // Only cells with number 0 can join the search trace, so tapping an
                        // excluded (-1) or rocket-fail (-2) cell always fails the check below.
                        targetCell = cl;
                        if (CheckMove(pressedCell, targetCell))
                        {
                            targetCell.CellClick();
                            SFX.TargetClick();
                            pressedCell.SpriteIdleAnimation.SetAnimType(0);
                            StartCoroutine(MoveCell());
                        }
                        else
                        {
                            pressedCell.UnsetStartMove(true);
                            SFX.WrongMove();
                            pressedCell = null;
                            StartCoroutine(ShowFailTrace());
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Breadth-first search from start over empty cells. A neighbour joins if it lies within radius
    /// and no Fence collider sits on the line between the two cells. Each added cell's weight is
    /// its step count. For example, start 0, its open neighbours 1, their open neighbours 2. It
    /// stops with true once finish is in trace, or with false when every queued cell has been
    /// expanded.
    /// </summary>
    bool CheckMove(Cell start, Cell finish)
    {
        trace.Clear();
        trace.Add(start);
        // The start cell keeps weight 0, which MoveCell uses as the end of its backward walk.
        start.weight = 0;

        int i = 0;

        while (!trace.Contains(finish))
        {
            close = Physics2D.OverlapCircleAll(trace[i].transform.position, radius);
            for (int c = 0; c < close.Length; c++)
            {
                Cell cl = close[c].GetComponent<Cell>();
                if (cl != null && cl.number == 0 && !trace.Contains(cl))
                {
                    hit = Physics2D.LinecastAll(trace[i].transform.position, cl.transform.position);
                    bool noFence = true;

                    foreach (RaycastHit2D h in hit)
                    {
                        if (h.collider.GetComponent<Fence>() != null)
                        {
                            noFence = false;
                        }
                    }

                    if (noFence)
                    {
                        trace.Add(cl);
                        cl.weight = (trace[i].weight + 1);
                    }
                }
            }

            // trace serves as the queue: i is the next cell to expand, and the search is exhausted
            // once i catches up with the list's length.
            i++;

            if (i == trace.Count)
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Turns the search result into one path and flies the selected piece along it. It then hands
    /// the landed piece to CheckMerger with addNums true, which treats the move as a player turn.
    /// </summary>
    IEnumerator MoveCell()
    {
        activeGame = false;

        if (pressedCell != null)
        {
            if (pressedCell.number == 5) //Звук драконоборца
            {
                pressedCell.SoundChooseUnit(pressedCell.number, true);
            }
        }

        SFX.MoveUnit();
        Cell lastCell = targetCell;

        // Drops other cells that share the target's weight. Index 0, the start cell, is never
        // removed because the loop stops at 1.
        for (int i = (trace.Count - 1); i > 0; i--)
        {
            if (trace[i].weight == lastCell.weight && trace[i] != lastCell)
            {
                trace.Remove(trace[i]);
            }
        }

        // Walks back from the target. At each step it takes a fence-free neighbour with a lower
        // weight that is still in trace, and removes the other cells with that weight. The
        // trace.Contains test is needed because cells outside this search keep weights from
        // earlier searches. When the walk reaches weight 0, trace holds the start and one cell per
        // step, in order.
        while (lastCell.weight > 0)
        {
            close = Physics2D.OverlapCircleAll(lastCell.transform.position, radius);

            for (int i = 0; i < close.Length; i++)
            {
                Cell cl = close[i].GetComponent<Cell>();
                bool noFence = true;

                if (cl != null)
                {
                    hit = Physics2D.LinecastAll(cl.transform.position, lastCell.transform.position);

                    foreach (RaycastHit2D h in hit)
                    {
                        if (h.collider.GetComponent<Fence>() != null)
                        {
                            noFence = false;
                        }
                    }
                }

                if (noFence && cl != null && cl.weight < lastCell.weight && trace.Contains(cl))
                {
                    lastCell = cl;

                    for (int j = (trace.Count - 1); j > 0; j--)
                    {
                        if (trace[j].weight == lastCell.weight && trace[j] != lastCell)
                        {
                            trace.RemoveAt(j);
                        }
                    }

                    // Setting i past the end stops the scan once one predecessor is found.
                    i = close.Length;
                }
            }
        }

        GameObject mCell = GetCellSpriteFromPool(
            FieldData.Instance.gameJSON.world,
            Vector3.zero,
            PoolParentTransform,
            PoolOfCellSprites,
            cellSpritePrefabs);
        // Place the sprite at the start cell, copy the number onto it, then clear the start cell,
        // so the piece exists only on the sprite during the flight.
        mCell.transform.position = pressedCell.transform.position;
        mCell.transform.rotation = Quaternion.identity;
        TrailRenderer tr = mCell.GetComponent<TrailRenderer>();
        mCell.GetComponent<CellSprite>().SetNumber(pressedCell.number, true);
        pressedCell.ClearCell(false, true);
        pressedCell = null;

        PoolObject po = mCell.GetComponent<PoolObject>();
        if (po != null)
        {
            po.Image.enabled = true;
            po.Trail.enabled = true;
            mCell.SetActive(true);
        }
        else
        {
            mCell.SetActive(true);
        }

        // A trail without a PoolObject is turned on one frame after the sprite has been placed, so
        // the trail starts from the start cell.
        yield return null;

        if (po == null && tr != null)
        {
            tr.enabled = true;
        }

        yield return null;

        // Visits each path cell in turn from index 1, since index 0 is where the sprite already
        // is. MoveTowards moves at most moveSpeed * deltaTime per frame. For example, 10 units/s
        // at 60 fps gives about 0.17 units per frame. A leg ends once the squared gap is at most
        // 0.001, a gap of about 0.03.
        for (int i = 1; i < trace.Count; i++)
        {
            Vector3 nextPos = trace[i].transform.position;
            while ((nextPos - mCell.transform.position).sqrMagnitude > 0.001f)
            {
                mCell.transform.position = Vector3.MoveTowards(mCell.transform.position, nextPos, moveSpeed * Time.deltaTime);
                yield return null;
            }
        }

        // The target takes the number carried by the sprite, not a value read from pressedCell,
        // because pressedCell was cleared before the flight.
        targetCell.SetNumber(mCell.GetComponent<CellSprite>().number, false);

        if (po != null)
        {
            po.Image.enabled = false;
            po.Trail.enabled = false;
            po.WaitForReady();
        }
        else
        {
            if (tr != null)
            {
                tr.enabled = false;
            }
            mCell.SetActive(false);
        }

        yield return null;
        // One frame after being hidden, the sprite is parked back at the pool position.
        mCell.transform.position = TempCellPoolPosition;
        CheckMerger(targetCell, true);
    }

    /// <summary>
    /// Plays vibration now and starts the "NoWay" fail animation one frame later.
    /// </summary>
    IEnumerator ShowFailTrace()
    {
        Sound.PlayVibro();
        Debug.Log("ShowFailTrace");
        yield return null;
        FailMoveAnimator.Play("NoWay");
    }

    public void CheckMerger(Cell clm, bool addNums = false)
    {
        StartCoroutine(CheckMergerCoroutine(clm, addNums));
    }

    /// <summary>
    /// Resolves merges at clm. A connected group of its number that reaches the threshold collapses
    /// into clm, which goes up by one and is checked again for a chained merge. With addNums true
    /// (a player move), it also drops the next pieces, moves snakes and saves. Without a merge, the
    /// no-merge branch starts the drop or reopens play once all new pieces have landed.
    /// </summary>
    private IEnumerator CheckMergerCoroutine(Cell clm, bool addNums)
    {
        if (clm.number > 0)
        {
            List<Cell> merger = GetMergeList(clm);

            // The group size includes clm. For example, four connected 2s merge normally, and
            // greatMerger raises the need to six.
            int countMerger = greatMerger ? 6 : 4;
            if (merger.Count > countMerger - 1)
            {
                if (clm.number != 7)
                {
                    Score.Instance.AddScore(clm.number, merger.Count);
                }
                // A boom plays for groups of five or more, counted before clm is removed from the
                // list.
                if (merger.Count > 4)
                {
                    clm.PS_BigBoom.Play();
                    SFX.BigBoom();
                }
                merger.Remove(clm);
                // StartCoroutine runs MoveMergeCell up to its first yield at once, so each sprite
                // reads its cell's number before the ClearCell(false) on the next line runs.
                foreach (Cell c in merger)
                {
                    RuinFence(c);
                    StartCoroutine(MoveMergeCell(c, clm));
                    c.ClearCell(false);
                }
                yield return null;
                // Checked a frame later, since an effect during that frame may have cleared clm.
                // The number count here is after clm was removed, so the MasterBreeder case needs
                // at least six 5s in all.
                if (clm.number > 0)
                {
                    if (merger.Count > 4 && clm.number == 5)
                    {
                        Debug.Log("Master Breeder!!!!!");
                        Disaster.Instance.InvokeWithDelay(wait_05, delegate { Achievements.ActionOnCloseAchievement = delegate { activeGame = true; }; Achievements.RegisterAchievement("MasterBreeder"); });
                        yield return wait_1;
                        // For a big merge of 5s, the level-up waits until the achievement window
                        // closes and gives play back (at once when it was already earned).
                        while (!activeGame)
                        {
                            yield return null;
                        }
                    }
                    clm.SetNumber(clm.number + 1, true);
                }
                // Chained check: the raised number may now touch enough equal neighbours. For
                // example, three 4s next to a 3 that becomes 4 merge again. The chained call uses
                // addNums false, so it starts no further drop.
                CheckMerger(clm, false);
                FieldData.Instance.Save();
                // With birth, a merging player move still drops new pieces. Without it, a merging
                // move drops nothing and play reopens at once.
                if (birth)
                {
                    if (addNums)
                    {
                        StartCoroutine(AddNumbersToFieldCoroutine());
                    }
                }
                if (addNums)
                {
                    // clm becomes 5 here only when a group of 4s merged. Every pass of
                    // CheckAlienHiHi then searches around clm.
                    if (clm.number == 5){
                        CheckAlienHiHi(merger, clm);
                    }
                    // With birth, the new pieces give play back once they have landed.
                    if (!birth)
                    {
                        CheckGameOver();
                        activeGame = true;
                    }
                }
            }
            else
            {
                if (addNums)
                {
                    StartCoroutine(AddNumbersToFieldCoroutine());
                }
                else
                {
                    // Play reopens only when the last piece of the current drop has settled
                    // without a merge, which is when the landed count equals count.
                    if (addNewNumberCount == count)
                    {
                        activeGame = true;
                        CheckGameOver();
                    }
                }

                // While a helper is active, a board with no empty cell ends the game.
                if (activeHelper)
                {
                    if (GetEmptyCells().Count < 1)
                    {
                        GameOver();
                    }
                }

                if (clm.number == 7)
                {
                    // The 0.5 here is a fixed world distance, not the field radius.
                    Cell clmOfFive = GetCellOfNumber(clm, 5, 0.5f);
                    if (clmOfFive != null)
                    {
                        clm.AlienHiHi();
                    }
                }
                else if (clm.number == 5)
                {
                    if (addNums)
                    {
                        CheckAlienHiHi(merger);
                    }
                }
            }
            // Snakes advance once per player move, after the merge work, and the board is saved
            // again.
            if (addNums){
                foreach (Snake s in snake)
                {
                    s.MoveSnakeLoop();
                }
                FieldData.Instance.Save();
            }
        }
    }

    /// <summary>
    /// Collects every cell numbered 7 within 0.5 units of the merge cells, with no duplicates, then
    /// calls AlienHiHi on each one once. When clm is given, every pass searches around clm instead
    /// of around mergeList[i].
    /// </summary>
    public void CheckAlienHiHi(List<Cell> mergeList, Cell clm = null)
    {
        List<Cell> aliens = new List<Cell>();

        for (int i = 0; i < mergeList.Count; i++)
        {
            List<Cell> list;
            if (clm == null)
            {
                list = GetCellsOfNumber(mergeList[i], 7, 0.5f);
            }
            else
            {
                list = GetCellsOfNumber(clm, 7, 0.5f);
            }
            if (list != null)
            {
                foreach (Cell c in list)
                {
                    if (aliens.Contains(c) == false)
                    {
                        aliens.Add(c);
                    }
                }
            }
        }

        // Each collected cell is triggered once, after every merge cell has been looked at.
        if (aliens != null)
        {
            foreach (Cell c in aliens)
            {
                c.AlienHiHi();
            }
        }
    }

    public void MagicScoreMove(Cell cl)
    {
        StartCoroutine(MagicScoreMoveCoroutine(cl));
    }

    /// <summary>
    /// Flies a magic-score sprite from the cell to MagicTargetTransform along a sine-wobbled line.
    /// On arrival it plays the particle effect and sound and sets startAddScore.
    /// </summary>
    private IEnumerator MagicScoreMoveCoroutine(Cell cl)
    {
        yield return null;

        GameObject obj = GetCellSpriteFromPool(
                            FieldData.Instance.gameJSON.world,
                            cl.transform.position,
                            PoolMagicScoreParentTransform,
                            PoolOfMagicScoreSprites,
                            instObject: MagicScorePrefab);
        PoolObject po = obj.GetComponent<PoolObject>();
        Vector3 tempPos = obj.transform.position;
        TrailRenderer tr = obj.GetComponent<TrailRenderer>();

        Vector3 startPos = obj.transform.position;
        // The target keeps the sprite's own z, so the flight stays in one plane.
        Vector3 targetPos = new Vector3(MagicTargetTransform.position.x, MagicTargetTransform.position.y, obj.transform.position.z);
        Vector3 targetDistance = targetPos - startPos;
        float magnitude = targetDistance.magnitude;

        Vector3 direction = (targetPos - startPos) / magnitude;
        // LookRotation's pitch holds the direction's vertical angle, which becomes the z rotation.
        // For example, direction (0.6, 0.8) gives pitch 306.87 degrees, so z = -306.87, which is
        // the same as 53.13. The object's local up then leans with the flight line.
        obj.transform.rotation = Quaternion.LookRotation(direction);
        obj.transform.rotation = Quaternion.Euler(0, 0, -obj.transform.rotation.eulerAngles.x);

        float speed = 6f;
        float distance = 0f;
        
        if(po != null)
        {
            po.Image.enabled = true;
            po.Trail.enabled = true;
        }

        obj.SetActive(true);

        yield return null;

        if (po == null && tr != null)
        {
            tr.enabled = true;
        }

        yield return null;

        // tempPos moves along the straight line at 6 units/s, and the shown position is offset
        // sideways by 0.05 * magnitude * sin(distance * 0.5). For example, a 10-unit flight
        // wobbles up to 0.5 units, with one full wave every 4π, about 12.6 units. The flight ends
        // within about 0.71 units of the target, because the squared gap must fall to 0.5.
        while ((obj.transform.position - targetPos).sqrMagnitude > 0.5f)
        {
            float dx = speed * Time.deltaTime;
            distance += dx;
            float dy = 0.05f * magnitude * Mathf.Sin(distance * 0.5f);

            tempPos = tempPos + direction * dx;
            obj.transform.position = tempPos + obj.transform.up * dy;

            yield return null;
        }

        if (po != null)
        {
            po.Image.enabled = false;
            po.Trail.enabled = false;
            po.WaitForReady();
        }
        else
        {
            if(tr != null)
            {
                tr.enabled = false;
            }
            obj.SetActive(false);
        }

        yield return null;

        if (MagicPS != null)
        {
            MagicPS.Play();
        }

        SFX.MagicScore();

        startAddScore = true;
        obj.transform.position = TempCellPoolPosition;
    }

    /// <summary>
    /// Flood fill from clm over cells with clm's number, using the same radius-and-fence test as
    /// CheckMove. merger doubles as the queue, and the result always starts with clm. For example,
    /// a 3 touching two 3s, one of which touches a third 3, gives four cells.
    /// </summary>
    public List<Cell> GetMergeList(Cell clm)
    {
        List<Cell> merger = new List<Cell>();        
        merger.Add(clm);

        for (int i = 0; i < merger.Count; i++)
        {
            close = Physics2D.OverlapCircleAll(merger[i].transform.position, radius);

            foreach (Collider2D c in close)
            {
                Cell cl = c.GetComponent<Cell>();

                if (cl != null)
                {
                    if (cl.number == clm.number && !merger.Contains(cl))
                    {
                        hit = Physics2D.LinecastAll(merger[i].transform.position, cl.transform.position);
                        bool noFence = true;

                        foreach (RaycastHit2D a in hit)
                        {
                            if (a.collider.GetComponent<Fence>() != null)
                            {
                                noFence = false;
                            }
                        }

                        if (noFence == true)
                        {
                            merger.Add(cl);
                        }
                    }
                }
            }
        }

        return merger;
    }

    /// <summary>
    /// Hits every fence on the lines from clf to each cell within radius. A fence crossed by lines
    /// from several cleared cells gets KnockFence once for each such line.
    /// </summary>
    private void RuinFence(Cell clf)
    {
        close = Physics2D.OverlapCircleAll(clf.transform.position, radius);

        foreach (Collider2D c in close)
        {
            Cell cl = c.GetComponent<Cell>();

            if (cl != null)
            {
                hit = Physics2D.LinecastAll(clf.transform.position, cl.transform.position);
                foreach (RaycastHit2D h in hit)
                {
                    if (h.collider.GetComponent<Fence>() != null)
                    {
                        h.collider.GetComponent<Fence>().KnockFence(1);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Flies one merging piece into its target. The source is cleared when the flight starts, and
    /// input stays closed during the flight.
    /// </summary>
    IEnumerator MoveMergeCell(Cell one, Cell target)
    {
        activeGame = false;
        GameObject mCell = GetCellSpriteFromPool(
                            FieldData.Instance.gameJSON.world,
                            Vector3.zero,
                            PoolParentTransform,
                            PoolOfCellSprites,
                            cellSpritePrefabs);
        mCell.transform.position = one.transform.position;
        mCell.transform.rotation = Quaternion.identity;
        TrailRenderer tr = mCell.GetComponent<TrailRenderer>();
        mCell.GetComponent<CellSprite>().SetNumber(one.number, true);
        one.ClearCell(false, true);

        PoolObject po = mCell.GetComponent<PoolObject>();
        if (po != null)
        {
            po.Image.enabled = true;
            po.Trail.enabled = true;
        }
        mCell.SetActive(true);

        yield return null;

        if (po == null && tr != null)
        {
            tr.enabled = true;
        }

        yield return null;

        Vector3 nextPos = target.transform.position;

        while ((nextPos - mCell.transform.position).sqrMagnitude > 0.001f)
        {
            mCell.transform.position = Vector3.MoveTowards(mCell.transform.position, nextPos, moveSpeed * Time.deltaTime);
            yield return null;
        }

        if (po != null)
        {
            po.Image.enabled = false;
            po.Trail.enabled = false;
            po.WaitForReady();
        }
        else
        {
            if (tr != null)
            {
                tr.enabled = false;
            }
            mCell.SetActive(false);
        }

        yield return null;
        mCell.transform.position = TempCellPoolPosition;
    }

    /// <summary>
    /// Flies a next piece from the preview row into target without a trail. It then counts the
    /// landing and either places the number and checks for a merge with addNums false, or, on a
    /// cell that reads -2 on arrival, plays an explosion and loses the piece.
    /// </summary>
    IEnumerator MoveNewCell(NextCell one, Cell target)
    {
        activeGame = false;
        GameObject mCell = GetCellSpriteFromPool(
                            FieldData.Instance.gameJSON.world,
                            Vector3.zero,
                            PoolParentTransform,
                            PoolOfCellSprites,
                            cellSpritePrefabs);
        mCell.transform.position = one.transform.position;
        mCell.transform.rotation = Quaternion.identity;
        mCell.GetComponent<CellSprite>().SetNumber(one.number, false);

        PoolObject po = mCell.GetComponent<PoolObject>();
        if (po != null)
        {
            po.Image.enabled = true;
            po.Trail.enabled = false;
            mCell.SetActive(true);
        }
        else
        {
            mCell.SetActive(true);
        }

        yield return null;

        Vector3 nextPos = target.transform.position;

        while ((nextPos - mCell.transform.position).sqrMagnitude > 0.001f)
        {
            mCell.transform.position = Vector3.MoveTowards(mCell.transform.position, nextPos, moveSpeed * Time.deltaTime);
            yield return null;
        }

        // A piece counts as landed even when a -2 cell destroys it, so the drop still completes.
        addNewNumberCount++;

        if (target.number == -2)
        {
            SFX.Boom();
            target.PS_Boom.Play();
        }
        else
        {
            target.SetNumber(mCell.GetComponent<CellSprite>().number, false);
            CheckMerger(target, false);
        }

        if (po != null)
        {
            po.Image.enabled = false;
            po.Trail.enabled = false;
            po.WaitForReady();
        }
        else
        {
            mCell.SetActive(false);
        }
        mCell.transform.position = TempCellPoolPosition;
    }

    /// <summary>
    /// Pre-creates poolAmount inactive copies under parent. It uses the world's prefab from
    /// instObjectList when given, otherwise instObject. Each copy's spawn position is recorded as
    /// the parking position.
    /// </summary>
    public void SetCellSpritePool(int world, int poolAmount, Transform parent, List<GameObject> PoolList, List<GameObject> instObjectList = null, GameObject instObject = null)
    {
        for (int i = 0; i < poolAmount; i++)
        {
            GameObject clon;
            if (instObjectList != null)
            {
                clon = Instantiate(instObjectList[world], parent);
                TempCellPoolPosition = clon.transform.position;
            }
            else
            {
                clon = Instantiate(instObject, parent);
                TempCellPoolPosition = clon.transform.position;
            }
            clon.SetActive(false);
            PoolList.Add(clon);
        }
    }

    /// <summary>
    /// Returns the first pool object that is inactive and, if it has a PoolObject, marked
    /// readyForGet. That object is flagged as taken. When no object qualifies, a new one is
    /// instantiated and added to the pool. Vector3.zero means "keep the current position", so a
    /// request for the exact origin is not moved there. Every returned object gets local z -200.
    /// </summary>
    public GameObject GetCellSpriteFromPool(int world, Vector3 positionToInst, Transform parent, List<GameObject> PoolList, List<GameObject> instObjectList = null, GameObject instObject = null)
    {
        bool available = false;
        PoolObject poolComp;

        for (int i = 0; i < PoolList.Count; i++)
        {
            poolComp = PoolList[i].GetComponent<PoolObject>();

            if(poolComp != null)
            {
                available = !PoolList[i].activeInHierarchy && poolComp.readyForGet;
            }
            else
            {
                available = !PoolList[i].activeInHierarchy;
            }

            if (available)
            {
                if (poolComp != null)
                {
                    poolComp.readyForGet = false;
                }

                if (positionToInst != Vector3.zero)
                {
                    PoolList[i].transform.position = positionToInst;
                }
                PoolList[i].transform.localPosition = new Vector3(PoolList[i].transform.localPosition.x, PoolList[i].transform.localPosition.y, -200);
                return PoolList[i];
            }
        }

        GameObject clon;

        if (instObjectList != null)
        {
            clon = Instantiate(instObjectList[world], parent);
        }
        else
        {
            if(positionToInst != Vector3.zero)
            {
                clon = Instantiate(instObject, positionToInst, Quaternion.identity, parent);
            }
            else
            {
                clon = Instantiate(instObject, parent);
            }
        }

        // A new object with a PoolObject is marked taken at once. One without a PoolObject is
        // turned off, with its trail disabled, so the caller's SetActive(true) and the trail
        // enabling a frame later behave as for pooled objects.
        poolComp = clon.GetComponent<PoolObject>();
        if (poolComp != null)
        {
            poolComp.readyForGet = false;
        }
        else
        {
            TrailRenderer tr = clon.GetComponent<TrailRenderer>();
            if (tr != null)
            {
                tr.enabled = false;
            }
            clon.SetActive(false);
        }
        if (positionToInst != Vector3.zero)
        {
            TempCellPoolPosition = clon.transform.position;
        }
        clon.transform.localPosition = new Vector3(clon.transform.localPosition.x, clon.transform.localPosition.y, -200);
        PoolList.Add(clon);

        return clon;
    }

    /// <summary>
    /// The disaster countdown moves on only while the game is still running.
    /// </summary>
    private void OnEndTurn()
    {
        if (gameOver == false)
        {
            Disaster.Instance.NextChence();
        }
    }

    /// <summary>
    /// Closes input, records the state, saves it, and opens the game-over panel.
    /// </summary>
    public void GameOver()
    {
        activeGame = false;
        gameOver = true;
        FieldData.Instance.Save();
        GameOverPanel.Instance.ShowPanel();
    }

    /// <summary>
    /// True only when no cell holds a positive number. Excluded (-1) and rocket-fail (-2) cells
    /// count as empty here.
    /// </summary>
    public bool CheckZeroFullCell()
    {
        bool allEmpty = false;
        Cell cl = cell.Find(c => c.number > 0);

        if (cl == null)
        {
            allEmpty = true;
        }
        return allEmpty;
    }

    /// <summary>
    /// Returns the first collider in the overlap result whose cell has targetNumber, or null. The
    /// radius parameter shadows the field, so the default is 0.5 world units.
    /// </summary>
    public Cell GetCellOfNumber(Cell cle, int targetNumber, float radius = 0.5f)
    {
        close = Physics2D.OverlapCircleAll(cle.transform.position, radius);

        for (int c = 0; c < close.Length; c++)
        {
            Cell tcl = close[c].GetComponent<Cell>();
            if (tcl != null && tcl.number == targetNumber)
            {
                return tcl;
            }
        }

        return null;
    }

    /// <summary>
    /// Returns null instead of an empty list when nothing matches, so callers must check for null,
    /// as CheckAlienHiHi does.
    /// </summary>
    public List<Cell> GetCellsOfNumber(Cell cle, int targetNumber, float radius = 0.5f)
    {
        List<Cell> result = new List<Cell>();
        close = Physics2D.OverlapCircleAll(cle.transform.position, radius);

        for (int c = 0; c < close.Length; c++)
        {
            Cell tcl = close[c].GetComponent<Cell>();
            if (tcl != null && tcl.number == targetNumber)
            {
                result.Add(tcl);
            }
        }

        if (result.Count > 0)
        {
            return result;
        }

        return null;
    }

    /// <summary>
    /// Cells with a positive number within radius of cle, or null when there are none.
    /// </summary>
    public List<Cell> GetFullCellsInRadius(Cell cle, float radius = 0.5f)
    {
        List<Cell> result = new List<Cell>();
        close = Physics2D.OverlapCircleAll(cle.transform.position, radius);

        for (int c = 0; c < close.Length; c++)
        {
            Cell tcl = close[c].GetComponent<Cell>();
            if (tcl != null && tcl.number > 0)
            {
                result.Add(tcl);
            }
        }

        if (result.Count > 0)
        {
            return result;
        }

        return null;
    }

    /// <summary>
    /// Only cells with number 0 count. Excluded and rocket-fail cells are left out, so they never
    /// receive dropped pieces.
    /// </summary>
    public List<Cell> GetEmptyCells()
    {
        List<Cell> result = new List<Cell>();

        foreach (Cell c in cell)
        {
            if (c.number == 0)
            {
                result.Add(c);
            }
        }

        return result;
    }

    /// <summary>
    /// With no cell given, returns every cell holding a piece. With a cell given, returns every
    /// cell with the same number, including the given cell itself, and the number may be 0, -1 or
    /// -2.
    /// </summary>
    public List<Cell> GetFullCells(Cell cellType = null)
    {
        List<Cell> result = new List<Cell>();

        foreach (Cell c in cell)
        {
            if (cellType == null)
            {
                if (c.number > 0)
                {
                    result.Add(c);
                }
            }
            else
            {
                if (c.number == cellType.number)
                {
                    result.Add(c);
                }
            }
        }

        return result;
    }

    /// <summary>
    /// Returns cells with exactly this number. Asking for 0 or -1 always returns an empty list,
    /// while -2 returns the rocket-fail cells.
    /// </summary>
    public List<Cell> GetFullCells(int cellTypeNumper)
    {
        List<Cell> result = new List<Cell>();

        foreach (Cell c in cell)
        {
            if (cellTypeNumper != 0 && cellTypeNumper != -1)
            {
                if (c.number == cellTypeNumper)
                {
                    result.Add(c);
                }
            }
        }

        return result;
    }

    /// <summary>
    /// Ends the game when no cell is empty. Otherwise it sets the alarm by free space: at five or
    /// fewer empty cells the game-over alarm shows or pulses. Above five it shows the armagedon
    /// alarm while armagedon is negative, and switches alarms off otherwise.
    /// </summary>
    public void CheckGameOver()
    {
        List<Cell> emptyCells = GetEmptyCells();

        if (emptyCells.Count == 0)
        {
            Debug.LogWarning("Game Over !!!");
            GameOver();
        }
        else if (emptyCells.Count <= 5)
        {
            Debug.Log("GameOver alarm !!!");

            if (Disaster.Instance.armagedon < 0)
            {
                if (Disaster.Instance.Alarms.gameObject.activeInHierarchy)
                    Disaster.Instance.AlarmPulse(Disaster.Instance.GameOverAlarmSprite);
                else
                    Disaster.Instance.AlarmOn(Disaster.Instance.GameOverAlarmSprite);
            }
            else
            {
                // With armagedon not negative and alarms already showing, the pulse gets null
                // rather than the game-over sprite.
                if (Disaster.Instance.Alarms.gameObject.activeInHierarchy)
                    Disaster.Instance.AlarmPulse(null);
                else
                    Disaster.Instance.AlarmOn(Disaster.Instance.GameOverAlarmSprite);
            }
        }
        else if (emptyCells.Count > 5)
        {
            if (Disaster.Instance.armagedon < 0)
            {
                if (Disaster.Instance.Alarms.gameObject.activeInHierarchy)
                    Disaster.Instance.AlarmPulse(Disaster.Instance.ArmagedonAlarmSprite);
                else
                    Disaster.Instance.AlarmOn(Disaster.Instance.ArmagedonAlarmSprite);
            }
            else
            {
                Disaster.Instance.AlarmOff();
            }
        }
    }

    /// <summary>
    /// Revives the game after the video: it reopens play, keeps a random quarter of all cells, and
    /// clears the pieces numbered 1 to 4 among them. For example, 56 cells give 56 / 4 = 14 picked
    /// cells, and only those holding 1 to 4 are emptied. The state is then saved and the panel
    /// hidden.
    /// </summary>
    public void ClearCellAfterVideo()
    {
        activeGame = true;
        gameOver = false;
        FieldData.Instance.json.videoViewed = true;

        List<Cell> freeCells = new List<Cell>();
        freeCells.AddRange(cell);
        int removeAmount = cell.Count / 4;

        // Removing random entries until removeAmount remain picks that many distinct cells.
        while (freeCells.Count > removeAmount)
        {
            freeCells.RemoveAt(UnityEngine.Random.Range(0, freeCells.Count));
        }

        foreach (Cell c in freeCells)
        {
            if (c.number > 0 && c.number < 5)
            {
                c.PS_Boom.Play();
                SFX.Boom();
                c.ClearCell(false);
            }
        }
        GameOverPanel.Instance.videoViewed = true;
        FieldData.Instance.Save();

        GameOverPanel.Instance.panel.SetActive(false);
    }

    /// <summary>
    /// Changes the number of pieces per drop by one. The new value applies from the next
    /// CreateNextNumbers and to the readiness and landing checks.
    /// </summary>
    public void ChengeCount(bool addCount)
    {
        if (addCount) count++;
        else count --;
    }

    public void ActivateDragonSlayer(Cell cl)
    {

    }
}
