// Stand-in for EasyTouch's Gesture (one touch gesture's readings), written from the scripts' calls.
using UnityEngine;

public class Gesture
{
	public int fingerIndex;
	public int touchCount;
	public Vector2 position;
	public Vector2 deltaPosition;
	public float deltaPinch;
}
