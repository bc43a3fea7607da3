/*
 * Character card icon that loads a job illustration, shows the name, element background and
 * markers, and blocks dragging for characters already in the team being edited. SetActor rebuilds
 * the illustration and element art only when the actor changes. The name, viewer marker, usable
 * marker and team state are refreshed on every call.
 */
using UnityEngine;

public class IllustIcon : CharIcon
{
    public UITexture m_txtureBG;
    public UISprite m_sprCurrentTeam;
    public UISprite m_sprCanUse;
    public UISprite m_sprViewChar;
    public UISprite[] m_GradeStars;
    public UILabel m_lblName;

    private GameObject m_LoadedIllust;

    public UISprite m_sprStar;

    void Awake ()
    {
    }

    public void OnClick()
    {
        // Clicks are ignored while the tutorial type is 20500; otherwise the On_ClickIcon handler,
        // if set, receives the actor.
        if (TutorialManager.curType == 20500)
            return;
        
        A2X.Log("IllustIcon :: OnClick");
        if (On_ClickIcon == null) 
            return;
        On_ClickIcon(m_Actor);
    }

    public override void SetActor(CActor actor)
    {
        if (m_Actor != actor)
        {
            base.SetActor(actor);

            // The old illustration is destroyed before the new one is loaded, so only one stays
            // under the icon.
            if (m_LoadedIllust != null)
                Destroy(m_LoadedIllust);

            m_LoadedIllust = UI_Utill.GetJobImagePrefab(m_Actor as CAlly, "card");
            if (m_LoadedIllust != null)
            {
                m_LoadedIllust.transform.parent = transform;
                m_LoadedIllust.transform.localPosition = Vector3.zero;
                m_LoadedIllust.transform.localScale = Vector3.one;
            }

            SetAttrSprite(m_Actor.Status.ATTR);
            SetBgSprite(m_Actor.Status.ATTR);
            SetJobSprite(m_Actor.Status.JOB);
        }
        else
        {
            base.SetActor(actor);
        }

        m_lblName.text = actor.Status.NAME;

        if (m_Actor.Status.CHARID == PlayerHeros.partyGroup.viewer_id)
        {
            m_sprViewChar.gameObject.SetActive(true);
        }
        else
        {
            m_sprViewChar.gameObject.SetActive(false);
        }

        SetCanUse( false );

        // Membership in PopMyInfoTeamSetting's temporary group shows the team marker and turns off
        // both drag components; otherwise both are turned back on.
        if (PopMyInfoTeamSetting.m_tempGrp.GetIndex(m_Actor) >= 0)
        {
            m_sprCurrentTeam.gameObject.SetActive(true);

            if (GetComponent<UIDragObject>())
                GetComponent<UIDragObject>().enabled = false;
            if (GetComponent<CharIconDrag>())
                GetComponent<CharIconDrag>().interactable = false;
        }
        else
        {
            m_sprCurrentTeam.gameObject.SetActive(false);

            if (GetComponent<UIDragObject>())
                GetComponent<UIDragObject>().enabled = true;
            if (GetComponent<CharIconDrag>())
                GetComponent<CharIconDrag>().interactable = true;
        }
    }

    public override void SetBgSprite(string element)
    {
        if (m_txtureBG == null)
            return;

        // A null element hides the background texture; any other value loads the card variant of
        // the elemental texture.
        if (element == null)
        {
            m_txtureBG.gameObject.SetActive(false);
        }
        else
        {
            m_txtureBG.gameObject.SetActive(true);

            UI_Utill.SetElementalTexture( m_txtureBG, element, "card" );
        }
    }

    public void SetCanUse( bool isCanUse )
    {
        if (isCanUse)
        {
            m_sprCanUse.gameObject.SetActive(true);
        }
        else
        {
            m_sprCanUse.gameObject.SetActive(false);
        }
    }

    public override void SetGradeStar(int grade)
    {
        // Uses m_sprStar instead of the base m_GradeStar, so grade 4 gives star_s04.
        m_sprStar.spriteName = string.Format("star_s0{0}", grade);
    }
}
