/*
 * Full-screen illustrated book with character, weapon and armor pages switched by toggles. Pop
 * loads it through a callback, stores the instance in a static, and places it above goUnder or the
 * GUI root. It then passes the instance to onLoad once. While the book is open, Start hides MyInfo
 * and saves the lobby place. OnDestroy restores MyInfo or the lobby panel, clears the static,
 * unloads unused assets and dispatches the same event name that Start passed to the goods display.
 */
using System;

using UnityEngine;
using Dalsanex.Net.Constants;

public class PopIllustBook : A2X_Full_Popup
{
	public IllustBookChar m_bookChar;
	public IllustBookWeapon m_bookWeapon;
	public IllustBookArmor m_bookArmor;

	static public PopIllustBook m_Instance = null;

	/// <summary>
	/// Editor context-menu entry that shows the Ally page.
	/// </summary>
	[ContextMenu("Test")]
	virtual public void Test()
	{
		SetData("Ally");
	}

	static public void Pop(MonoBehaviour goUnder = null, Action<PopIllustBook> onLoad = null)
	{
		AddFullUI<PopIllustBook>("Prefabs/In_Asset/NGUI/PartyManager/PopIllustBook", (pop) =>
		{
			m_Instance = pop;
			if (goUnder != null)
			{
				UI_Utill.SetPanelDepthUp(goUnder.gameObject, pop.gameObject, 1, true);
			}
			else
			{
				UI_Utill.SetPanelDepthUp(NGUIScene.guiRoot, pop.gameObject, 1, true);
			}

			if (onLoad != null)
			{
				onLoad(m_Instance);
				// Cleared after the first call, so the captured callback runs at most once.
				onLoad = null;
			}
		}, true);
	}

	private void Awake()
	{
	 }

	private void Start()
	{
		UI_Utill.SetActive<MyInfo>(false);
		UserGoodsInfo.AdjustGoodsDepthOver(gameObject, "PopIllustBook destroy");
		UI_Utill.SaveLobbyPlayerPlace(true);
	}

	/// <summary>
	/// Shows exactly one page and fills it; an unrecognised type string changes nothing.
	/// </summary>
	private void SetData(string type)
	{
		if (type == "Ally")
		{
			m_bookChar.gameObject.SetActive(true);
			m_bookWeapon.gameObject.SetActive(false);
			m_bookArmor.gameObject.SetActive(false);
			m_bookChar.SetData();
		}
		else if (type == "Weapon")
		{
			m_bookChar.gameObject.SetActive(false);
			m_bookWeapon.gameObject.SetActive(true);
			m_bookArmor.gameObject.SetActive(false);
			m_bookWeapon.SetData();
		}
		else if (type == "Armor")
		{
			m_bookChar.gameObject.SetActive(false);
			m_bookWeapon.gameObject.SetActive(false);
			m_bookArmor.gameObject.SetActive(true);
			m_bookArmor.SetData();
		}
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		// Undoes Start's hiding: MyInfo is shown again if it exists, otherwise the lobby panel is
		// made visible.
		if (MyInfo.m_Instance != null)
		{
			MyInfo.m_Instance.gameObject.SetActive(true);
		}
		else
		{
			LobbyUIPanel.SetVisible(true);
		}

		m_Instance = null;
		UI_Utill.UnloadUnusedAssetsGC();
		EventManager.dispatchEvent("PopIllustBook destroy");

	}

	public override void OnClosePopup()
	{
		FadeClose(null);
	}

	public void OnClickHome()
	{
		MyInfo.ToLobby(true, SetReturnLobbyMode);
	}

	public void OnToggleAlly()
	{
		// Toggle callbacks also fire for the toggle turning off, so only the one turning on
		// rebuilds its page.
		if (UIToggle.current.value == true)
			SetData("Ally");
	}

	public void OnToggleWeapon()
	{
		if (UIToggle.current.value == true)
			SetData("Weapon");
	}

	public void OnToggleArmor()
	{
		if (UIToggle.current.value == true)
			SetData("Armor");
	}
}
