using UnityEngine;

/// <summary>
/// Marks the lock image on a stage button; UIPageChooseWorld shows it while the stage is locked.
/// </summary>
public class LockLevel : MonoBehaviour
{
}
