/*
 * Spawns one snowflake each frame that is shorter than fpsTime, at a random point 10% to 90% of
 * the way between the two transforms. It destroys flakes that hit it while not kinematic.
 */
using UnityEngine;
using Random = UnityEngine.Random;


public class CreatorSnow : MonoBehaviour
{
	public GameObject snowPrefab;
	public Transform bedinCreation;
	public Transform endCreation;
	[Range(0.01f, 0.5f)]
	public float fpsTime = 0.2f;

	private void Start()
	{
	}

	private void Update()
	{
		if (Time.deltaTime < fpsTime)
		{
			Instantiate(snowPrefab,
				Vector3.Lerp(bedinCreation.position, endCreation.position, Random.Range(0.1f, 0.9f)),
				Quaternion.Euler(0f, 0f, Random.Range(0f, 360f)), transform);
		}
	}

	private void OnCollisionEnter2D(Collision2D coll)
	{
		if (coll.gameObject.tag == "Snowflake" && !coll.rigidbody.isKinematic)
		{
			Destroy(coll.gameObject);
		}
	}
}
