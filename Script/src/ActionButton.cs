/*
 * Puts a single action button in a static Instance slot and routes DoAction to whichever callback
 * was last installed with SwitchAction, or to DefaultAction when none is set. The action type
 * string picks the sprite for both the Icon and, if there is one, the UIButton's normal state.
 * Awake registers the instance and resets to "Default"; OnDestroy clears the slot.
 */
using System.Collections.Generic;
using UnityEngine;

public class ActionButton : MonoBehaviour
{
	/// <summary>
	/// Set in Awake and cleared in OnDestroy, so it is null while no button exists.
	/// </summary>
	public static ActionButton Instance = null;

	public UISprite Icon;

	string actionType = string.Empty;
	System.Action actionFunc;

	static Dictionary<string, int> cfa;

	void Awake()
	{
		Instance = this;
		ResetAction();
	}

	void OnDestroy()
	{
		Instance = null;
	}

	public void DoAction()
	{
		// A null callback, as left by ResetAction, falls back to DefaultAction.
		if (actionFunc == null)
		{
			DefaultAction();
		}
		else
		{
			actionFunc();
		}
	}

	/// <summary>
	/// Stores the type and callback together and updates the icon right away, so the button's look
	/// and its behaviour change in one call.
	/// </summary>
	public void SwitchAction(string type, System.Action func)
	{
		actionType = type;
		actionFunc = func;

		SetActionTypeIcon(actionType);
	}

	public void ResetAction()
	{
		// Re-enables the GameObject as well, so a reset also brings a hidden button back.
		this.gameObject.SetActive(true);

		actionType = "Default";
		actionFunc = null;

		SetActionTypeIcon(actionType);
	}

	public void SetActionTypeIcon(string type)
	{
		if (Icon != null)
		{
			// Any type not listed below, "Default" included, falls through to the default sprite.
			string normal = string.Empty;

			switch (type)
			{
				case "Dungeon":
					normal = "menu_war_button_dungeon";
					break;
				case "Talk":
					normal = "menu_war_button_talk";
					break;
				case "Mine":
					normal = "menu_war_button_collect";
					break;
				case "Key":
					normal = "menu_war_button_key";
					break;
				case "Trigger":
					normal = "menu_war_button_trigger";
					break;
				case "AutoOff":
					normal = "menu_auto_button_off";
					break;
				case "AutoOn":
					normal = "menu_auto_button";
					break;
				default:
					normal = "menu_war_button_default";
					break;
			}

			Icon.spriteName = normal;
			// The UIButton's normalSprite is set too, so its state transitions go back to the new
			// sprite and not to the old one.
			UIButton btn = GetComponent<UIButton>();

			if( btn != null )
			{
				btn.normalSprite = normal;
			}
		}
	}

	void DefaultAction()
	{
	}
}
