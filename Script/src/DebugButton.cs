/*
 * Debug button shown only when logging is enabled, with at most one instance; each press opens the
 * debug popup, or closes it if it is already open.
 */
using UnityEngine;

public class DebugButton : A2X_UI_Base {
	public static DebugButton instance = null;
	
	public static void Pop()
	{
		if( instance != null ) return;
		
		if( A2X.isLog() == false) return;

		AddUIFromResource<DebugButton>(
			"Prefabs/UI_Rsc/DebugButton",
			false);
	}
	
	void Awake()
	{
		UseBackKey = false;
		instance = this;
	}
	protected override void OnDestroy()
	{
		instance = null;
		base.OnDestroy();
	}
	public void OnBtnDebug()
	{
		if( PopDebug.Get() == null)
		{
			PopDebug kPop = PopDebug.Pop();
		}else{
			PopDebug.Get().OnClosePopup();
		}
	}
}
