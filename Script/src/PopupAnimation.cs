/*
 * Plays an open animation on a popup and the same clip in reverse before destroying it. OpenPopup
 * attaches the component at runtime with a clip loaded from Resources, while an inspector-assigned
 * m_Clip is set up in Awake. OnEnable replays the open clip on each enable. ClosePopup disables
 * child colliders during the reverse play, or destroys the popup at once when no PopupAnimation is
 * found.
 */
using System.Collections;
using UnityEngine;

/// <summary>
///     팝업창 및 업데이트되는 팝업창, 공지사항 등 팝업창으로 보여지는 씬 애니메이션
/// </summary>
public class PopupAnimation : MonoBehaviour
{
	private const string DefaultAnimPath = "Anim/PopupAnimation";
	
	public AnimationClip m_Clip;
	private Animation m_Animation;
	
	public AnimationState AnimationState
	{
		get { return m_Animation[m_Clip.name]; }
	}
	
	public static void OpenPopup(GameObject popup)
	{
		var popupAnimation = popup.AddComponent<PopupAnimation>();
		
		AnimationClip clip = Resources.Load<AnimationClip>(DefaultAnimPath);
		popupAnimation.SetAnimationClip(clip);
		
		// AddComponent runs Awake and OnEnable while m_Clip is still null, so nothing plays until
		// this explicit call.
		popupAnimation.PlayOpenAnimaion();
	}
	
	private void Awake()
	{
		if (m_Clip == null)
			return;

		SetAnimationClip(m_Clip);
	}

	private void SetAnimationClip(AnimationClip clip)
	{
		m_Clip = clip;
		m_Animation = gameObject.AddComponent<Animation>();
		m_Animation.AddClip(m_Clip, m_Clip.name);
		m_Animation.clip = m_Clip;
	}
	
	private void OnEnable()
	{
		PlayOpenAnimaion();
	}

	private void PlayOpenAnimaion()
	{
		if (m_Animation)
		{
			m_Animation.Play(m_Clip.name);
		}
	}

	private void PlayClosePopup(GameObject popup)
	{
		Collider[] cols = popup.GetComponentsInChildren<Collider>();
		foreach (var col in cols)
		{
			col.enabled = false;
		}

		StartCoroutine(CloseAnimation(popup));
	}

	private IEnumerator CloseAnimation(GameObject popup)
	{
		// Speed -1 starting at time = length runs the clip from its last frame back to the first.
		AnimationState.speed = -1;
		AnimationState.time = AnimationState.length;
		m_Animation.Play(m_Clip.name);

		while (m_Animation.isPlaying)
		{
			yield return null;
		}
		
		Destroy(popup);
	}

	public static void ClosePopup(GameObject popup)
	{		
		PopupAnimation unit = popup.GetComponentInChildren<PopupAnimation>();
		if (unit != null)
		{
			unit.PlayClosePopup(popup);
		}
		else
		{
			Destroy(popup);
		}
	}
}
