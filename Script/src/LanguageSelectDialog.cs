/*
 * Lets the player pick a language by tapping buttons. The tapped button turns red and the
 * previously tapped one goes back to white. OK stores the choice in
 * LocalizeManager.CurrentLanguage, clears the ResourceDB flag and reloads the "Login" scene with a
 * half-second black fade.
 */
using UnityEngine;

using fastJSON;

public class LanguageSelectDialog : A2X_PopupBase
{
    private UISprite m_SelectButton;
    private string m_SelectLanguage = string.Empty;

    public static void Create()
    {
        string rscPath = "Prefabs/UI_Rsc/Login/LanguageSelectDialog";
        A2X_UI_Base.AddUIFromResource<LanguageSelectDialog>(rscPath);
    }

    public void OnSelectKorean(GameObject btn)
    {
        SelectLanguage(btn.GetComponent<UISprite>(), "kor");
    }

    public void OnSelectJapanese(GameObject btn)
    {
        SelectLanguage(btn.GetComponent<UISprite>(), "jpn");
    }

    public void OnBtnClose()
    {
        GameObject.Destroy(gameObject);
    }

    public void OnBtnOK()
    {
        // If no language button was tapped, m_SelectLanguage is still its initial empty string,
        // and that is what gets assigned.
        LocalizeManager.CurrentLanguage = m_SelectLanguage;
        ResourceDB.ClearFlag();

        AutoFade.LoadLevel("Login", 0f, 0.5f, 0.5f, Color.black);
    }

    private void SelectLanguage(UISprite sprite, string lang)
    {
        // Tapping the already selected button changes no colours, but the language is still
        // reassigned below.
        if(m_SelectButton != sprite)
        {
            if (m_SelectButton != null) m_SelectButton.color = Color.white;

            sprite.color = Color.red;
            m_SelectButton = sprite;
        }


        m_SelectLanguage = lang;
    }
}
