/*
 * Picks the background sprite and music playlist for the current world and map after the scene
 * starts. Start initializes sound and runs a coroutine that waits a few frames. It then reads the
 * selected world and map from FieldData's loaded game settings and uses them to index the matching
 * sprite list and build the playlist name.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Background management
/// </summary>
[RequireComponent( typeof( Image ) )]
public class Background : MonoBehaviour
{
    public List<Sprite> world0 = new List<Sprite>();
    public List<Sprite> world1 = new List<Sprite>();
    public List<Sprite> world2 = new List<Sprite>();

    private static Background _instance;
    public static Background Instance
    {
        get { return _instance; }
    }

    void Awake()
    {
        // Unlike the other singletons here, each new instance replaces the stored one.
        _instance = this;
    }

    void Start()
    {
        Sound.Init();
        StartCoroutine( UpdateBack() );
    }

    /// <summary>
    /// Yielding first moves the lookup past the first frame, by which time every object's Start has
    /// run, including the one that loads gameJSON.
    /// </summary>
    IEnumerator UpdateBack()
    {
        yield return null;
        Image _image = GetComponent<Image>();
        yield return null;
        yield return null;
        switch ( FieldData.Instance.gameJSON.world )
        {
            case 0:
                // The map index selects the sprite, so each world list needs an entry for every
                // map. World 1 map 2 plays the playlist "World1Map2". A world outside 0 to 2
                // matches no case and leaves sprite and music unchanged.
                _image.sprite = world0[FieldData.Instance.gameJSON.map];
                DarkTonic.MasterAudio.MasterAudio.ChangePlaylistByName( "World0Map" + FieldData.Instance.gameJSON.map, true );
                break;
            case 1:
                _image.sprite = world1[FieldData.Instance.gameJSON.map];
                DarkTonic.MasterAudio.MasterAudio.ChangePlaylistByName( "World1Map" + FieldData.Instance.gameJSON.map, true );
                break;
            case 2:
                _image.sprite = world2[FieldData.Instance.gameJSON.map];
                DarkTonic.MasterAudio.MasterAudio.ChangePlaylistByName( "World2Map" + FieldData.Instance.gameJSON.map, true );
                break;
        }
    }
}
