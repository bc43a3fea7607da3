/*
 * Asks the player to leave a store review. OnBtnOk sends one review request, marks the account as
 * reviewed when the reply arrives and opens the store link on success. When the app resumes after
 * a request, the popup destroys itself, and OnDestroy announces this through EventManager.
 */
using UnityEngine;
using System;

public class PopReview : A2X_PopupBase {	
	
	/// <summary>
	/// Set once the request is sent; it blocks repeat presses and tells the resume handler to close
	/// the popup.
	/// </summary>
	bool bWaitforReview = false;
	
	public static PopReview Pop(MonoBehaviour under = null) {
		PopReview _ui = AddUI<PopReview>("Prefabs/In_Asset/NGUI/Lobby/PopReview");
		if (under != null) {
			UI_Utill.SetPanelDepthUp(under.gameObject, _ui.gameObject, 1);
		}
		else {
			UI_Utill.SetPanelDepthUp(NGUIScene.guiRoot, _ui.gameObject, 1);
		}
		return _ui;
	}

	protected override void OnDestroy() {
		base.OnDestroy();
		// Listeners for this event name hear whenever the popup is gone, whether it was cancelled
		// or closed after a review.
		EventManager.dispatchEvent("PopReview OnDestroy");
	}

	public void OnBtnCancel() {
		Destroy(gameObject);
	}
	
	public void OnBtnOk() {
		if( bWaitforReview ) {	// 이미 리뷰 요청이 나간 상태면 재 요청 할 필요 없다.
			return;
		}
		bWaitforReview = true;
		
		ClientNet.webServer.REQ_AccountReview( (rcode, data) => {
			
			// The account is flagged as reviewed on any reply, even one with an error code.
			PlayerHeros.Account.is_review = true;
			
			if(rcode == 0) {
				Application.OpenURL(GameVarData.GetData("STORE_GOOGLE_URL").String);
			}
		});
	}
	
	void OnApplicationPause( bool paused ) {
		// Only a resume with a request pending closes the popup; a pause, or a resume with nothing
		// sent, leaves it open.
		if( paused == false ) {
			if( bWaitforReview ) {
				Destroy(gameObject);			
				bWaitforReview = false;
			}
		}
	}
}
