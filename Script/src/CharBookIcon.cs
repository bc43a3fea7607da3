/*
 * Drives one cell of a character collection grid, which is in one of three states: a character
 * icon, a type header, or an empty slot, each shown by switching one of three root objects on.
 * SetAlly shows an owned character in color, or an unowned one in grayscale with either a
 * soulstone count or a summon button. SetType turns the cell into a header with a lazily cloned
 * label, and SetEmpty blanks it. Clicking the icon opens an info popup, and the summon button
 * sends a server request whose success path updates player data and shows a result popup.
 */
using UnityEngine;

public class CharBookIcon : CharIcon
{
    public GameObject m_iconRoot;
    public GameObject m_typeRoot;
    public GameObject m_emptyRoot;
    public UILabel     m_lblHave;
    public UILabel     m_lblMaterialCount;
    public UIButton    m_btnSummon;
	/// <summary>
	/// Hidden in Awake, so only the clones made in SetType are ever shown.
	/// </summary>
	public UILabel m_lblSeperatorTemplate;
	/// <summary>
	/// Clone of the template, created on the first SetType call and reused; SetAlly and SetEmpty
	/// hide it.
	/// </summary>
	private UILabel m_lblPreLoadesSeperator;

    void Awake()
    {
		m_lblSeperatorTemplate.gameObject.SetActive( false );
    }

    public override void SetAlly(AllyCharacterInfo allyInfo)
    {
        base.SetAlly(allyInfo);

        m_iconRoot.gameObject.SetActive(true);

        m_typeRoot.gameObject.SetActive(false);
        m_emptyRoot.gameObject.SetActive(false);

        m_btnSummon.gameObject.SetActive(false);

        // Ownership decides the layout: an owned character gets the "have" label in color, and an
        // unowned one goes gray and shows soulstone progress.
        var actor = PlayerAllyCharacterList.FindByID(allyInfo.Id);
        if (actor != null)
        {
            m_lblHave.gameObject.SetActive(true);

            m_lblMaterialCount.gameObject.SetActive(false);
            m_btnSummon.gameObject.SetActive(false);

            UI_Utill.SetGrayScale(m_iconRoot.gameObject, false);
        }
        else
        {
            m_lblHave.gameObject.SetActive(false);

            // The required soulstone count comes from the character's grade; with no data for that
            // grade, neither the count nor the summon button appears.
            var sinfo = SoulStoneData.GetData(allyInfo.Grade);
            if (sinfo == null)
            {
                m_lblMaterialCount.gameObject.SetActive(false);
                m_btnSummon.gameObject.SetActive(false);
                A2X.LogError("sinfo == null");
            }
            else
            {
                var myMat = SoulStoneData.GetMaterial(allyInfo);
                // Summon is offered once held material reaches the requirement. For example,
                // needing 30 with 12 held shows "12/30" in red, and with no material at all it
                // shows "0/30" in white.
                if (myMat != null && myMat.Count >= sinfo.SummonSoulstone)
                {
                    m_btnSummon.gameObject.SetActive(true);
                    m_lblMaterialCount.gameObject.SetActive(false);
                }
                else
                {
                    m_btnSummon.gameObject.SetActive(false);
                    m_lblMaterialCount.gameObject.SetActive(true);
                    if ( myMat == null )
					{
                        m_lblMaterialCount.text = "0/" + sinfo.SummonSoulstone.ToString();
						m_lblMaterialCount.color = Color.white;
					}
					else
					{
						m_lblMaterialCount.text = myMat.Count.ToString()  +  "/" + sinfo.SummonSoulstone.ToString();
						m_lblMaterialCount.color = Color.red;
					}
                }
            }

            UI_Utill.SetGrayScale(m_iconRoot.gameObject, true);
        }

		if ( m_lblPreLoadesSeperator != null )
		{
			m_lblPreLoadesSeperator.gameObject.SetActive( false );
		}
    }

    public override void SetEmpty()
    {
        m_iconRoot.gameObject.SetActive(false);
        m_typeRoot.gameObject.SetActive(false);
        m_emptyRoot.gameObject.SetActive(true);

        m_btnSummon.gameObject.SetActive(false);

        m_allyInfo = null;

		if ( m_lblPreLoadesSeperator != null )
		{
			m_lblPreLoadesSeperator.gameObject.SetActive( false );
		}
    }

    public void SetType(string str)
    {
        m_iconRoot.gameObject.SetActive(false);
        m_typeRoot.gameObject.SetActive(true);
        m_emptyRoot.gameObject.SetActive(false);

        m_btnSummon.gameObject.SetActive(false);

        m_allyInfo = null;

		if ( m_lblPreLoadesSeperator == null )
		{
			GameObject newSeperator = NGUITools.AddChild( gameObject, m_lblSeperatorTemplate.gameObject );
			m_lblPreLoadesSeperator = newSeperator.GetComponent<UILabel>();

			Vector3 pos = m_lblPreLoadesSeperator.transform.localPosition;
			// Shifts the label left by half the frame width and fixes its local y at -9, relative
			// to where NGUITools placed the clone.
			pos.x -= m_FrameSprite.width / 2;
			pos.y = -9;
			m_lblPreLoadesSeperator.transform.localPosition = pos;
		}

		m_lblPreLoadesSeperator.gameObject.SetActive( true );


		m_lblPreLoadesSeperator.text = LM.Tr( "KEY_" + str + "Type" );
    }

    public void OnClickIcon()
    {
		A2X.Log("OnClickIcon");
        // Type headers and empty slots clear m_allyInfo, so clicks on them do nothing.
        if (m_allyInfo == null)
        {
            return;
        }

        PopAllyInfo.Pop(GetAllyInfo(), UI_Utill.GetComponentToParent<UIPanel>(this.gameObject));
    }

    public void OnClickSummon()
    {
		A2X.Log("OnClickSummon");
        // Only a zero result code is handled; any other code leaves the cell and player data
        // unchanged in this callback.
        ClientNet.webServer.REQ_BookSummon(GetAllyInfo().Id, (rcode, data) => {
            if (rcode == 0)
            {
                // The summoned ally is added to the owned list, consumed items are removed through
                // the response, and account data is replaced when the response carries it.
                var ally = PlayerHeros.JsonToAllyCharacter(data.GetObject("ally"));
                PlayerAllyCharacterList.Add(ally);
                RedDotMgr.UpdateAllList();

                UI_Utill.MakeDeleteItemList(data);

                var acc = data.GetObject("account");
                if (null != acc)
                {
                    PlayerHeros.Account.SetData(acc);
                }
                var parentUI = UI_Utill.GetComponentToParent<A2X_UI_Base>(gameObject);
                // The remaining work waits for the result popup's callback: hide the wait
                // indicator, play the summon voice, refresh the book through
                // IllustBookChar.OnSummon, deactivate the ally's own game object, then refresh
                // achievements and after that the lobby red dots.
                var charGachaResult = PopCharGachaResult.Pop(GetAllyInfo().Id, () => {
                    WaitPrgs.hide();
                    ally.PlayVoice("Summon");

                    var cbi = UI_Utill.GetComponentFromRoot<IllustBookChar>();
                    cbi.OnSummon();

                    ally.gameObject.SetActive(false);

                    AchievementManager.ReqData(true, () => {
                        RedDotMgr.UpdateRedDot(LobbyUIPanel.instance);
                        });
                    }, parentUI.gameObject);

                UI_Tweener.TweenAlpha(charGachaResult.gameObject, 0.4f, 0f, 1f);
            }
        });
    }
}
