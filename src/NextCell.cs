using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A piece in the queue of the next turn.
/// </summary>
public class NextCell : MonoBehaviour
{
    [SerializeField] private Image image;
    public int number;

    /// <summary>
    /// Numbers above 10 use the second sprite list from 0, as CellSprite does.
    /// </summary>
    public void SetNumber(int num)
    {
        number = num;
        image.sprite = num > 10 ? Field.Instance.cellSecondSprite[num - 11] : Field.Instance.cellSprite[num];
    }
}
