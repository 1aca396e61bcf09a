/*
 * Pushes a flake along its own up axis with a little spin each physics step. On touching anything
 * not tagged Snowflake it sticks by parenting to it and removing its rigidbody. After 500 fixed
 * steps it is destroyed.
 */
using UnityEngine;
using Random = System.Random;

public class Snowflake : MonoBehaviour
{
	Rigidbody2D body;

	private bool fix;
	private int life = 500;

	private void Start()
	{
		body = GetComponent<Rigidbody2D>();
	}

	private void FixedUpdate()
	{
		if (!fix)
		{
			body.AddRelativeForce(Vector2.up);
			body.AddTorque(1f);
		}

		life--;

		if (life < 0)
		{
			Destroy(gameObject);
		}
	}

	void OnCollisionEnter2D(Collision2D coll)
	{
		if (coll.gameObject.tag != "Snowflake")
		{
			body.isKinematic = true;
			transform.SetParent(coll.transform);
			Destroy(body);
			fix = true;
		}
	}
}
