/*
 * Maps a position on the battle board into one of three rectangles centered on this object. It
 * keeps a dummy transform placed at the mapped spot of a chosen cell, and gizmos draw the camera
 * and board rectangles in the editor.
 */
using UnityEngine;

public class BattleCameraArea : MonoBehaviour
{
	public enum AreaType
	{
		Attack = 0,
		Skill,
		Direct,
	}

	public Transform m_ADummy;
	public Transform cell;

	public Rect m_ClickRect = new Rect(0.0f, 0.0f, 1.0f, 1.0f); // 평타 시 캐릭터가 3D화면에서 이동할 수 있는 영역
	public Rect m_CamRect = new Rect(0.0f, 0.0f, 1.0f, 1.0f); // 스킬 시 캐릭터가 3D화면에서 이동할 수 있는 영역
	public Rect m_CellRect = new Rect(0.0f, 0.0f, 7.5f, 5.0f); // 전장에 있는 판의 위치

	private void Update()
	{
		if(cell != null && m_ADummy != null)
			m_ADummy.transform.localPosition = CalcCamPosition(cell.localPosition,AreaType.Skill);
	}

	private void OnDrawGizmos()
	{
		DrawRect(m_CamRect);
		DrawRect(m_CellRect);
		if(m_ADummy != null)
			Gizmos.DrawCube(m_ADummy.position, Vector3.one * 0.5f);
	}

	private void DrawRect(Rect rect)
	{
		Gizmos.color = Color.yellow;
		Vector3 size = new Vector3(0.0f, 0.5f, 0.0f);
		size.x = rect.width;
		size.z = rect.height;
		// Rect width and height are used as half-extents here, which is why the drawn size is
		// doubled.
		Gizmos.DrawWireCube(transform.position, size * 2.0f);
		Gizmos.color = Color.white;
	}

	public Vector3 CalcCamPosition(Vector3 cellPos, AreaType type)
	{
		Vector3 calcresult = Vector3.zero;
		Rect toclickRect = new Rect();

		switch(type)
		{
		case AreaType.Attack:
			{
				toclickRect = m_ClickRect;
			}
			break;
		case AreaType.Skill:
			{
				toclickRect = m_CamRect;
			}
			break;
		case AreaType.Direct:
			{
				toclickRect = m_CellRect;
			}
			break;
		}

		cellPos = cellPos - this.transform.position;
		// The offset from this object is scaled by the target-to-board ratio and then shifted by
		// the target rect's x or y. Example: with board width 7.5, target width 1 and offset x
		// 3.75, the result is 0.5 plus the rect's x. The result's y stays 0.
		calcresult.x = toclickRect.width * (cellPos.x / m_CellRect.width) + toclickRect.x;
		calcresult.z = toclickRect.height * (cellPos.z / m_CellRect.height) + toclickRect.y;
		cellPos = cellPos + this.transform.position;
		return calcresult;
	}
}
