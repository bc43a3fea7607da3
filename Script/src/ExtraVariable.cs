/*
 * Holds two untyped values that can be attached to a game object.
 */
using UnityEngine;

public class ExtraVariable : MonoBehaviour {
	public object extra1;
	public object extra2;
}
