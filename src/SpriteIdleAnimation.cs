using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Frame-by-frame idle animation of the unit on a cell, drawn on its own image over the cell;
/// also holds the cell's black hole and region cloud effects.
/// </summary>
public class SpriteIdleAnimation : MonoBehaviour
{
    [SerializeField] private Image animImage;
    [SerializeField] private float frameTime = 0.1f;
    [SerializeField] private List<Sprite> sun = new List<Sprite>();
    [SerializeField] private List<Sprite> flower = new List<Sprite>();
    [SerializeField] private List<Sprite> caterpillar = new List<Sprite>();
    [SerializeField] private List<Sprite> bird = new List<Sprite>();
    [SerializeField] private List<Sprite> human = new List<Sprite>();
    [SerializeField] private List<Sprite> boyScout = new List<Sprite>();
    [SerializeField] private List<Sprite> alien = new List<Sprite>();
    [SerializeField] private List<Sprite> nudeAlien = new List<Sprite>();

    public ParticleSystem regionCloudPS;
    public Sprite BlackHoleSprite;
    public GameObject BlackHole;

    public AnimType AnimType { get; private set; }

    private Dictionary<AnimType, List<Sprite>> allSAnimSprite;
    private List<Sprite> frames;
    private int frame;
    private float timer;

    /// <summary>
    /// The frames of each kind; every AnimType value has a key, Undefined an empty list.
    /// </summary>
    public Dictionary<AnimType, List<Sprite>> AllSAnimSprite
    {
        get
        {
            return allSAnimSprite;
        }
    }

    private void Awake()
    {
        Fill();
    }

    private void Fill()
    {
        allSAnimSprite = new Dictionary<AnimType, List<Sprite>>
        {
            { AnimType.Undefined, new List<Sprite>() },
            { AnimType.Sun, sun },
            { AnimType.Flower, flower },
            { AnimType.Caterpillar, caterpillar },
            { AnimType.Bird, bird },
            { AnimType.Human, human },
            { AnimType.BoyScout, boyScout },
            { AnimType.Alien, alien }
        };
    }

    /// <summary>
    /// Unit numbers 1..7 select their kind, 0 Undefined; the running animation stops.
    /// </summary>
    public void SetAnimType(int number)
    {
        AnimType = (AnimType)number;
        ClearAnimSprites();
    }

    /// <summary>
    /// Plays the frames of the unit, or shows its still sprite when it has none.
    /// </summary>
    public void SetAnimSprites(int number)
    {
        List<Sprite> list;
        if (!AllSAnimSprite.TryGetValue((AnimType)number, out list) || list.Count == 0)
        {
            list = Still(number);
        }
        Play(list);
    }

    public void ClearAnimSprites()
    {
        frames = null;
        animImage.enabled = false;
    }

    public void SetNudeAlien()
    {
        Play(nudeAlien.Count > 0 ? nudeAlien : Still(8));
        SFX.NakedAlien();
    }

    private List<Sprite> Still(int number)
    {
        List<Sprite> cs = Field.Instance.cellSprite;
        return new List<Sprite> { cs[number] };
    }

    private void Play(List<Sprite> list)
    {
        frames = list;
        frame = 0;
        timer = 0;
        animImage.enabled = true;
        animImage.sprite = frames[0];
    }

    private void Update()
    {
        if (frames == null || frames.Count < 2) return;
        timer += Time.deltaTime;
        if (timer < frameTime) return;
        timer -= frameTime;
        frame = (frame + 1) % frames.Count;
        animImage.sprite = frames[frame];
    }
}
