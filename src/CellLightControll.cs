using UnityEngine;

/// <summary>
/// The light overlays of the board cells.
/// </summary>
public class CellLightControll : MonoBehaviour
{
    /// <summary>
    /// Sets every cell's light to the normal colour, Helpers.cellLightColor[0].
    /// </summary>
    public void GetCellLight()
    {
        Color color = Helpers.Instance.cellLightColor[0];
        foreach (Cell c in Field.Instance.cell)
        {
            c.cellLightImage.color = color;
        }
    }
}
