using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A pooled flying sprite; it returns to the pool once its trail has faded.
/// </summary>
public class PoolObject : MonoBehaviour
{
    public Image Image;
    public TrailRenderer Trail;
    public bool readyForGet = true;
    [SerializeField] private float trailFadeTime = 0.3f;

    public void WaitForReady()
    {
        StartCoroutine(WaitForReadyCoroutine());
    }

    private IEnumerator WaitForReadyCoroutine()
    {
        yield return new WaitForSeconds(trailFadeTime);
        gameObject.SetActive(false);
        readyForGet = true;
    }
}
