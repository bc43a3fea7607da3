/*
 * Delays an item's effect and culls its particles when the item is off screen. Awake hides
 * itemEffect and finds a collider. After delayTime, Start turns the effect on and gathers every
 * particle renderer under the object. From then on, Update shows or hides those renderers' objects
 * each frame, depending on whether the collider's bounds are visible from the current camera.
 * ClearForDestroy shows them all again and drops the list, which also stops the culling.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ItemEffectActivator : MonoBehaviour {
	public GameObject itemEffect;
	public float delayTime = 1.0f;
	protected Collider	m_Collider;
	public Collider Collider{get{return m_Collider;}}

	List<Renderer>		meshRenderers;

	void	Awake()
	{
		if( itemEffect == null )
		{
			A2X.LogError("itemEffect Object is null");
		}

		if( itemEffect != null && itemEffect.activeSelf == true )
			itemEffect.SetActive(false);

		// Takes the first collider on this object or its children; without one, Update never
		// culls.
		m_Collider = GetComponentInChildren<Collider>();
	}

	IEnumerator	Start()
	{
		yield return new WaitForSeconds(delayTime);

		if( itemEffect != null )
			itemEffect.SetActive(true);

		// The list is built only after the delay, so until then Update does nothing.
		if( meshRenderers == null )
		{
			meshRenderers = new List<Renderer>();
			ParticleRenderer[] particleRenderers = gameObject.GetComponentsInChildren<ParticleRenderer>();
			ParticleSystemRenderer[] particleSystemRenderers = gameObject.GetComponentsInChildren<ParticleSystemRenderer>();

			for( int i = 0; i < particleRenderers.Length; ++i )
				meshRenderers.Add(particleRenderers[i]);

			for( int i = 0; i < particleSystemRenderers.Length; ++i )
				meshRenderers.Add(particleSystemRenderers[i]);
		}
	}

	/// <summary>
	/// Renderer objects are turned back on before the list is dropped, so none stay hidden when the
	/// list is gone.
	/// </summary>
	public void ClearForDestroy()
	{
		if( meshRenderers != null )
		{
			for( int i = 0; i < meshRenderers.Count; ++i )
				meshRenderers[i].gameObject.SetActive(true);
			meshRenderers.Clear();
			meshRenderers = null;
		}
	}

	void	Update()
	{
		if( m_Collider != null && PlayerControlManager.CurCamera != null && meshRenderers != null )
		{
			// When the current camera object is inactive, every particle stays shown.
			if( PlayerControlManager.CurCamera.activeSelf == false )
			{
				// 나타남;
				for( int i = 0; i < meshRenderers.Count; ++i )
					meshRenderers[i].gameObject.SetActive(true);
			}
			else
			{
				if( UI_Utill.IsVisibleFrom( m_Collider.bounds, PlayerControlManager.CurCamera.GetComponent<Camera>() ) == true )
				{
					// 나타남;
					for( int i = 0; i < meshRenderers.Count; ++i )
						meshRenderers[i].gameObject.SetActive(true);
				}
				else
				{
					// 숨김;
					for( int i = 0; i < meshRenderers.Count; ++i )
						meshRenderers[i].gameObject.SetActive(false);
				}
			}
		}
	}
}
