/*
 * Destroys colliding objects tagged Snowflake whose rigidbody is kinematic.
 */
using UnityEngine;

public class DownSnow : MonoBehaviour
{
	private void OnCollisionEnter2D(Collision2D coll)
	{
		if (coll.gameObject.tag == "Snowflake" && coll.rigidbody.isKinematic)
		{
			Destroy(coll.gameObject);
		}
	}
}
