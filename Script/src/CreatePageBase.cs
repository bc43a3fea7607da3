/*
 * Base for creation pages: moving back or forward first calls RestoreData so a page can undo its
 * view state, then changes the CreateScene page; subclasses override SetData and RestoreData.
 */
using UnityEngine;

public class CreatePageBase : MonoBehaviour {
    
    public virtual void RestoreData(){}
	public virtual void OnClickPrev()
	{
		RestoreData();
        CreateScene.instance.PrevPage();
	}
	public virtual void OnClickNext()
	{
		RestoreData();
        CreateScene.instance.NextPage();
	}

	public virtual void SetData(string type){}
}
