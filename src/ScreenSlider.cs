using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The planet pager of the world choice: only the current planet page is active.
/// </summary>
public class ScreenSlider : MonoBehaviour
{
    [SerializeField] private List<GameObject> pages = new List<GameObject>();

    public void ButtonNumPressed(int index)
    {
        for (int i = 0; i < pages.Count; i++)
        {
            pages[i].SetActive(i == index);
        }
    }
}
