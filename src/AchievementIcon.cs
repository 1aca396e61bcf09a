using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One entry of the achievements page.
/// </summary>
public class AchievementIcon : MonoBehaviour
{
    [SerializeField] private Text title;
    [SerializeField] private Text description;
    [SerializeField] private GameObject done;

    public void InitIcon(AchievementJSON.Achieve achieve)
    {
        title.text = achieve.title;
        description.text = achieve.description;
        done.SetActive(achieve.complete);
    }
}
