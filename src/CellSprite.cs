/*
 * Shows a cell code on a detached sprite, as used for flying copies. SetNumber records the code
 * and, optionally after turning off child trails, takes codes above 10 from cellSecondSprite at
 * num - 11 (12 gives index 1) and others from cellSprite.
 */
using UnityEngine;
using UnityEngine.UI;

public class CellSprite : MonoBehaviour
{
    public Image image;
    public int number;

    public void SetNumber(int num, bool trail = true)
    {
        if (!trail)
		{
            TrailRenderer[] trs = GetComponentsInChildren<TrailRenderer>();
            foreach(TrailRenderer tr in trs)
			{
                tr.enabled = false;
			}
		}
        if (num == 0)
        {
            number = 0;
            image.sprite = Field.Instance.cellSprite[0];
        }
        else
        {
            number = num;
            if (num > 10)
            {
                image.sprite = Field.Instance.cellSecondSprite[num - 11];
            }
            else
            {
                image.sprite = Field.Instance.cellSprite[num];
            }
        }
    }
}
