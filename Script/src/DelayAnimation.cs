/*
 * Plays the attached Animation once, m_DelayTime seconds after Start; without an Animation
 * component nothing is scheduled.
 */
using UnityEngine;

public class DelayAnimation : MonoBehaviour {
	private Animation m_Animation;
	public float m_DelayTime = 1.0f;
	
	// Use this for initialization
	void Start () {
		m_Animation = GetComponent<Animation>();
		if (m_Animation != null)
		{					
			Invoke("StartAnim", m_DelayTime);
		}
	}
	
	void StartAnim()
	{
		m_Animation.Play();
	}
}
