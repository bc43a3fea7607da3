// Stand-in for NGUI's UICamera (the UI event camera), written from the scripts' calls.
using System.Collections.Generic;
using UnityEngine;

public class UICamera : MonoBehaviour
{
	public enum EventType { World_3D, UI_3D, World_2D, UI_2D }

	public static List<UICamera> list = new List<UICamera>();

	public EventType eventType = EventType.UI_3D;

	public Camera cachedCamera { get { return GetComponent<Camera>(); } }

	void Awake() { if (!list.Contains(this)) list.Add(this); }
	void OnDestroy() { list.Remove(this); }

	// Sends an event message to the object, as a press or click would.
	public static void Notify(GameObject go, string funcName, object obj)
	{
		if (go == null || !go.activeInHierarchy) return;
		go.SendMessage(funcName, obj, SendMessageOptions.DontRequireReceiver);
	}
}
