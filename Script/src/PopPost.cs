/*
 * Loads the player's mail list from the web server in pages, caches it in a static list and shows
 * it in a scrolling popup, then handles claiming one mail or all of them and shows the matching
 * reward popups. Pop hosts GetAllMailList on the UI root, which requests pages until the reply's
 * page reaches pages, then shows either a no-mail box or the single PopPost instance, whose list
 * view callbacks read m_List. OnClickRecv claims one mail and branches to a gacha ticket, an ally
 * or a general reward popup; tickets pass through OnGachaRecv's chain of requests. RecvAll claims
 * mails in batches until receive_flag turns false, sums the replies in its list overload, shows an
 * acquisition popup and finally calls Pop again to refresh the list.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Popup component; the static members are filled before any instance exists, and the instance
/// members read them through the list view callbacks.
/// </summary>
public class PopPost : A2X_PopupBase {

	/// <summary>
	/// Scrolling list whose row count and row contents come from m_List through OnGetItemCount and
	/// OnUpdateItem, which are hooked in Awake.
	/// </summary>
	public CUIListView m_ListView;

	#region unity function

	public PopPost()
	{
	}

	/// <summary>
	/// The live popup, set in Awake and cleared in OnDestroy. GetAllMailList creates a new popup
	/// only while this is null, so repeated Pop calls reuse one open popup and only reset its list.
	/// </summary>
	private static PopPost Inst = null;

	// ( 캐슁된 메일 리스트, 한번에 메일 리스트 가져오는 개수 )
	private static List<PostMsg> m_List = new List<PostMsg>();
	/// <summary>
	/// Used both as the page size for REQ_MailList and as the batch size for REQ_MailReceiveAll.
	/// </summary>
	private static int m_limit = 10;			// 10개씩 뽑는걸로.


	//--------------------------------------------------
	#region << TEST >>
	[ContextMenu("Test")]
	public void Test()
	{
		// Runs from the component's context menu in the editor. It parses a fixed sequence of
		// receive-all replies, each with an account snapshot, err_count, succ_count, items, offset
		// and receive_flag, and hands them straight to the list overload of RecvAll with no
		// network request.
		List<fastJSON.JsonData> recvList = new List<fastJSON.JsonData>();

		recvList.Add(fastJSON.JSON.Parse("{\"account\":{\"gold\":441134,\"cash_crystal\":0,\"free_crystal\":99580,\"friend_point\":100080,\"elite_point\":100546,\"gachas\":[{\"gacha_type\":\"FourGradeTicketAlly\",\"count\":2997},{\"gacha_type\":\"FreeTicketAlly\",\"count\":2996},{\"gacha_type\":\"FreeTicketWeapon\",\"count\":2997},{\"gacha_type\":\"FourGradeTicketWeapon\",\"count\":2997},{\"gacha_type\":\"FreeTicketArmor\",\"count\":2997},{\"gacha_type\":\"FourGradeTicketArmor\",\"count\":2997},{\"gacha_type\":\"FreeRareTicketAlly\",\"count\":2997},{\"gacha_type\":\"ThreeGradeTicketAlly\",\"count\":2997},{\"gacha_type\":\"FreeRareTicketWeapon\",\"count\":2997},{\"gacha_type\":\"ThreeGradeTicketWeapon\",\"count\":2997},{\"gacha_type\":\"FreeRareTicketArmor\",\"count\":2997},{\"gacha_type\":\"ThreeGradeTicketArmor\",\"count\":2997}]},\"err_count\":10,\"succ_count\":0,\"items\":[],\"offset\":10,\"limit\":10,\"total\":239,\"receive_flag\":true}"));
		recvList.Add(fastJSON.JSON.Parse("{\"account\":{\"gold\":441134,\"cash_crystal\":0,\"free_crystal\":99580,\"friend_point\":100080,\"elite_point\":100546,\"gachas\":[{\"gacha_type\":\"FourGradeTicketAlly\",\"count\":2997},{\"gacha_type\":\"FreeTicketAlly\",\"count\":2996},{\"gacha_type\":\"FreeTicketWeapon\",\"count\":2997},{\"gacha_type\":\"FourGradeTicketWeapon\",\"count\":2997},{\"gacha_type\":\"FreeTicketArmor\",\"count\":2997},{\"gacha_type\":\"FourGradeTicketArmor\",\"count\":2997},{\"gacha_type\":\"FreeRareTicketAlly\",\"count\":2997},{\"gacha_type\":\"ThreeGradeTicketAlly\",\"count\":2997},{\"gacha_type\":\"FreeRareTicketWeapon\",\"count\":2997},{\"gacha_type\":\"ThreeGradeTicketWeapon\",\"count\":2997},{\"gacha_type\":\"FreeRareTicketArmor\",\"count\":2997},{\"gacha_type\":\"ThreeGradeTicketArmor\",\"count\":2997}]},\"err_count\":10,\"succ_count\":0,\"items\":[],\"offset\":20,\"limit\":10,\"total\":239,\"receive_flag\":true}"));
		recvList.Add(fastJSON.JSON.Parse("{\"account\":{\"gold\":441134,\"cash_crystal\":0,\"free_crystal\":99580,\"friend_point\":100080,\"elite_point\":100546,\"gachas\":[{\"gacha_type\":\"FourGradeTicketAlly\",\"count\":2997},{\"gacha_type\":\"FreeTicketAlly\",\"count\":2996},{\"gacha_type\":\"FreeTicketWeapon\",\"count\":2997},{\"gacha_type\":\"FourGradeTicketWeapon\",\"count\":2997},{\"gacha_type\":\"FreeTicketArmor\",\"count\":2997},{\"gacha_type\":\"FourGradeTicketArmor\",\"count\":2997},{\"gacha_type\":\"FreeRareTicketAlly\",\"count\":2997},{\"gacha_type\":\"ThreeGradeTicketAlly\",\"count\":2997},{\"gacha_type\":\"FreeRareTicketWeapon\",\"count\":2997},{\"gacha_type\":\"ThreeGradeTicketWeapon\",\"count\":2997},{\"gacha_type\":\"FreeRareTicketArmor\",\"count\":2997},{\"gacha_type\":\"ThreeGradeTicketArmor\",\"count\":2997}]},\"err_count\":10,\"succ_count\":0,\"items\":[],\"offset\":30,\"limit\":10,\"total\":239,\"receive_flag\":true}"));
		// In these replies the next offset equals the previous offset plus the limit minus
		// succ_count: 30 + 10 - 2 = 38 here, then 38 + 10 - 1 = 47 in the next reply.
		recvList.Add(fastJSON.JSON.Parse("{\"account\":{\"gold\":441134,\"cash_crystal\":0,\"free_crystal\":99580,\"friend_point\":100080,\"elite_point\":100546,\"gachas\":[{\"gacha_type\":\"FourGradeTicketAlly\",\"count\":2997},{\"gacha_type\":\"FreeTicketAlly\",\"count\":2996},{\"gacha_type\":\"FreeTicketWeapon\",\"count\":2997},{\"gacha_type\":\"FourGradeTicketWeapon\",\"count\":2997},{\"gacha_type\":\"FreeTicketArmor\",\"count\":2997},{\"gacha_type\":\"FourGradeTicketArmor\",\"count\":2997},{\"gacha_type\":\"FreeRareTicketAlly\",\"count\":2997},{\"gacha_type\":\"ThreeGradeTicketAlly\",\"count\":2997},{\"gacha_type\":\"FreeRareTicketWeapon\",\"count\":2997},{\"gacha_type\":\"ThreeGradeTicketWeapon\",\"count\":2997},{\"gacha_type\":\"FreeRareTicketArmor\",\"count\":2997},{\"gacha_type\":\"ThreeGradeTicketArmor\",\"count\":2997}]},\"err_count\":8,\"succ_count\":2,\"items\":[{\"item_id\":\"5850a91af3670fd00dfb2621\",\"id\":\"rune_scroll_02\",\"type\":\"Material\",\"count\":740,\"is_lock\":false,\"created\":1481681178935},{\"item_id\":\"5850a91af3670fd00dfb2620\",\"id\":\"rune_scroll_01\",\"type\":\"Material\",\"count\":926,\"is_lock\":false,\"created\":1481681178920}],\"offset\":38,\"limit\":10,\"total\":239,\"receive_flag\":true}"));
		recvList.Add(fastJSON.JSON.Parse("{\"account\":{\"gold\":441134,\"cash_crystal\":0,\"free_crystal\":99580,\"friend_point\":100080,\"elite_point\":100546,\"gachas\":[{\"gacha_type\":\"FourGradeTicketAlly\",\"count\":2997},{\"gacha_type\":\"FreeTicketAlly\",\"count\":2996},{\"gacha_type\":\"FreeTicketWeapon\",\"count\":2997},{\"gacha_type\":\"FourGradeTicketWeapon\",\"count\":2997},{\"gacha_type\":\"FreeTicketArmor\",\"count\":2997},{\"gacha_type\":\"FourGradeTicketArmor\",\"count\":2997},{\"gacha_type\":\"FreeRareTicketAlly\",\"count\":2997},{\"gacha_type\":\"ThreeGradeTicketAlly\",\"count\":2997},{\"gacha_type\":\"FreeRareTicketWeapon\",\"count\":2997},{\"gacha_type\":\"ThreeGradeTicketWeapon\",\"count\":2997},{\"gacha_type\":\"FreeRareTicketArmor\",\"count\":2997},{\"gacha_type\":\"ThreeGradeTicketArmor\",\"count\":2997}]},\"err_count\":9,\"succ_count\":1,\"items\":[{\"item_id\":\"5850a91af3670fd00dfb2620\",\"id\":\"rune_scroll_01\",\"type\":\"Material\",\"count\":927,\"is_lock\":false,\"created\":1481681178920}],\"offset\":47,\"limit\":10,\"total\":237,\"receive_flag\":true}"));
		recvList.Add(fastJSON.JSON.Parse("{\"account\":{\"gold\":441134,\"cash_crystal\":0,\"free_crystal\":99580,\"friend_point\":100080,\"elite_point\":100546,\"gachas\":[{\"gacha_type\":\"FourGradeTicketAlly\",\"count\":2997},{\"gacha_type\":\"FreeTicketAlly\",\"count\":2996},{\"gacha_type\":\"FreeTicketWeapon\",\"count\":2997},{\"gacha_type\":\"FourGradeTicketWeapon\",\"count\":2997},{\"gacha_type\":\"FreeTicketArmor\",\"count\":2997},{\"gacha_type\":\"FourGradeTicketArmor\",\"count\":2997},{\"gacha_type\":\"FreeRareTicketAlly\",\"count\":2997},{\"gacha_type\":\"ThreeGradeTicketAlly\",\"count\":2997},{\"gacha_type\":\"FreeRareTicketWeapon\",\"count\":2997},{\"gacha_type\":\"ThreeGradeTicketWeapon\",\"count\":2997},{\"gacha_type\":\"FreeRareTicketArmor\",\"count\":2997},{\"gacha_type\":\"ThreeGradeTicketArmor\",\"count\":2997}]},\"err_count\":9,\"succ_count\":1,\"items\":[{\"item_id\":\"5850a7abf3670fd00dfb2456\",\"id\":\"event_rune\",\"type\":\"Material\",\"count\":599,\"is_lock\":false,\"created\":1481680811233}],\"offset\":56,\"limit\":10,\"total\":236,\"receive_flag\":true}"));
		recvList.Add(fastJSON.JSON.Parse("{\"account\":{\"gold\":441134,\"cash_crystal\":0,\"free_crystal\":99580,\"friend_point\":100080,\"elite_point\":100546,\"gachas\":[{\"gacha_type\":\"FourGradeTicketAlly\",\"count\":2997},{\"gacha_type\":\"FreeTicketAlly\",\"count\":2996},{\"gacha_type\":\"FreeTicketWeapon\",\"count\":2997},{\"gacha_type\":\"FourGradeTicketWeapon\",\"count\":2997},{\"gacha_type\":\"FreeTicketArmor\",\"count\":2997},{\"gacha_type\":\"FourGradeTicketArmor\",\"count\":2997},{\"gacha_type\":\"FreeRareTicketAlly\",\"count\":2997},{\"gacha_type\":\"ThreeGradeTicketAlly\",\"count\":2997},{\"gacha_type\":\"FreeRareTicketWeapon\",\"count\":2997},{\"gacha_type\":\"ThreeGradeTicketWeapon\",\"count\":2997},{\"gacha_type\":\"FreeRareTicketArmor\",\"count\":2997},{\"gacha_type\":\"ThreeGradeTicketArmor\",\"count\":2997}]},\"err_count\":10,\"succ_count\":0,\"items\":[],\"offset\":66,\"limit\":10,\"total\":235,\"receive_flag\":true}"));
		recvList.Add(fastJSON.JSON.Parse("{\"account\":{\"gold\":441134,\"cash_crystal\":0,\"free_crystal\":99580,\"friend_point\":100080,\"elite_point\":100546,\"gachas\":[{\"gacha_type\":\"FourGradeTicketAlly\",\"count\":2997},{\"gacha_type\":\"FreeTicketAlly\",\"count\":2996},{\"gacha_type\":\"FreeTicketWeapon\",\"count\":2997},{\"gacha_type\":\"FourGradeTicketWeapon\",\"count\":2997},{\"gacha_type\":\"FreeTicketArmor\",\"count\":2997},{\"gacha_type\":\"FourGradeTicketArmor\",\"count\":2997},{\"gacha_type\":\"FreeRareTicketAlly\",\"count\":2997},{\"gacha_type\":\"ThreeGradeTicketAlly\",\"count\":2997},{\"gacha_type\":\"FreeRareTicketWeapon\",\"count\":2997},{\"gacha_type\":\"ThreeGradeTicketWeapon\",\"count\":2997},{\"gacha_type\":\"FreeRareTicketArmor\",\"count\":2997},{\"gacha_type\":\"ThreeGradeTicketArmor\",\"count\":2997}]},\"err_count\":10,\"succ_count\":0,\"items\":[],\"offset\":76,\"limit\":10,\"total\":235,\"receive_flag\":true}"));
		recvList.Add(fastJSON.JSON.Parse("{\"account\":{\"gold\":441134,\"cash_crystal\":0,\"free_crystal\":99580,\"friend_point\":100080,\"elite_point\":100546,\"gachas\":[{\"gacha_type\":\"FourGradeTicketAlly\",\"count\":2997},{\"gacha_type\":\"FreeTicketAlly\",\"count\":2996},{\"gacha_type\":\"FreeTicketWeapon\",\"count\":2997},{\"gacha_type\":\"FourGradeTicketWeapon\",\"count\":2997},{\"gacha_type\":\"FreeTicketArmor\",\"count\":2997},{\"gacha_type\":\"FourGradeTicketArmor\",\"count\":2997},{\"gacha_type\":\"FreeRareTicketAlly\",\"count\":2997},{\"gacha_type\":\"ThreeGradeTicketAlly\",\"count\":2997},{\"gacha_type\":\"FreeRareTicketWeapon\",\"count\":2997},{\"gacha_type\":\"ThreeGradeTicketWeapon\",\"count\":2997},{\"gacha_type\":\"FreeRareTicketArmor\",\"count\":2997},{\"gacha_type\":\"ThreeGradeTicketArmor\",\"count\":2997}]},\"err_count\":10,\"succ_count\":0,\"items\":[],\"offset\":86,\"limit\":10,\"total\":235,\"receive_flag\":true}"));
		recvList.Add(fastJSON.JSON.Parse("{\"account\":{\"gold\":441134,\"cash_crystal\":0,\"free_crystal\":99580,\"friend_point\":100080,\"elite_point\":100546,\"gachas\":[{\"gacha_type\":\"FourGradeTicketAlly\",\"count\":2997},{\"gacha_type\":\"FreeTicketAlly\",\"count\":2996},{\"gacha_type\":\"FreeTicketWeapon\",\"count\":2997},{\"gacha_type\":\"FourGradeTicketWeapon\",\"count\":2997},{\"gacha_type\":\"FreeTicketArmor\",\"count\":2997},{\"gacha_type\":\"FourGradeTicketArmor\",\"count\":2997},{\"gacha_type\":\"FreeRareTicketAlly\",\"count\":2997},{\"gacha_type\":\"ThreeGradeTicketAlly\",\"count\":2997},{\"gacha_type\":\"FreeRareTicketWeapon\",\"count\":2997},{\"gacha_type\":\"ThreeGradeTicketWeapon\",\"count\":2997},{\"gacha_type\":\"FreeRareTicketArmor\",\"count\":2997},{\"gacha_type\":\"ThreeGradeTicketArmor\",\"count\":2997}]},\"err_count\":10,\"succ_count\":0,\"items\":[],\"offset\":96,\"limit\":10,\"total\":235,\"receive_flag\":true}"));
		recvList.Add(fastJSON.JSON.Parse("{\"account\":{\"gold\":441134,\"cash_crystal\":0,\"free_crystal\":99580,\"friend_point\":100080,\"elite_point\":100546,\"gachas\":[{\"gacha_type\":\"FourGradeTicketAlly\",\"count\":2997},{\"gacha_type\":\"FreeTicketAlly\",\"count\":2996},{\"gacha_type\":\"FreeTicketWeapon\",\"count\":2997},{\"gacha_type\":\"FourGradeTicketWeapon\",\"count\":2997},{\"gacha_type\":\"FreeTicketArmor\",\"count\":2997},{\"gacha_type\":\"FourGradeTicketArmor\",\"count\":2997},{\"gacha_type\":\"FreeRareTicketAlly\",\"count\":2997},{\"gacha_type\":\"ThreeGradeTicketAlly\",\"count\":2997},{\"gacha_type\":\"FreeRareTicketWeapon\",\"count\":2997},{\"gacha_type\":\"ThreeGradeTicketWeapon\",\"count\":2997},{\"gacha_type\":\"FreeRareTicketArmor\",\"count\":2997},{\"gacha_type\":\"ThreeGradeTicketArmor\",\"count\":2997}]},\"err_count\":10,\"succ_count\":0,\"items\":[],\"offset\":106,\"limit\":10,\"total\":235,\"receive_flag\":true}"));
		recvList.Add(fastJSON.JSON.Parse("{\"account\":{\"gold\":441134,\"cash_crystal\":0,\"free_crystal\":99580,\"friend_point\":100080,\"elite_point\":100546,\"gachas\":[{\"gacha_type\":\"FourGradeTicketAlly\",\"count\":2997},{\"gacha_type\":\"FreeTicketAlly\",\"count\":2996},{\"gacha_type\":\"FreeTicketWeapon\",\"count\":2997},{\"gacha_type\":\"FourGradeTicketWeapon\",\"count\":2997},{\"gacha_type\":\"FreeTicketArmor\",\"count\":2997},{\"gacha_type\":\"FourGradeTicketArmor\",\"count\":2997},{\"gacha_type\":\"FreeRareTicketAlly\",\"count\":2997},{\"gacha_type\":\"ThreeGradeTicketAlly\",\"count\":2997},{\"gacha_type\":\"FreeRareTicketWeapon\",\"count\":2997},{\"gacha_type\":\"ThreeGradeTicketWeapon\",\"count\":2997},{\"gacha_type\":\"FreeRareTicketArmor\",\"count\":2997},{\"gacha_type\":\"ThreeGradeTicketArmor\",\"count\":2997}]},\"err_count\":10,\"succ_count\":0,\"items\":[],\"offset\":116,\"limit\":10,\"total\":235,\"receive_flag\":true}"));
		recvList.Add(fastJSON.JSON.Parse("{\"account\":{\"gold\":441134,\"cash_crystal\":0,\"free_crystal\":99580,\"friend_point\":100080,\"elite_point\":100546,\"gachas\":[{\"gacha_type\":\"FourGradeTicketAlly\",\"count\":2997},{\"gacha_type\":\"FreeTicketAlly\",\"count\":2996},{\"gacha_type\":\"FreeTicketWeapon\",\"count\":2997},{\"gacha_type\":\"FourGradeTicketWeapon\",\"count\":2997},{\"gacha_type\":\"FreeTicketArmor\",\"count\":2997},{\"gacha_type\":\"FourGradeTicketArmor\",\"count\":2997},{\"gacha_type\":\"FreeRareTicketAlly\",\"count\":2997},{\"gacha_type\":\"ThreeGradeTicketAlly\",\"count\":2997},{\"gacha_type\":\"FreeRareTicketWeapon\",\"count\":2997},{\"gacha_type\":\"ThreeGradeTicketWeapon\",\"count\":2997},{\"gacha_type\":\"FreeRareTicketArmor\",\"count\":2997},{\"gacha_type\":\"ThreeGradeTicketArmor\",\"count\":2997}]},\"err_count\":10,\"succ_count\":0,\"items\":[],\"offset\":126,\"limit\":10,\"total\":235,\"receive_flag\":true}"));
		recvList.Add(fastJSON.JSON.Parse("{\"account\":{\"gold\":441134,\"cash_crystal\":0,\"free_crystal\":99580,\"friend_point\":100080,\"elite_point\":100546,\"gachas\":[{\"gacha_type\":\"FourGradeTicketAlly\",\"count\":2997},{\"gacha_type\":\"FreeTicketAlly\",\"count\":2996},{\"gacha_type\":\"FreeTicketWeapon\",\"count\":2997},{\"gacha_type\":\"FourGradeTicketWeapon\",\"count\":2997},{\"gacha_type\":\"FreeTicketArmor\",\"count\":2997},{\"gacha_type\":\"FourGradeTicketArmor\",\"count\":2997},{\"gacha_type\":\"FreeRareTicketAlly\",\"count\":2997},{\"gacha_type\":\"ThreeGradeTicketAlly\",\"count\":2997},{\"gacha_type\":\"FreeRareTicketWeapon\",\"count\":2997},{\"gacha_type\":\"ThreeGradeTicketWeapon\",\"count\":2997},{\"gacha_type\":\"FreeRareTicketArmor\",\"count\":2997},{\"gacha_type\":\"ThreeGradeTicketArmor\",\"count\":2997}]},\"err_count\":10,\"succ_count\":0,\"items\":[],\"offset\":136,\"limit\":10,\"total\":235,\"receive_flag\":true}"));
		recvList.Add(fastJSON.JSON.Parse("{\"account\":{\"gold\":441134,\"cash_crystal\":0,\"free_crystal\":99580,\"friend_point\":100080,\"elite_point\":100546,\"gachas\":[{\"gacha_type\":\"FourGradeTicketAlly\",\"count\":2997},{\"gacha_type\":\"FreeTicketAlly\",\"count\":2996},{\"gacha_type\":\"FreeTicketWeapon\",\"count\":2997},{\"gacha_type\":\"FourGradeTicketWeapon\",\"count\":2997},{\"gacha_type\":\"FreeTicketArmor\",\"count\":2997},{\"gacha_type\":\"FourGradeTicketArmor\",\"count\":2997},{\"gacha_type\":\"FreeRareTicketAlly\",\"count\":2997},{\"gacha_type\":\"ThreeGradeTicketAlly\",\"count\":2997},{\"gacha_type\":\"FreeRareTicketWeapon\",\"count\":2997},{\"gacha_type\":\"ThreeGradeTicketWeapon\",\"count\":2997},{\"gacha_type\":\"FreeRareTicketArmor\",\"count\":2997},{\"gacha_type\":\"ThreeGradeTicketArmor\",\"count\":2997}]},\"err_count\":10,\"succ_count\":0,\"items\":[],\"offset\":146,\"limit\":10,\"total\":235,\"receive_flag\":true}"));
		// Same rule with a larger success count: 146 + 10 - 7 = 149, and the following reply gives
		// 149 + 10 - 5 = 154.
		recvList.Add(fastJSON.JSON.Parse("{\"account\":{\"gold\":441134,\"cash_crystal\":0,\"free_crystal\":99580,\"friend_point\":100100,\"elite_point\":100629,\"gachas\":[{\"gacha_type\":\"FourGradeTicketAlly\",\"count\":2997},{\"gacha_type\":\"FreeTicketAlly\",\"count\":2996},{\"gacha_type\":\"FreeTicketWeapon\",\"count\":2997},{\"gacha_type\":\"FourGradeTicketWeapon\",\"count\":2997},{\"gacha_type\":\"FreeTicketArmor\",\"count\":2997},{\"gacha_type\":\"FourGradeTicketArmor\",\"count\":2997},{\"gacha_type\":\"FreeRareTicketAlly\",\"count\":2997},{\"gacha_type\":\"ThreeGradeTicketAlly\",\"count\":2997},{\"gacha_type\":\"FreeRareTicketWeapon\",\"count\":2997},{\"gacha_type\":\"ThreeGradeTicketWeapon\",\"count\":2997},{\"gacha_type\":\"FreeRareTicketArmor\",\"count\":2997},{\"gacha_type\":\"ThreeGradeTicketArmor\",\"count\":2997}]},\"err_count\":3,\"succ_count\":7,\"items\":[{\"item_id\":\"5850a7abf3670fd00dfb2456\",\"id\":\"event_rune\",\"type\":\"Material\",\"count\":613,\"is_lock\":false,\"created\":1481680811233}],\"offset\":149,\"limit\":10,\"total\":235,\"receive_flag\":true}"));
		recvList.Add(fastJSON.JSON.Parse("{\"account\":{\"gold\":445134,\"cash_crystal\":0,\"free_crystal\":99595,\"friend_point\":100100,\"elite_point\":100629,\"gachas\":[{\"gacha_type\":\"FourGradeTicketAlly\",\"count\":2997},{\"gacha_type\":\"FreeTicketAlly\",\"count\":2996},{\"gacha_type\":\"FreeTicketWeapon\",\"count\":2997},{\"gacha_type\":\"FourGradeTicketWeapon\",\"count\":2997},{\"gacha_type\":\"FreeTicketArmor\",\"count\":2997},{\"gacha_type\":\"FourGradeTicketArmor\",\"count\":2997},{\"gacha_type\":\"FreeRareTicketAlly\",\"count\":2997},{\"gacha_type\":\"ThreeGradeTicketAlly\",\"count\":2997},{\"gacha_type\":\"FreeRareTicketWeapon\",\"count\":2997},{\"gacha_type\":\"ThreeGradeTicketWeapon\",\"count\":2997},{\"gacha_type\":\"FreeRareTicketArmor\",\"count\":2997},{\"gacha_type\":\"ThreeGradeTicketArmor\",\"count\":2997}]},\"err_count\":5,\"succ_count\":5,\"items\":[],\"offset\":154,\"limit\":10,\"total\":228,\"receive_flag\":true}"));
		recvList.Add(fastJSON.JSON.Parse("{\"account\":{\"gold\":445134,\"cash_crystal\":0,\"free_crystal\":99595,\"friend_point\":100100,\"elite_point\":100629,\"gachas\":[{\"gacha_type\":\"FourGradeTicketAlly\",\"count\":2997},{\"gacha_type\":\"FreeTicketAlly\",\"count\":2996},{\"gacha_type\":\"FreeTicketWeapon\",\"count\":2997},{\"gacha_type\":\"FourGradeTicketWeapon\",\"count\":2997},{\"gacha_type\":\"FreeTicketArmor\",\"count\":2997},{\"gacha_type\":\"FourGradeTicketArmor\",\"count\":2997},{\"gacha_type\":\"FreeRareTicketAlly\",\"count\":2997},{\"gacha_type\":\"ThreeGradeTicketAlly\",\"count\":2997},{\"gacha_type\":\"FreeRareTicketWeapon\",\"count\":2997},{\"gacha_type\":\"ThreeGradeTicketWeapon\",\"count\":2997},{\"gacha_type\":\"FreeRareTicketArmor\",\"count\":2997},{\"gacha_type\":\"ThreeGradeTicketArmor\",\"count\":2997}]},\"err_count\":10,\"succ_count\":0,\"items\":[],\"offset\":164,\"limit\":10,\"total\":223,\"receive_flag\":true}"));
		recvList.Add(fastJSON.JSON.Parse("{\"account\":{\"gold\":445134,\"cash_crystal\":0,\"free_crystal\":99595,\"friend_point\":100100,\"elite_point\":100629,\"gachas\":[{\"gacha_type\":\"FourGradeTicketAlly\",\"count\":2997},{\"gacha_type\":\"FreeTicketAlly\",\"count\":2996},{\"gacha_type\":\"FreeTicketWeapon\",\"count\":2997},{\"gacha_type\":\"FourGradeTicketWeapon\",\"count\":2997},{\"gacha_type\":\"FreeTicketArmor\",\"count\":2997},{\"gacha_type\":\"FourGradeTicketArmor\",\"count\":2997},{\"gacha_type\":\"FreeRareTicketAlly\",\"count\":2997},{\"gacha_type\":\"ThreeGradeTicketAlly\",\"count\":2997},{\"gacha_type\":\"FreeRareTicketWeapon\",\"count\":2997},{\"gacha_type\":\"ThreeGradeTicketWeapon\",\"count\":2997},{\"gacha_type\":\"FreeRareTicketArmor\",\"count\":2997},{\"gacha_type\":\"ThreeGradeTicketArmor\",\"count\":2997}]},\"err_count\":10,\"succ_count\":0,\"items\":[],\"offset\":174,\"limit\":10,\"total\":223,\"receive_flag\":true}"));
		recvList.Add(fastJSON.JSON.Parse("{\"account\":{\"gold\":445134,\"cash_crystal\":0,\"free_crystal\":99595,\"friend_point\":100100,\"elite_point\":100629,\"gachas\":[{\"gacha_type\":\"FourGradeTicketAlly\",\"count\":2997},{\"gacha_type\":\"FreeTicketAlly\",\"count\":2996},{\"gacha_type\":\"FreeTicketWeapon\",\"count\":2997},{\"gacha_type\":\"FourGradeTicketWeapon\",\"count\":2997},{\"gacha_type\":\"FreeTicketArmor\",\"count\":2997},{\"gacha_type\":\"FourGradeTicketArmor\",\"count\":2997},{\"gacha_type\":\"FreeRareTicketAlly\",\"count\":2997},{\"gacha_type\":\"ThreeGradeTicketAlly\",\"count\":2997},{\"gacha_type\":\"FreeRareTicketWeapon\",\"count\":2997},{\"gacha_type\":\"ThreeGradeTicketWeapon\",\"count\":2997},{\"gacha_type\":\"FreeRareTicketArmor\",\"count\":2997},{\"gacha_type\":\"ThreeGradeTicketArmor\",\"count\":2997}]},\"err_count\":10,\"succ_count\":0,\"items\":[],\"offset\":184,\"limit\":10,\"total\":223,\"receive_flag\":true}"));
		recvList.Add(fastJSON.JSON.Parse("{\"account\":{\"gold\":445134,\"cash_crystal\":0,\"free_crystal\":99595,\"friend_point\":100100,\"elite_point\":100629,\"gachas\":[{\"gacha_type\":\"FourGradeTicketAlly\",\"count\":2997},{\"gacha_type\":\"FreeTicketAlly\",\"count\":2996},{\"gacha_type\":\"FreeTicketWeapon\",\"count\":2997},{\"gacha_type\":\"FourGradeTicketWeapon\",\"count\":2997},{\"gacha_type\":\"FreeTicketArmor\",\"count\":2997},{\"gacha_type\":\"FourGradeTicketArmor\",\"count\":2997},{\"gacha_type\":\"FreeRareTicketAlly\",\"count\":2997},{\"gacha_type\":\"ThreeGradeTicketAlly\",\"count\":2997},{\"gacha_type\":\"FreeRareTicketWeapon\",\"count\":2997},{\"gacha_type\":\"ThreeGradeTicketWeapon\",\"count\":2997},{\"gacha_type\":\"FreeRareTicketArmor\",\"count\":2997},{\"gacha_type\":\"ThreeGradeTicketArmor\",\"count\":2997}]},\"err_count\":10,\"succ_count\":0,\"items\":[],\"offset\":194,\"limit\":10,\"total\":223,\"receive_flag\":true}"));
		recvList.Add(fastJSON.JSON.Parse("{\"account\":{\"gold\":445134,\"cash_crystal\":0,\"free_crystal\":99595,\"friend_point\":100100,\"elite_point\":100629,\"gachas\":[{\"gacha_type\":\"FourGradeTicketAlly\",\"count\":2997},{\"gacha_type\":\"FreeTicketAlly\",\"count\":2996},{\"gacha_type\":\"FreeTicketWeapon\",\"count\":2997},{\"gacha_type\":\"FourGradeTicketWeapon\",\"count\":2997},{\"gacha_type\":\"FreeTicketArmor\",\"count\":2997},{\"gacha_type\":\"FourGradeTicketArmor\",\"count\":2997},{\"gacha_type\":\"FreeRareTicketAlly\",\"count\":2997},{\"gacha_type\":\"ThreeGradeTicketAlly\",\"count\":2997},{\"gacha_type\":\"FreeRareTicketWeapon\",\"count\":2997},{\"gacha_type\":\"ThreeGradeTicketWeapon\",\"count\":2997},{\"gacha_type\":\"FreeRareTicketArmor\",\"count\":2997},{\"gacha_type\":\"ThreeGradeTicketArmor\",\"count\":2997}]},\"err_count\":10,\"succ_count\":0,\"items\":[],\"offset\":204,\"limit\":10,\"total\":223,\"receive_flag\":true}"));

		// The summary reads the account block only from the last entry, so the account values in
		// the earlier replies never reach the comparison or the popup.
		StartCoroutine( RecvAll(recvList) );
	}
	#endregion

	#endregion




	/// <summary>
	/// Static entry point. With checkEmpty true and no mail, a message box is shown instead of the
	/// popup; with false the popup opens even on an empty list. ocRecv receives the GameObject of
	/// whichever window was shown, and it is never called if a page request fails.
	/// </summary>
	public static void Pop(bool checkEmpty=true, System.Action<GameObject> ocRecv=null)
	{
		// The coroutine runs on the UI root's MonoBehaviour because this method is static and the
		// popup may not exist yet, so the popup cannot host its own loading.
		UIRoot root = NGUIScene.GetUIRoot().GetComponent<UIRoot>();

		// 모두 가져오기까지 기다리고 팝업창 켜져야한다.
		root.StartCoroutine( GetAllMailList(ocRecv, checkEmpty) );
	}


	/// <summary>
	/// Requests page after page, waiting for each reply before sending the next, and appends every
	/// post to m_List. It stops when the last reply's page is at least its pages value, then shows
	/// the result window.
	/// </summary>
	private static IEnumerator GetAllMailList(System.Action<GameObject> ocRecv, bool checkEmpty)
	{
		// The progress indicator is hidden on both ways out: the failure return and the normal end
		// of the method.
		WaitPrgs.show(true);

		// Page numbers start at 1 and advance only inside the success callback, so a failed page
		// is never skipped over.
		int page = 1;
		// Cleared before fetching so that repeated Pop calls rebuild the cache instead of
		// appending duplicates.
		m_List.Clear();
		// Holds the latest successful reply. Its page and pages fields decide when the loop ends.
		fastJSON.JsonData lastRecv = null;

		bool isRecv = false;
		bool isFail = false;

		while( true )
		{
			// Reset before every request so the wait loop below blocks until this request's own
			// callback runs.
			isRecv = false;

			// The callback writes the coroutine's captured locals page, isFail, isRecv and
			// lastRecv; the coroutine only reads them after isRecv turns true.
			ClientNet.webServer.REQ_MailList(page, m_limit, delegate(int rcode, fastJSON.JsonData data){
				// A failure sets both flags, so the wait ends and the coroutine aborts with no
				// popup. Posts from pages that already arrived stay in m_List.
				if(rcode != 0) {
					isFail = true;
					isRecv = true;
					return;
				}

				page++;
				// 메타데이터를 넣고
				fastJSON.JsonData postList = data.GetArray("list");
				for(int i=0; i<postList.Count; i++)
				{
					// Each array element becomes a PostMsg: the metadata object is stored whole in
					// MetaData, and FillObject fills the remaining fields from the same element.
					fastJSON.JsonData post = (fastJSON.JsonData)postList[i];
					PostMsg tempPostMsg = new PostMsg();
					tempPostMsg.MetaData = post.GetObject("metadata");
					post.FillObject( tempPostMsg );	// SetData 대신 FillObject 사용.
					m_List.Add(tempPostMsg);
				}

				lastRecv = data;
				isRecv = true;
			});

			// Polls once per frame; nothing else in the loop advances until the callback fires.
			while( ! isRecv )
				yield return null;	// 수신완료될때까지 대기

			// Leaves with no window shown and ocRecv not called, so a caller that waits on ocRecv
			// gets nothing.
			if( isFail ) {
				WaitPrgs.hide();
				yield break;
			}


			// 마지막 채우기가 끝났으면, 다 가져왔으면
			if( lastRecv.GetInt("page") >= lastRecv.GetInt("pages") )
			{
				// For example, with pages 3 the loop stops after the reply that reports page 3; a
				// reply reporting page 1 of pages 1 or 0 ends it after a single request.
				break;	// 다 뽑았다! 
			}
		}

		// 사용성 테스트에 의해 메일없어도 팝업띄우도록 수정.
		if( checkEmpty && m_List.Count == 0 )
		{
			// The message box's GameObject goes to ocRecv, so the caller handles it the same way
			// as the popup.
			PopTitleMsgBox pp = PopTitleMsgBox.Pop( string.Empty, LM.Tr("KEY_NoMail"), "MT_OK", null, null, null );
			if(ocRecv != null)
				ocRecv( pp.gameObject );
		}
		else
		{
			// 팝업띄우기
			if( Inst == null )
			{
				// First open creates the popup from its prefab and raises its panel depth relative
				// to the GUI root so it draws above what is already there. Awake runs during
				// creation and sets Inst, and the assignment here sets it again.
				Inst = A2X_UI_Base.AddUI<PopPost>("Prefabs/In_Asset/NGUI/Lobby/PopPost");
				UI_Utill.SetPanelDepthUp(NGUIScene.guiRoot, Inst.gameObject, 1);
			}
			// Resets the list view after every fetch so the row count and rows match the rebuilt
			// m_List, including when the popup was already open.
			Inst.SetData();

			if( ocRecv != null )
				ocRecv( Inst.gameObject );
		}

		// Reached after either window is shown; the failure path hides the indicator separately.
		WaitPrgs.hide();
	}



	/// <summary>
	/// Registers this object as Inst, even if it was created some other way. The handlers are
	/// attached before Init so that any count or row query made by Init already reaches them.
	/// </summary>
	void Awake()
	{
		Inst = this;

		m_ListView.OnGetItemCount += OnGetItemCount;
		m_ListView.OnUpdateItem += OnUpdateItem;
		m_ListView.Init();
	}

	/// <summary>
	/// Clearing Inst makes the next Pop build a fresh popup. m_List is not cleared here, so the
	/// cached posts stay until the next fetch. Closing also clears the new-mail red dot, refreshes
	/// the menu's red dots and raises PopPost_Destroy for any listeners.
	/// </summary>
	override protected void OnDestroy()
	{
		Inst = null;

		base.OnDestroy();

		RedDotMgr.SetNewMailRecv(false);
		RedDotMgr.UpdateRedDot(UI_Utill.GetComponentFromRoot<PopMenu>());

		EventManager.dispatchEvent("PopPost_Destroy", null);
	}



	/// <summary>
	/// Reset makes the list view take its rows again from OnGetItemCount and OnUpdateItem; the
	/// panel position is refreshed after that.
	/// </summary>
	public void SetData()
	{
		m_ListView.Reset();
		m_ListView.RefreshInitPanelPos();
	}



	/// <summary>
	/// Called by the list view for each visible row. The row GameObject can be reused for a
	/// different index, so the slot is always refilled from m_List[index]. The PostSlot may sit
	/// anywhere below the row object.
	/// </summary>
	public void OnUpdateItem(int index, GameObject go)
	{
		PostSlot slot = UI_Utill.GetComponentRecursively<PostSlot>(go);
		PostMsg post = m_List[index];

		slot.setData( post );
	}


	/// <summary>
	/// Row count for the list view. It changes when a fetch rebuilds m_List and when OnClickRecv
	/// removes a post.
	/// </summary>
	public int OnGetItemCount()
	{
		return m_List.Count;
	}



	/// <summary>
	/// UIButton.current is the NGUI button whose click is being handled. This logs the text of the
	/// first label found under it.
	/// </summary>
	public void OnClickBtn()
	{
		UILabel lbl = UI_Utill.GetComponentRecursively<UILabel>(UIButton.current.gameObject);
		A2X.Log("Click " + lbl.text);
	}




	/// <summary>
	/// Claims the mail of the row whose button was clicked. The PostSlot is looked up from the
	/// button upward through its parents, and its m_noti id is sent to the server.
	/// </summary>
	public void OnClickRecv()
	{
		PostSlot slot = UI_Utill.GetComponentToParent<PostSlot>(UIButton.current.gameObject);

		ClientNet.webServer.REQ_MailReceive(slot.m_noti.id, delegate(int rcode, fastJSON.JsonData data) {
			// On failure the post stays in the list and no popup opens.
			if(rcode != 0)
				return;	// 받기실패했으면 진행안함

			// 리스트에서 제거.
			m_List.Remove(slot.m_noti);
			m_ListView.Refresh(false);


			// 리스트만들기(item있으면 goods_type에 있는 것들위주로 리스트업되어있음.) 
			List<object> itmList = new List<object>();
			InvenItem itmTikcet = null;
			// Fills itmList with the objects built from the reply's items. Only the first entry
			// decides which branch below runs.
			PopItemGetList.MakeItemList(data, "items", ref itmList);

			// itmTikcet stays null when the list is empty or its first entry is not an InvenItem.
			if(itmList.Count > 0 && itmList[0] is InvenItem)
				itmTikcet = itmList[0] as InvenItem;


			// 티켓 리스트에는 티켓이 한개만 들어있다.
			if(itmTikcet != null && itmTikcet.GetStaticInfo().Type == "GachaTicket")
			{
				// A gacha ticket is spent at once through OnGachaRecv instead of being shown as an
				// item.
				OnGachaRecv( itmTikcet );
			}
			else if (itmList.Count > 0 && itmList[0] is CAlly)
			{
				// An ally reward is added to the player's ally list before its result popup opens.
				// The popup's close callback does nothing, and the popup is faded in after it
				// opens.
				CAlly ally = itmList[0] as CAlly;
				PlayerAllyCharacterList.Add(ally, true);

				PopCharGachaResult ppCarachaResult = PopCharGachaResult.Pop(ally.Status.ID, delegate() {
				}, gameObject);
				UI_Tweener.TweenAlpha(ppCarachaResult.gameObject, 0.4f, 0, 1);
			}
			else
			{
				// Gold is sampled before the mail popup applies the reply, so the difference below
				// is the gold this mail gave.
				int gold = PlayerHeros.Gold;

				// 포스트 획득팝업을 띄운다.
				PopMailGet ppMail = PopMailGet.Pop(data, gameObject);
				// SetDataAndRecv returns a count. Only when it is above 1 is the item list popup
				// opened as well, on top of the mail popup.
				int cnt = ppMail.SetDataAndRecv( data );
				if( cnt >  1 )
				{
					// 작은 팝업은 획득아이템이 있으면 획득아이템 리스트띄우기
					PopItemGetList pp1 = PopItemGetList.pop(LM.Tr("KEY_Recv"), gameObject, false);
					pp1.SetDataAndRecv(data);
				}

				// Gold gained, e.g. 441134 before and 445134 after gives 4000, is sent to
				// analytics; zero or a loss is not tracked.
				int diff = PlayerHeros.Gold - gold;
				if( diff > 0 )
					AnalyticsTJ.TrackEvent( "GoldEarn", "Post", null, diff);	// 골드획득 트랙킹
			}
		});
	}



	/// <summary>
	/// Spends a gacha ticket received from mail. The ticket id picks a gacha product, and the
	/// product's ids go to REQ_GachaTicket. On success the local ticket count is lowered and
	/// REQ_ShopGachaStep is sent; after that reply and a 0.1 second delay, a result popup opens,
	/// and closing it opens the item list for the ticket reply.
	/// </summary>
	void OnGachaRecv( InvenItem recvItm )
	{
		// The ticket id selects kind and grade; for example ticket_rare_weapon_gacha gives
		// GetData("Weapon", "Rare") and ticket_4star_ally_gacha gives GetData("Ally",
		// "FourGrade").
		GachaProductInfo ginfo = null;

		if (recvItm != null && recvItm.Id == "ticket_free_ally_gacha")
			ginfo = GachaProductData.GetData("Ally", "Free");
		else if(recvItm != null && recvItm.Id == "ticket_rare_ally_gacha")
			ginfo = GachaProductData.GetData("Ally", "Rare");
		else if(recvItm != null && recvItm.Id == "ticket_3star_ally_gacha")
			ginfo = GachaProductData.GetData("Ally", "ThreeGrade");
		else if(recvItm != null && recvItm.Id == "ticket_4star_ally_gacha")
			ginfo = GachaProductData.GetData("Ally", "FourGrade");	
		else if (recvItm != null && recvItm.Id == "ticket_free_weapon_gacha")
			ginfo = GachaProductData.GetData("Weapon", "Free");
		else if(recvItm != null && recvItm.Id == "ticket_rare_weapon_gacha")
			ginfo = GachaProductData.GetData("Weapon", "Rare");
		else if(recvItm != null && recvItm.Id == "ticket_3star_weapon_gacha")
			ginfo = GachaProductData.GetData("Weapon", "ThreeGrade");
		else if(recvItm != null && recvItm.Id == "ticket_4star_weapon_gacha")
			ginfo = GachaProductData.GetData("Weapon", "FourGrade");

		// Armor ids are checked in a second chain. Because all the ids differ, at most one branch
		// in the two chains assigns ginfo.
		if (recvItm != null && recvItm.Id == "ticket_free_armor_gacha")
			ginfo = GachaProductData.GetData("Armor", "Free");
		else if(recvItm != null && recvItm.Id == "ticket_rare_armor_gacha")
			ginfo = GachaProductData.GetData("Armor", "Rare");
		else if(recvItm != null && recvItm.Id == "ticket_3star_armor_gacha")
			ginfo = GachaProductData.GetData("Armor", "ThreeGrade");
		else if(recvItm != null && recvItm.Id == "ticket_4star_armor_gacha")
			ginfo = GachaProductData.GetData("Armor", "FourGrade");

		// 콜라보 가챠가챠의 경우 콜라보ID를 넘겨준다
		string collaboId = string.Empty;
		// Only a product whose GachaId is Collabo sends a collabo id; for all others collaboId
		// stays the empty string.
		if(ginfo.GachaId == "Collabo")
		{
			// The collabo id is read only when the CollaboGacha event exists, has metadata and
			// that metadata holds the CollaboId key; otherwise collaboId stays empty.
			GameEventInfo ginfoCollabo = GameEventManager.GetEventInfo("CollaboGacha");
			if(ginfoCollabo != null && ginfoCollabo.MetaData != null && ginfoCollabo.MetaData.ContainsKey("CollaboId"))
				collaboId = ginfoCollabo.MetaData.GetString("CollaboId");
		}
		// Nothing below runs unless this request succeeds. The reply data is captured and used
		// later to build the result lists.
		ClientNet.webServer.REQ_GachaTicket(ginfo.GachaId, ginfo.Id, collaboId, delegate(int rcode, fastJSON.JsonData data) {

			if(rcode != 0)
				return;

			// 로컬에서 빼줌.
			AccountInfo.TicketGachaInfo tInfo = PlayerHeros.Account.GetTicketGachaInfo(ginfo.GachaId, ginfo.Id);
			// The local count is lowered only when the account has an entry for this gacha. It
			// never drops below zero, so a count of 0 stays at 0.
			if(tInfo != null)
			{
				--tInfo.count;
				if( tInfo.count < 0 )	tInfo.count = 0;
			}

			//  가챠스텝변경	 
			ClientNet.webServer.REQ_ShopGachaStep(delegate(int rcode1, fastJSON.JsonData data1) {
				// The result lists below are built from the ticket reply data captured from the
				// outer callback.
				if(rcode1 != 0)
					return;
					
				// 출력을 위한 아이디 리스트 얻기
				List<object> itmList = new List<object>();

				// An ally gacha yields character ids taken from show_gachas. Any other gacha
				// yields item objects built from the reply's list.
				if( ginfo.GachaId == "Ally" )
				{
					fastJSON.JsonData idList = data.GetArray("show_gachas");
					for(int i=0; i<idList.Count; i++)
					{
						fastJSON.JsonData idObj = idList[i] as fastJSON.JsonData;
						itmList.Add(idObj.GetString("id"));
					}
				}
				else
				{
					// 가챠 구현.
					PopItemGetList.MakeItemList(data, "list", ref itmList);
				}

				// 가챠그레이드 변경으로 인한 가챠스텝변경이 반영되는 딜레이
				DelayedCall.delayCall(0.1f,delegate() {

					// 가챠 획득창 띄우기.
					if( ginfo.GachaId == "Ally")
					{
						// Only the first id is shown in the character result. Closing that popup
						// opens the item list for the ticket reply.
						PopCharGachaResult ppCarachaResult = PopCharGachaResult.Pop((string)itmList[0], ()=>{
							PopItemGetList pp = PopItemGetList.pop(LM.Tr("KEY_Recv"), gameObject, false);
							pp.SetDataAndRecv(data);
						}, gameObject);

						UI_Tweener.TweenAlpha(ppCarachaResult.gameObject, 0.4f, 0, 1);
					}
					else
					{
						// The first item must be an EquipInvenItem for this cast. Closing the
						// result popup opens the item list, as in the ally branch.
						PopItemGachaResult ppGachaResult = PopItemGachaResult.Pop((EquipInvenItem) itmList[0], ginfo.GachaId, ()=>{
							PopItemGetList pp = PopItemGetList.pop(LM.Tr("KEY_Recv"), gameObject, false);
							pp.SetDataAndRecv(data);
						}, gameObject);

						UI_Tweener.TweenAlpha(ppGachaResult.gameObject, 0.4f, 0, 1);
					}
				}, null);

			});	//  가챠스텝변경

		});
	}




	/// <summary>
	/// Button handler. The coroutine runs on this popup, so it ends if the popup is destroyed while
	/// it runs.
	/// </summary>
	public void OnClickRecvAll()
	{
		StartCoroutine(RecvAll() );
	}

	/// <summary>
	/// Claims all mail in batches of m_limit. Each successful reply's offset becomes the next
	/// request's offset, and the replies are collected in order. The loop stops on a failed request
	/// or when a reply's receive_flag is false. If any replies were collected, they are handed to
	/// the summary overload.
	/// </summary>
	IEnumerator RecvAll()
	{
		WaitPrgs.show(true);

		int offset = 0;
		List<fastJSON.JsonData> recvList = new List<fastJSON.JsonData>();

		bool isRecv = false;
		bool isFail = false;

		while(true)
		{
			// Reset for each batch so the wait loop blocks on this request's own reply.
			isRecv = false;

			// Any reply sets isRecv. Until then the loop below keeps waiting and
			// sends no further request.
			ClientNet.webServer.REQ_MailReceiveAll(offset, m_limit, delegate(int rcode, fastJSON.JsonData data) 
			{
				// 없으면 나감
				if(rcode != 0) {
					isFail = true;
					isRecv = true;
					return;
				}


				// The next batch starts where the server says, not at offset plus m_limit. For
				// example, after offset 30 with two mails claimed, the reply gives 38.
				offset = data.GetInt("offset");
				recvList.Add( data );
				isRecv = true;
			});


			// Polls once per frame until the callback has set isRecv.
			while( ! isRecv)
				yield return null;	// 수신완료될때까지 대기

			// A failure ends the loop but keeps the replies already collected, so mails claimed
			// before the failure are still summarized.
			if( isFail )
				break;

			// 마지막 채우기
			fastJSON.JsonData lastRecv = recvList[recvList.Count-1];
			// Only the newest reply's flag is checked; a reply without items still continues the
			// loop while its flag is true.
			bool receive_flag = lastRecv.GetBool("receive_flag");

			// 다 가져왔으면 나가
			if( ! receive_flag) {
				break;
			}
		}

		// Hidden before the summary, so the summary's popups are not covered by the indicator.
		WaitPrgs.hide();

		// 가져온 아이템리스트와 개수출력  및 획득금출력.
		if( recvList.Count == 0 )
			yield break;
		// Waits for the summary coroutine. An empty recvList can only happen when the first
		// request failed.
		yield return StartCoroutine(RecvAll(recvList));
	}

	// 받는 메일이 하나도 없으면 팝업창 출력
	IEnumerator RecvAll(List<fastJSON.JsonData> recvList)
	{
		// Counts are summed across all replies; e.g. succ_count 2, 1 and 1 gives 4. A reply
		// missing either key adds nothing for it.
		int errCount = 0, succCount = 0;
		List<object> itmList = new List<object>();

		for ( int i=0; i<recvList.Count ; i++ )
		{
			if(recvList[i].ContainsKey("err_count"))
				errCount += recvList[i].GetInt("err_count");
			if(recvList[i].ContainsKey("succ_count"))
				succCount += recvList[i].GetInt("succ_count");	// 받은개수만큼
				
			// 획득아이템리스트 뽑아내기
			string[] tags = new string[]{"items"};
			// Items from every reply's items array are merged into one list, so a material claimed
			// in several batches can appear more than once.
			PopItemGetList.MakeItemList(recvList[i], tags, ref itmList, false);
		}
		// Applied once to the merged list, after all replies have been added.
		PopItemGetList.MaterialCountSubFromInven(itmList);

		// 받는게 하나도 없다면 나가기
		fastJSON.JsonData lastRecv = recvList[recvList.Count-1];
		// An empty item list can still mean that currency was received. The account block of the
		// last reply is compared with the local account to tell the two cases apart.
		if(itmList.Count == 0 )
		{
			if(errCount > 0) {
				// Shown before the no-item check, so a shortage notice can come just before the
				// nothing-received box.
				popSmallNotice.Pop("KEY_PostShortageInven", 2.0f);
			}

			// account로 확인. gold, crystal, 으로 감소시킴으로 새로찍어낼경우 갱신이 안될 수도 있으니 여기서 생성.
			AccountInfo acInfo = new AccountInfo();
			// A fresh AccountInfo is filled from the reply instead of updating the player's
			// account, so the comparison below sees the server's values next to the unchanged
			// local ones.
			fastJSON.JsonData account = lastRecv.GetObject("account");
			acInfo.SetData(account, false);
			// Only when gold, free crystal, friend point and elite point all match is nothing
			// treated as received. A change in any one of them, e.g. gold 441134 against 445134,
			// goes on to the popup.
			if( acInfo.gold == PlayerHeros.Account.gold 
			&& acInfo.free_crystal == PlayerHeros.Account.free_crystal 
			&& acInfo.friend_point == PlayerHeros.Account.friend_point 
			&& acInfo.elite_point == PlayerHeros.Account.elite_point 
			 )
			{
				// The message is shown and the coroutine ends without opening the acquisition
				// popup or refreshing the list.
				PopTitleMsgBox.Pop(string.Empty, LM.Tr("KEY_NoReceivePostItem"), "MT_OK", null, null, null);

				// 실제 없으면 진짜 진행안함
				yield break;	
			}
		}


		// 팝업을 띄우고 내역정리
		PopItemGetList pop = PopItemGetList.pop(LM.Tr("KEY_GettingAll"), gameObject, false);
		// Raises the new popup's panel depth above this popup so it draws on top.
		UI_Utill.SetPanelDepthUp(gameObject, pop.gameObject);

		// Gold is saved before the rewards are applied, so the difference taken in the ShowStart
		// callback is the gold gained from all the mails.
		int save = PlayerHeros.Gold;
		List<object> iconList = new List<object>();
		// Builds the icons to display from the last reply and the merged items into iconList,
		// which ShowStart then shows.
		PopItemGetList.SetDataAndRecv(lastRecv, itmList, iconList);
		// The callback runs after the acquisition popup has started. It tracks gold, warns about
		// failures and then reloads the mail list.
		pop.ShowStart(iconList, (nc)=> {

			// 팝업 켜진다음 획득골드체크.
			int diff = PlayerHeros.Gold - save;
			// Only a gain is tracked, under the same event name as a single-mail claim.
			if( diff > 0 )
				AnalyticsTJ.TrackEvent( "GoldEarn", "Post", null, diff);	// 골드획득 트랙킹


			// 메일 획득실패내역있으면 경고창 출력. (보관함 열린후)
			if(errCount > 0) {
				// errCount counts the mails that were not received; the notice is shown once for
				// the whole run.
				popSmallNotice.Pop("KEY_PostShortageInven", 2.0f);
			}


			// 창 닫히면 멜 리스트 재요청 하여 갱신
			Pop(false, (GameObject go)=>{
				// 끝내 받은게 없으면
				if(m_List.Count == 0)
				{
					// 메일리스트가 없다는 퍼퓸팝업을 위해 1틱 후에 팝업을 닫는다.
					EventManager.addEventListener("PopItemGetList_Close", delegate(ZEvent e){
						// Registered only when the reloaded list is empty. Pop(false) opens the
						// popup even with no mail, so this listener closes it when the item list
						// popup closes, removing itself first so it fires only once.
						EventManager.removeEventListener(e);
						OnClosePopup();
					}, null);
				}
			});
		});
	}


	/// <summary>
	/// Filled by FillObject from each element of the mail list reply. The field names match that
	/// reply's keys, and id is the value sent with REQ_MailReceive.
	/// </summary>
	public class PostMsg
	{
		public string id;
		public string type;
		public string sub_type;
		public string desc;
		public string goods_type;
		public PostMsgItem item;
		public int gold;
		public int crystal;
		public int friend_point;
		public int elite_point;
		public string limited_time;
		public bool is_new;
		/// <summary>
		/// Set from the element's metadata object before FillObject runs.
		/// </summary>
		public fastJSON.JsonData MetaData;

		public PostMsg()
		{
		}

		/// <summary>
		/// Holds the item attached to a mail.
		/// </summary>
		public class PostMsgItem
		{
			public int amount;
			public string quality;
			public string id;
			public string item_type;
			public int level;
			public int grade;

			public PostMsgItem()
			{
			}
		}
	}
}
