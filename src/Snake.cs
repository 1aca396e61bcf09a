using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A chain of fence segments crawling one step along a looping path of cells after each player
/// move. The state is plain JSON (in maps and in the saved field); the fences are rebuilt from it.
/// </summary>
public class Snake
{
    /// <summary>
    /// Cell indices (row * width + column); each cell is adjacent to the next and the last to the
    /// first.
    /// </summary>
    public List<int> path = new List<int>();
    /// <summary>
    /// Path index of the head; segment k lies on the edge from path[k] to path[k + 1].
    /// </summary>
    public int step;
    /// <summary>
    /// Segment count used when segments is empty (a map's snake).
    /// </summary>
    public int length = 2;
    /// <summary>
    /// Tail first, head last.
    /// </summary>
    public List<FenceJSON> segments = new List<FenceJSON>();

    private List<Fence> fences = new List<Fence>();

    public void CreateSnake()
    {
        if (segments.Count == 0)
        {
            for (int i = length - 1; i >= 0; i--) segments.Add(Segment(step - i));
        }
        fences.Clear();
        for (int i = 0; i < segments.Count; i++) fences.Add(MakeFence(segments[i], i == segments.Count - 1));
    }

    /// <summary>
    /// New head on the next edge of the path, tail hidden. Knocked-out segments grow back from the
    /// state.
    /// </summary>
    public void MoveSnakeLoop()
    {
        for (int i = 0; i < segments.Count; i++)
        {
            if (fences[i] != null) segments[i] = fences[i].GetJSON();
            else if (i > 0) fences[i] = MakeFence(segments[i], i == segments.Count - 1);
        }
        if (fences[0] != null) fences[0].HideTail();
        fences.RemoveAt(0);
        segments.RemoveAt(0);
        if (fences.Count > 0) fences[fences.Count - 1].HideHead();

        step = (step + 1) % path.Count;
        FenceJSON head = Segment(step);
        segments.Add(head);
        fences.Add(MakeFence(head, true));
        SFX.Snake();
    }

    private FenceJSON Segment(int index)
    {
        int n = path.Count;
        int from = path[((index % n) + n) % n];
        int to = path[(((index + 1) % n) + n) % n];
        return new FenceJSON { cellID = from, position = Direction(from, to), strength = 1 };
    }

    /// <summary>
    /// The 15-degree step (clockwise from up) from one cell towards the other, as Fence.Init turns.
    /// </summary>
    private static int Direction(int from, int to)
    {
        Vector3 d = Field.Instance.cell[to].transform.position - Field.Instance.cell[from].transform.position;
        int pos = (int)Math.Round(Math.Atan2(d.x, d.y) * 180 / Math.PI / 15);
        return (pos + 24) % 24;
    }

    private static Fence MakeFence(FenceJSON json, bool head)
    {
        List<GameObject> prefabs = Field.Instance.fencePrefab;
        GameObject go = UnityEngine.Object.Instantiate(prefabs[FieldData.Instance.gameJSON.world], Field.Instance.transform);
        go.SetActive(true);
        Fence fence = go.GetComponent<Fence>();
        fence.Init(json.cellID, json.position, json.strength, head);
        if (head) fence.BornHead();
        return fence;
    }
}
