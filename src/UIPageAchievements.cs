/*
 * Rebuilds the achievements list each time the page is shown. The old icons are destroyed. A
 * coroutine then spawns one icon per achievement under parent, completed ones first and then the
 * rest, one per frame, and finally moves the scroll view back to its start.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
public class UIPageAchievements : UIPageBase
{
	[SerializeField] Transform parent;
	[SerializeField] GameObject iconPrefab;
	
	[SerializeField] Text debug;
	
	List<AchievementIcon> icons = new List<AchievementIcon>();

	public override void OnPageShow ()
	{
		base.OnPageShow ();
		DestroyIcons();
		CreateIcons();
	}

	void CreateIcons ()
	{
		// Achievements.Init runs before the coroutine reads Achievements.json.
		Achievements.Init();
		StartCoroutine(Create());
	}

	IEnumerator Create ()
	{
		yield return null;
		parent.localPosition = Vector3.zero;
		// The coroutine iterates a copy of the achievement list, taken after a one-frame wait.
		List<AchievementJSON.Achieve> achieve = new List<AchievementJSON.Achieve>();
		achieve.AddRange(Achievements.json.achiev);
		yield return null;
		foreach (AchievementJSON.Achieve ach in achieve) {
			if (ach.complete) {
				GameObject go = Instantiate(iconPrefab, parent);
				AchievementIcon icon = go.GetComponent<AchievementIcon>();
				icon.InitIcon(ach);
				
				icons.Add (icon);
				yield return null;
			}
		}
		foreach (AchievementJSON.Achieve ach in achieve) {
			if (!ach.complete) {
				GameObject go = Instantiate(iconPrefab, parent);
				AchievementIcon icon = go.GetComponent<AchievementIcon>();
				icon.InitIcon(ach);
				
				icons.Add (icon);
				yield return null;
			}
		}
		// Once every icon exists, the scroll is set to normalized zero and parent is placed at
		// world y -1800.
		GetComponentInChildren<ScrollRect>().normalizedPosition = Vector2.zero;
		parent.position = new Vector2(parent.position.x, -1800);
	}

	void DestroyIcons ()
	{
		for (int i = 0; i < icons.Count; i++) {
			Destroy(icons[i].gameObject);
		}
		icons.Clear();
	}

	public void OnScroll ()
	{
		
	}
}
