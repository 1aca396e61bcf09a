/*
 * Scrolls this object along one axis in an endless loop. Start records the starting position,
 * turns the enum choice into a unit vector and starts a coroutine that, at each frame end, offsets
 * the object from that start. Setting isBackgroundStart false ends the loop.
 */
using System.Collections;
using UnityEngine;

public enum BackGroundDirection
{
	 Left,
	 Right,
	 Up,
	 Down,
}
public class BackgroundControll : MonoBehaviour
{
	private Vector3 startBackPos;
	private float newBgPos;

	public bool isBackgroundStart;

	public BackGroundDirection backGroundDirection;
	private Vector3 direction;

	public float backgroundSpeed = 2;
	public float backgroundSize = 16;


	private void Start()
	{
		startBackPos = transform.position;

		SetDirection();

		isBackgroundStart = true;

		StartCoroutine(StartBackMove());
	}


	private IEnumerator StartBackMove()
	{
		while (isBackgroundStart)
		{
			yield return new WaitForEndOfFrame();

			// The distance wraps into 0 up to backgroundSize, so with speed 2 and size 16 at time
			// 9 it is 18 wrapped to 2, and the object jumps back to the start every 8 seconds.
			newBgPos = Mathf.Repeat(Time.time * backgroundSpeed, backgroundSize);

			transform.position = startBackPos + direction * newBgPos;
		}
	}

	private void SetDirection()
	{
		switch (backGroundDirection)
		{
			case BackGroundDirection.Left:
				direction = Vector3.left;
				break;

			case BackGroundDirection.Right:
				direction = Vector3.right;
				break;

			case BackGroundDirection.Up:
				direction = Vector3.up;
				break;

			case BackGroundDirection.Down:
				direction = Vector3.down;
				break;
		}
	}
}
