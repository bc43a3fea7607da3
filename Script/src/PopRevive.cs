/*
 * The revive popup shows the player's crystal count and keeps it current through the
 * CrystalModifier event from Start until destroy. Closing the popup destroys the object directly,
 * and its destruction refreshes the dungeon panel's revive button.
 */
using UnityEngine;

public class PopRevive : A2X_PopupBase
{
	public ReviveList m_ReviveList;
	public GainItemUnit m_PriceUnit;
	
	[ContextMenu("Test")]
	virtual public void Test()
	{
		m_PriceUnit.AddValue( -5 );
	}

	static public void pop( MonoBehaviour under )
	{
		PopRevive scp = AddUI<PopRevive>("Prefabs/In_Asset/UI/Dungeon/PopRevive", false);

		if( under != null )
		{
			UI_Utill.SetPanelDepthUp(under.gameObject, scp.gameObject, 1, true);
		}
		else
		{
			UI_Utill.SetPanelDepthUp(NGUIScene.guiRoot, scp.gameObject, 1, true);
		}
	}


	// Use this for initialization
	void Start () 
	{
		m_PriceUnit.SetValue( PlayerHeros.Crystal );
		PlayerHeros.CrystalModifier += UpdateCrystal;
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();

		if( DungeonPanel.Instance != null )
		{
			DungeonPanel.Instance.UpdateReviveBtn();
		}

		PlayerHeros.CrystalModifier -= UpdateCrystal;
	}

	// action event 방식으로 닫지않고 Destroy로만 닫아보도록.
	override public void OnClosePopup()
	{
		Destroy(gameObject);
	}

	public void UpdateCrystal( int crystal )
	{
		// Moves the shown value by the difference: a shown value of 30 and a new value of 25 gives
		// AddValue(-5).
		int dif = crystal - m_PriceUnit.GetValue();
		m_PriceUnit.AddValue( dif );
	}
}
