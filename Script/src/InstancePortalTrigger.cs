/*
 * Field portal trigger: when the object named "Player" enters while player control is on, it asks
 * the server to enter field m_FieldId. It stops first if the portal already holds MaxPlayerCount
 * players or an enter request was already sent.
 */
using UnityEngine;
using Dalsanex.Net.Client;

public class InstancePortalTrigger : MonoBehaviour {

	public const int MaxPlayerCount = 5; // 5명까지 인스턴스 포탈에 입장가능.

	public int m_FieldId;

	void OnTriggerEnter(Collider other)
	{
		if (other.gameObject.name == "Player")
		{
			if (PlayerControlManager.IsControl == false) return;

			RandomTile.FieldPortalData fpd = RandomTile.ms_Instance.GetPortalData(m_FieldId);

			// 입장 가능한 인원 확인
			if(fpd.PlayerCount >= MaxPlayerCount)
			{
				ClientNet.popErrorMsgBox((int)ErrorCodes.ERR_ENTER_DUNGEON_FULL);
				return;
			}
			
			// REQ_InstanceDungeonEnter 이미 보냈는지 체크
			if (WebSocket.IsSendedPacket(PacketIds.ZP_ENTER_DUNGEON))
				return;
			
			PlayerControlManager.Pause();
			PlayerHeros.Player.FieldStand();
			// Control is paused and the hero stopped before sending; the callback only shows an
			// error box on failure.
			ClientNet.webSocket.REQ_InstanceDungeonEnter(m_FieldId, (rcode, data) =>
			{
				if (rcode != (int)ErrorCodes.MSG_SUCCESS)
					ClientNet.popErrorMsgBox(rcode);
			});
		}
	}
}
