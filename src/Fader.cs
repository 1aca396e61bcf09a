using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Scene transitions with a fade; lives in MainMenu and survives scene loads.
/// </summary>
public class Fader : MonoBehaviour
{
    public static Fader Instance { get; private set; }

    [SerializeField] private Animator animator;
    [SerializeField] private Image overlay;
    [SerializeField] private List<Sprite> worldSprites = new List<Sprite>();

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// An empty name reloads the active scene; the action runs a frame after the load.
    /// </summary>
    public void LoadScene(string scene, Action action = null)
    {
        StartCoroutine(LoadSceneCoroutine(scene, action));
    }

    private IEnumerator LoadSceneCoroutine(string scene, Action action)
    {
        animator.Play("FadeIn");
        yield return null;
        yield return new WaitForSeconds(animator.GetCurrentAnimatorStateInfo(0).length);
        SceneManager.LoadScene(string.IsNullOrEmpty(scene) ? SceneManager.GetActiveScene().name : scene);
        yield return null;
        if (action != null) action();
    }

    public void SetAnimObjectMaterial(int world)
    {
        overlay.sprite = worldSprites[world];
    }
}
