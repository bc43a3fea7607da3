// Stand-in for the FPSCounter component (a frames-per-second readout): it counts frames, drawing has no effect.
using UnityEngine;

public class FPSCounter : MonoBehaviour
{
	public float updateInterval = 0.5f;
	public float fps;

	float m_time;
	int m_frames;

	void Update()
	{
		m_time += Time.unscaledDeltaTime;
		m_frames++;
		if (m_time < updateInterval) return;
		fps = m_frames / m_time;
		m_time = 0f;
		m_frames = 0;
	}
}
