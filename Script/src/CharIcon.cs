/*
 * Base icon for a character: it fills a frame, grade star, level, element and job sprites and a
 * background, taking them from a live actor, from a hero status plus gender, or from static ally
 * data. Each filler resolves an icon name and picks the atlas for the base sprite. It then calls
 * the shared setters, each of which skips a sprite reference that is not assigned. SetEmpty hides
 * every part and falls back to the grade 1 frame, and clicks are forwarded to On_ClickIcon with
 * the current actor.
 */
using UnityEngine;
using System;

public class CharIcon : BaseIcon {

	public UISprite m_LeaderLabel;
	public UILabel m_LevelLabel;
	public UISprite m_FrameSprite;
	public UISprite m_GradeStar;
	public UISprite m_sprAttr;
	public UISprite m_sprJob;
    public UISprite m_sprBg;
    public UITexture m_txtrIcon;

    /// <summary>
    /// Receives m_Actor, which is null after SetAlly or SetEmpty.
    /// </summary>
    public System.Action<CActor> On_ClickIcon;

    protected CActor m_Actor;
    protected AllyCharacterInfo m_allyInfo;

	public static CharIcon Create(Transform parent)
	{
        // Instantiates the shared prefab under parent; the result is null if the prefab has no
        // CharIcon component.
        var main = NGUIScene.AddChild("Prefabs/In_Asset/NGUI/_BaseObj/CharIcon", parent);
        var ret = main.GetComponent<CharIcon>();
		return ret;
	}

    protected override void Awake()
    {
        base.Awake();
    }

    /// <summary>
    /// True only when the shown actor is a CHero; a null actor counts as false.
    /// </summary>
    public bool m_IsLeader { get { return m_Actor is CHero; } }

	public CActor GetActor()
	{
		return m_Actor;
	}

	public AllyCharacterInfo GetAllyInfo()
	{
		return m_allyInfo;
	}

    public override void SetBaseSprite(string spriteName, string atlasName = null )
	{
        // An assigned texture takes precedence: the name is loaded as a Texture from the textures
        // resources instead of being set as an atlas sprite.
        if (m_txtrIcon)
        {
            m_txtrIcon.mainTexture = ResourceDB.GetResource<Texture>(spriteName, "textures", true);
        }
        else
        {
		    base.SetBaseSprite(spriteName, atlasName);
        }
	}

	public virtual void SetActor(CActor actor)
	{
		m_Actor = actor;

        // Ally info is looked up only for allies that are not heroes; for heroes and monsters,
        // m_allyInfo keeps its previous value.
        if (m_Actor is CHero == false &&
            m_Actor is CAlly )
        {
            m_allyInfo = AllyCharacterData.GetData( (m_Actor as CAlly).Status.ID );
        }

        if ( m_LeaderLabel != null )
        {
            m_LeaderLabel.gameObject.SetActive(m_IsLeader);
        }

        if (m_BaseSprite != null)
        {
            // Monsters draw their icon from the monster atlas, and every other actor from the job
            // atlas.
            if (m_Actor is CMonster)
            {
                UIAtlas atlas = NGUIScene.GetAtlas("iconMonster");
                m_BaseSprite.atlas = atlas;
            }
            else
            {
                UIAtlas atlas = NGUIScene.GetAtlas("iconJob");
                m_BaseSprite.atlas = atlas;
            }
        }

        string spriteName = UI_Utill.GetJobIcon(m_Actor);

        SetBaseSprite( spriteName );

		SetLevel(m_Actor.Status.LV);
		SetGradeStar( m_Actor.Status.GRADE);

        SetAttrSprite( m_Actor.Status.ATTR );
        SetBgSprite( m_Actor.Status.ATTR );
        SetJobSprite( m_Actor.Status.JOB );
    }

    public virtual void SetByHeroStatus( CStatus status, string gender )
    {
        // Hero icons are named by job plus a gender postfix, then prefixed with "icon_".
        string spriteName = UI_Utill.GetHeroJobBaseTxtrName( status.JOB );

        spriteName += CAlly.GetGenderPostFix( gender );

        if (m_BaseSprite != null)
        {
            UIAtlas atlas = NGUIScene.GetAtlas("iconJob");
            m_BaseSprite.atlas = atlas;
        }

        SetBaseSprite( "icon_" + spriteName );

        SetLevel(status.LV);
        SetGradeStar(status.GRADE);

        SetAttrSprite(status.ATTR);
        SetBgSprite( status.ATTR);
        SetJobSprite( status.JOB);
    }

    public virtual void SetAlly(string monID)
    {
        m_allyInfo = AllyCharacterData.GetData(monID);

        SetAlly(m_allyInfo);
    }

