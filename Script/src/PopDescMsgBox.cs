/*
 * Shows a popup whose title is the given string and whose body text, icon and sprites are chosen
 * by comparing that title with translated shop names. Pop loads the prefab, calls SetData, then
 * raises the popup's panel depth one step above the given behaviour, or above the GUI root when
 * none is given.
 */
using UnityEngine;
using System;

public class PopDescMsgBox : A2X_PopupBase {
	public UILabel _title;
	public UILabel _msg;
    public UISprite _titleIcon;
    public UISprite _sprElite;
    public UISprite _sprHelp;

	public static PopDescMsgBox Pop( MonoBehaviour under, string title ) {
		PopDescMsgBox pop = A2X_UI_Base.AddUI<PopDescMsgBox>("Prefabs/In_Asset/NGUI/_BaseObj/PopDescMsgBox");
		pop.SetData( title );
		if( under != null ) {
			UI_Utill.SetPanelDepthUp( under.gameObject, pop.gameObject, 1 );
		}
		else {
			UI_Utill.SetPanelDepthUp( NGUIScene.guiRoot, pop.gameObject, 1 );
		}
		return pop;
	}

	void Awake () {
	}
	
	void Start () {
		
	}

	protected override void OnDestroy()
    {
        base.OnDestroy();
    }

	public void SetData( string title ) {
		_title.text = title;

        // The branch is picked by comparing against the LM.Tr result for each key, so callers must
        // pass the already translated shop name.
        if (LM.Tr("KEY_ShopElitePoint") == title)
        {
            _msg.text = LM.Tr("KEY_EliteShopDesc");
            UI_Utill.setTexture(_titleIcon, "Common_Atlas", "icon_elite");
            _sprElite.gameObject.SetActive(true);
            _sprHelp.gameObject.SetActive(false);
        }
        else if( LM.Tr("KEY_ShopFriend") == title)
        {
            _msg.text = LM.Tr("KEY_FriendShopDesc");
            UI_Utill.setTexture(_titleIcon, "Common_Atlas", "icon_friendcoin");
            _sprElite.gameObject.SetActive(false);
            _sprHelp.gameObject.SetActive(true);
        }
        else
        {
            // For any other title no body text is set, so _msg keeps whatever text it already
            // holds.
            _titleIcon.gameObject.SetActive(false);
            _sprElite.gameObject.SetActive(false);
            _sprHelp.gameObject.SetActive(false);
        }
        
		// Turns literal backslash-n sequences into real line breaks, after whichever branch ran.
		_msg.text = _msg.text.Replace( "\\n", "\n" );
	}

	public override void OnClosePopup() {
        PopupAnimation.ClosePopup(gameObject);
	}	
}
