/*
 * Shows a tutorial text popup from a prefab, optionally one panel depth above a given component; a
 * tap destroys it, and its destruction dispatches the destroyedTutorialText event.
 */
using UnityEngine;

public class TutorialText : A2X_PopupBase
{
    public UILabel m_lblDesc;

    public static TutorialText Pop(string txt, MonoBehaviour goUnder = null)
    {
        var go = A2X_UI_Base.AddUI<TutorialText>("Prefabs/In_Asset/NGUI/_BaseObj/TutorialText");

        if (goUnder != null)
        {
            UI_Utill.SetPanelDepthUp(goUnder.gameObject, go.gameObject, 1);
        }

        go.SetDesc(txt);

        return go;
    }

    public void OnClick()
    {
        Destroy(gameObject);
    }

	public void SetDesc(string txt)
	{
		m_lblDesc.text = txt;
	}

    protected override void OnDestroy()
    {
        base.OnDestroy();
        EventManager.dispatchEvent("destroyedTutorialText", null);

    }
}