	/// <summary>
	/// Static data carries no level, so level is passed as 0, which leaves the level label blank;
	/// m_Actor is cleared, so clicks report null.
	/// </summary>
	public virtual void SetAlly(AllyCharacterInfo mon)
	{
		m_Actor = null;
		m_allyInfo = mon;

		if( m_BaseSprite != null )
        {
            UIAtlas atlas = NGUIScene.GetAtlas("iconJob");
            m_BaseSprite.atlas = atlas;
        }

		if( m_LeaderLabel != null )
        {
			m_LeaderLabel.gameObject.SetActive(false);
        }

		SetBaseSprite("icon_" + mon.Icon);

		SetLevel(0);
		SetGradeStar( mon.Grade );

        SetAttrSprite( mon.ElementId );
        SetBgSprite( mon.ElementId );
        SetJobSprite( mon.JobId );
	}

	public virtual void SetGradeStar(int grade)
	{
		if (m_GradeStar != null)
		{
			m_GradeStar.gameObject.SetActive (true);
			// The grade follows a fixed "star_s0" prefix; for example, grade 3 gives "star_s03".
			m_GradeStar.spriteName = string.Format ("star_s0{0}",grade);
		}

        // The frame follows the grade even when no star sprite is assigned.
        SetFrame( grade );
	}

    public virtual void SetFrame(int grade )
    {
        if (m_FrameSprite != null)
        {
            m_FrameSprite.gameObject.SetActive(true);
            m_FrameSprite.spriteName = GetFrameSpriteNameByGrade(grade);
        }
    }

    public void SetLevel(int LV)
	{
		if (m_LevelLabel != null) 
		{
			// A level of 0 or below clears the text but leaves the label's active state as it was.
			if( LV > 0 )
			{
				m_LevelLabel.gameObject.SetActive(true);

				m_LevelLabel.text = LV.ToString();
			}
			else
			{
				m_LevelLabel.text = string.Empty;
			}
		}
	}

    public virtual void SetJobSprite(string job)
	{
		if(m_sprJob != null)
		{
			if(string.IsNullOrEmpty(job) == true)
			{
				m_sprJob.gameObject.SetActive(false);
			}
			else
			{
				m_sprJob.gameObject.SetActive(true);
                UI_Utill.SetJobIcon(m_sprJob, job);
			}
		}
	}

    public virtual void SetAttrSprite(string element)
	{
		if(m_sprAttr == null)
        {
			return;
        }

		// Null hides the icon. Matching ignores case, and any other value logs an error and leaves
		// the sprite name empty.
		if( element == null)
		{
			m_sprAttr.gameObject.SetActive(false);
			return;
		}

		string resName = string.Empty;

		switch(element.ToLower())
		{
			case "fire":
				resName = eCharSpriteNames.icon_bg_fire.ToString();
				break;
			case "water":
				resName = eCharSpriteNames.icon_bg_water.ToString();
				break;
			case "tree":
				resName = eCharSpriteNames.icon_bg_tree.ToString();
				break;
			default:
				A2X.LogError("can`t find elemetal : " + element);
				break;
		}

		m_sprAttr.gameObject.SetActive(true);
		m_sprAttr.spriteName = resName;
	}

    public static string GetElementBgSprite(string element)
    {
        string spriteName = string.Empty;

        // The match ignores case and falls back to the normal background. A null element throws at
        // ToLower, which SetBgSprite avoids by checking first.
        switch (element.ToLower())
        {
            case "fire":
                spriteName = eCharSpriteNames.icon_bg_fire.ToString();
                break;
            case "water":
                spriteName = eCharSpriteNames.icon_bg_water.ToString();
                break;
            case "tree":
                spriteName = eCharSpriteNames.icon_bg_tree.ToString();
                break;
            default:
                spriteName = eCharSpriteNames.icon_bg_normal.ToString();
                break;
        }
        return spriteName;
    }

    public virtual void SetBgSprite(string element)
    {
        if (m_sprBg == null)
        {
            return;
        }

        if (element == null)
        {
            m_sprBg.gameObject.SetActive(false);
            return;
        }

        string spriteName = GetElementBgSprite(element);

        m_sprBg.gameObject.SetActive(true);
        m_sprBg.spriteName = spriteName;
    }

    public override void SetEmpty()
	{
        base.SetEmpty();
		
        if( m_LevelLabel != null )
        {
		    m_LevelLabel.gameObject.SetActive(false);
        }
        
        if (m_LeaderLabel != null)
        {
            m_LeaderLabel.gameObject.SetActive(false);
        }

        if (m_GradeStar != null)
        {
            m_GradeStar.gameObject.SetActive(false);
        }

        if (m_sprJob != null)
        {
            m_sprJob.gameObject.SetActive(false);
        }

        if (m_sprAttr != null)
        {
            m_sprAttr.gameObject.SetActive(false);
        }

        if (m_sprBg != null)
        {
            m_sprBg.gameObject.SetActive(false);
        }

        SetFrame( 1 );

        // m_allyInfo is left as is here; CharBookIcon clears it in its own override.
        m_Actor = null;
    }

    public override void onClick()
    {
        if (On_ClickIcon == null)
        {
            return;
        }

        On_ClickIcon(m_Actor);
    }
}
