using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The light overlays of the board cells.
/// </summary>
public class CellLightControll : MonoBehaviour
{
    [SerializeField] private Color normalColor = Color.white;
    public List<Image> cellLights = new List<Image>();

    /// <summary>
    /// Collects every cell's light and sets it to the normal colour (Helpers.cellLightColor[0]
    /// when Helpers has one).
    /// </summary>
    public void GetCellLight()
    {
        Color color = Helpers.Instance != null && Helpers.Instance.cellLightColor.Count > 0 ? Helpers.Instance.cellLightColor[0] : normalColor;
        cellLights.Clear();
        foreach (Cell c in Field.Instance.cell)
        {
            if (c.cellLightImage == null) continue;
            c.cellLightImage.color = color;
            cellLights.Add(c.cellLightImage);
        }
    }
}
