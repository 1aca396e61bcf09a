/*
 * Places a fence at a Field cell, rotated by its position index, lowers its strength on knocks
 * until it is destroyed, and exports cellID, position and strength as FenceJSON.
 */
using System.Collections.Generic;
using UnityEngine;

public class Fence : MonoBehaviour
{
    public int cellID;
    public int position;
    public int strength = 1;
    public List<Transform> point = new List<Transform>();
    public bool breakable;

    public void Init(int id, int pos, int str, bool head)
    {
        cellID = id;
        strength = str;
        position = pos;

        transform.position = Field.Instance.cell[cellID].transform.position;
        // Each position step turns the fence 15 degrees clockwise; for example, pos 2 gives -30
        // degrees on Z.
        transform.rotation = Quaternion.Euler(0, 0, -15 * (pos));
    }

    public void KnockFence(int str = 1)
    {
        if (breakable)
        {
            strength -= str;
            if (strength < 1) Destroy(gameObject);
        }
    }

    public FenceJSON GetJSON()
    {
        FenceJSON r = new FenceJSON();
        r.cellID = cellID;
        r.position = position;
        r.strength = strength;
        return r;
    }

    public void HideTail()
    {
        // Disabling the collider first stops collisions during the one-second wait before the
        // object is destroyed.
        GetComponent<Collider2D>().enabled = false;
        Destroy(gameObject, 1.0f);
    }

    public void BornHead()
    {

    }

    public void HideHead()
    {

    }
}
