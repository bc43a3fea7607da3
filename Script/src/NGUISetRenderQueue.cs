/*
 * Sets the render queue of this object's UIWidget material on Awake, in edit mode as well as in
 * play.
 */
using UnityEngine;

[ExecuteInEditMode]
public class NGUISetRenderQueue : MonoBehaviour {
	public	int			m_RenderQueueNum;
	UIWidget	m_NguiWidget;

	void Awake()
	{
		m_NguiWidget = (UIWidget)GetComponent("UIWidget");
		m_NguiWidget.material.renderQueue = m_RenderQueueNum;
	}
}
