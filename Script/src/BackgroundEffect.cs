/*
 * Darkens and restores the battle background. It tints "_Color" on every material under the battle
 * field, switches the battle camera between solid-color and skybox clearing, and toggles a "Water"
 * object. The instance registers itself in Awake, and the static BeginEffect, EndEffect and
 * DarkEffect calls route to it. Reset has to run first so that the camera, renderers and water are
 * picked up. The shade moves between 250 (normal) and 50 (dark), either faded over time by a
 * coroutine or set at once.
 */
using System.Collections;
using UnityEngine;

public class BackgroundEffect : MonoBehaviour {

	private Camera m_camera = null;

	private GameObject water = null;
	private Renderer[] renderers = null;

	private float c_from = 0f;
	private float c_to = 0f;
	private float c_color = 0f;

	private static BackgroundEffect instance = null;
	public void Awake()
	{
		instance = this;
	}
	
	public void Reset(Transform battle_field = null)
	{
		// Starts at the normal shade, with the fade range set from 250 down to 50.
		c_color = 250f; 
		c_from = 250f;
		c_to = 50f;
		if(PlayerControlManager.BattleCamera != null){
			m_camera = PlayerControlManager.BattleCamera.GetComponent<Camera>();
			if(m_camera != null)
				m_camera.backgroundColor = Color.black;
		}

		FindEffectObjs(battle_field);
	}

	private void FindEffectObjs(Transform battle_field)
	{
		// With no battle field, the renderers found by an earlier call stay in use.
		if(battle_field != null) renderers = battle_field.GetComponentsInChildren<Renderer>(true);
		if (renderers != null && renderers.Length > 0)
			BackgroundColor();

		if(water == null)
			water = GameObject.Find("Water");
	}

	private void BackgroundColor()
	{
		for(int i = 0; i < renderers.Length; i++){
			// The tint goes on sharedMaterials, so every renderer that uses the same material
			// asset changes with it.
			Material[] mats = renderers[i].sharedMaterials;
			for(int j = 0; j < mats.Length; j++){
				if(mats[j] == null) continue;
				mats[j].SetColor("_Color",Utils.ColorInt(c_color,c_color,c_color));
			}
		}
	}

	private IEnumerator BackgroundFade(float time)
	{
		if(renderers == null)	yield break;
		float t = 0f;

		do
		{
			// Example: a fade from 250 to 50 over 1 second gives 150 at t = 0.5. Clamping makes
			// the last step land exactly on c_to, which ends the loop.
			c_color = Mathf.Lerp(c_from, c_to, Mathf.Clamp01((t += Time.deltaTime) / time));
			BackgroundColor();
			if (c_color == c_to)
				break;
			yield return null;
		} while (true);
	}

	protected IEnumerator Effect(bool active, float time)
	{
		if (active)
		{
			// Each fade starts from the current shade, so a fade that was interrupted carries on
			// from where it stopped.
			c_from = c_color;
			c_to = 50f;

			if(m_camera != null) { m_camera.clearFlags = CameraClearFlags.SolidColor;}
			if(water != null) { water.SetActive(false);}
		}
		else
		{
			c_from = c_color;
			c_to = 250f;

			if(m_camera != null) { m_camera.clearFlags = CameraClearFlags.Skybox;}
			if(water != null) { water.SetActive(true);}
		}

		yield return StartCoroutine(BackgroundFade(time));
	}

	public static void BeginEffect(float time)
	{
		if(instance == null) return;
		// Only BeginEffect stops running coroutines. EndEffect starts its fade alongside any fade
		// still running.
		instance.StopAllCoroutines();
		instance.StartCoroutine(instance.Effect(true, time));
	}

	public static void EndEffect(float time)
	{
		if(instance == null) return;
		instance.StartCoroutine(instance.Effect(false, time));
	}

	public static void DarkEffect(bool active){
		if(instance == null) return;
		instance.EffectOnce(active);
	}

	protected void EffectOnce(bool active)
	{
		if (active)
		{
			if(m_camera != null) { m_camera.clearFlags = CameraClearFlags.SolidColor;}
			if(water != null) { water.SetActive(false);}
			c_color = 50f;
		}
		else
		{
			if(m_camera != null) { m_camera.clearFlags = CameraClearFlags.Skybox;}
			if(water != null) { water.SetActive(true);}
			c_color = 250f;
		}
		BackgroundColor();
	}
}
