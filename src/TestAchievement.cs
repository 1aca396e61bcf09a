/*
 * Debug helper: Test captures a screenshot and registers the first incomplete achievement in list
 * order, and Reset forwards to Achievements.Reset.
 */
using UnityEngine;

public class TestAchievement : MonoBehaviour
{
	public void Test()
	{
		Achievements.CaptureScreenShot();
		foreach (AchievementJSON.Achieve achiev in Achievements.json.achiev)
		{
			if (!achiev.complete)
			{
				Achievements.RegisterAchievement(achiev.id);
				break;
			}
		}
	}

	public void Reset()
	{
		Achievements.Reset();
	}
}
