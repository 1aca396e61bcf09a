/*
 * Sets the sky colour, middle background and cloud layer for the current world and map read from
 * FieldData. The colour comes from SkyboxColors by world, and the sprite from that world's list by
 * map. Clouds are shown or hidden per world and map pair.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class CloudsController : MonoBehaviour
{
	public Camera MainCamera;
	public GameObject Clouds;
	public Image BackgroundMiddle;

	public List<Color> SkyboxColors = new List<Color>();
	public List<Sprite> World0Middle = new List<Sprite>();
	public List<Sprite> World1Middle = new List<Sprite>();
	public List<Sprite> World2Middle = new List<Sprite>();

	public static CloudsController Instance { get; private set; }

	private void Awake()
	{
		// Only the first instance becomes Instance, but every instance hides its own clouds until
		// UpdateClouds runs.
		if (Instance == null)
		{
			Instance = this;
		}
		Clouds.SetActive(false);
	}

	public void UpdateClouds()
	{
		int world = FieldData.Instance.gameJSON.world;
		int map = FieldData.Instance.gameJSON.map;
		MainCamera.backgroundColor = SkyboxColors[world];
		// A world outside 0 to 2 changes only the sky colour. A map outside 0 to 4 leaves the
		// clouds as they were.
		switch (world)
		{
			case 0:
				BackgroundMiddle.sprite = World0Middle[map];
				switch (map)
				{
					case 0:
						Clouds.SetActive(true);
						break;
					case 1:
						Clouds.SetActive(false);
						break;
					case 2:
						Clouds.SetActive(true);
						break;
					case 3:
						Clouds.SetActive(true);
						break;
					case 4:
						Clouds.SetActive(false);
						break;
				}
				break;
			case 1:
				BackgroundMiddle.sprite = World1Middle[map];

				switch (map)
				{
					case 0:
						Clouds.SetActive(true);
						break;
					case 1:
						Clouds.SetActive(false);
						break;
					case 2:
						Clouds.SetActive(true);
						break;
					case 3:
						Clouds.SetActive(true);
						break;
					case 4:
						Clouds.SetActive(true);
						break;
				}
				break;
			case 2:
				BackgroundMiddle.sprite = World2Middle[map];
				switch (FieldData.Instance.gameJSON.map)
				{
					case 0:
						Clouds.SetActive(true);
						break;
					case 1:
						Clouds.SetActive(false);
						break;
					case 2:
						Clouds.SetActive(false);
						break;
					case 3:
						Clouds.SetActive(true);
						break;
					case 4:
						Clouds.SetActive(true);
						break;
				}
				break;
		}
	}
}
