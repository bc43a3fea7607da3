using UnityEngine;

/// <summary>
/// Destroys its game object delayTime seconds after it starts.
/// </summary>
public class DelayDestroy : MonoBehaviour
{
	public float delayTime = 1f;

	private float m_Elapsed = 0f;

	void Update()
	{
		m_Elapsed += Time.deltaTime;
		if (m_Elapsed >= delayTime)
		{
			enabled = false;
			Destroy(gameObject);
		}
	}
}
