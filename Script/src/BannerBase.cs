using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shows a list of event banners one at a time on m_Texture, moving on every m_Interval seconds
/// or by the next/previous buttons. Subclasses pick the list in SetData().
/// </summary>
public class BannerBase : MonoBehaviour
{
	public UITexture m_Texture;
	public float m_Interval = 5f;

	protected List<GameBannerBase> m_List = new List<GameBannerBase>();
	protected int m_Index = 0;
	private float m_Elapsed = 0f;

	public virtual void SetData()
	{
	}

	public void SetData(List<GameBannerBase> list)
	{
		m_List = list ?? new List<GameBannerBase>();
		m_Index = 0;
		gameObject.SetActive(m_List.Count > 0);
		Show();
	}

	public GameBannerBase Current
	{
		get { return m_Index < m_List.Count ? m_List[m_Index] : null; }
	}

	public void OnClickNext()
	{
		Move(1);
	}

	public void OnClickPrev()
	{
		Move(-1);
	}

	private void Move(int step)
	{
		if (m_List.Count == 0)
			return;
		m_Index = (m_Index + step + m_List.Count) % m_List.Count;
		Show();
	}

	private void Show()
	{
		m_Elapsed = 0f;
		GameBannerBase banner = Current;
		if (banner == null || m_Texture == null)
			return;
		int index = m_Index;
		GameEventManager.GetEventTexture(index, banner.bg_img, (idx, tex) =>
		{
			if (this == null || idx != m_Index || tex == null)
				return;
			m_Texture.mainTexture = tex;
		});
	}

	void Update()
	{
		if (m_List.Count < 2)
			return;
		m_Elapsed += Time.deltaTime;
		if (m_Elapsed >= m_Interval)
			Move(1);
	}
}
