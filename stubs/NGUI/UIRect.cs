// Stand-in for NGUI's UIRect (the base of widgets and panels, with anchors), written from the scripts' calls.
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
	public class AnchorPoint
	{
		public Transform target;
		public int absolute;
	}

	public AnchorPoint leftAnchor = new AnchorPoint();
	public AnchorPoint rightAnchor = new AnchorPoint();
	public AnchorPoint bottomAnchor = new AnchorPoint();
	public AnchorPoint topAnchor = new AnchorPoint();

	public GameObject cachedGameObject { get { return gameObject; } }
	public Transform cachedTransform { get { return transform; } }

	public abstract float alpha { get; set; }

	// Anchors hold their settings only: layout by anchors has no effect here.
	public virtual void UpdateAnchors() { }
	public void ResetAndUpdateAnchors() { UpdateAnchors(); }

	public void Update() { }
}
