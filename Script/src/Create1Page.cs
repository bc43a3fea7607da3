/*
 * First creation page: each class button builds a female sample actor of that class through
 * SetData, then moves CreateScene to the next page.
 */
using UnityEngine;

public class Create1Page : CreatePageBase
{
	// Use this for initialization
	void Start () {
	    
	}

	public void OnClickPaladin()
    {
		SetData( "Paladin" );
        CreateScene.instance.NextPage();
    }

    public void OnClickGunner()
    {
		SetData( "Gunner" );
		CreateScene.instance.NextPage();
    }


    public void OnClickBlackKnight()
    {
		SetData( "BlackKnight" );
		CreateScene.instance.NextPage();
    }

    public void OnClickMagician()
    {
		SetData( "Magician" );
		CreateScene.instance.NextPage();
    }

	public override void SetData(string type) {
		// A null or empty type creates no actor, but the page still advances.
		if( string.IsNullOrEmpty(type) ) return;

        CreateScene.CreateSampleActor(type, "Woman");
		A2X.Log("Selected Class = " + type);
	}
}
