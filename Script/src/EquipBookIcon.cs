/*
 * Equipment collection grid cell with the same icon, type-header and empty states as the character
 * book cell, plus a state with all roots hidden. SetData fills the icon and sets the frame by
 * grade, and SetType shows a lazily cloned header label. Clicking opens the item book popup unless
 * the icon is gray.
 */
using UnityEngine;

public class EquipBookIcon : EquipIcon
{
    public GameObject m_iconRoot;
    public GameObject m_typeRoot;
    public GameObject m_emptyRoot;
	public UILabel m_lblSeperatorTemplate;
	private UILabel m_lblPreLoadesSeperator;

    void Awake()
    {
		if ( m_lblSeperatorTemplate != null )
		{
			m_lblSeperatorTemplate.gameObject.SetActive( false );
		}
    }

    public override void SetData(EquipItemBase info, string Quality = "Normal") 
    {
        base.SetData(info, Quality);
        // Null data stops after the base call, leaving the roots in their previous state.
        if (info == null)
        {
            return;
        }
		
        if( m_iconRoot != null )
        {
            m_iconRoot.gameObject.SetActive(true);
        }

        if( m_typeRoot != null )
        {
            m_typeRoot.gameObject.SetActive(false);
        }

        if( m_emptyRoot != null )
        {
            m_emptyRoot.gameObject.SetActive(false);
        }

        SetFrameSpriteByGrade(info.Grade);

		if ( m_lblPreLoadesSeperator != null )
		{
			m_lblPreLoadesSeperator.gameObject.SetActive( false );
		}
    }

    public void SetFrameSpriteByGrade(int grade )
    {
        if (m_sprFrame == null)
        {
            return;
        }
        m_sprFrame.gameObject.SetActive(true);
        m_sprFrame.spriteName = GetFrameSpriteNameByGrade(grade);
    }

    public override void SetEmpty()
    {
        m_iconRoot.gameObject.SetActive(false);
        m_typeRoot.gameObject.SetActive(false);
        m_emptyRoot.gameObject.SetActive(true);

        // Empty cells use the normal frame regardless of the last item's grade.
        if (m_sprFrame != null)
        {
            m_sprFrame.spriteName = "icon_frame_normal";
        }

        m_ItemInfo = null;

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

        m_ItemInfo = null;

		if ( m_lblPreLoadesSeperator == null )
		{
			GameObject newSeperator = NGUITools.AddChild( gameObject, m_lblSeperatorTemplate.gameObject );
			m_lblPreLoadesSeperator = newSeperator.GetComponent<UILabel>();

			Vector3 pos = m_lblPreLoadesSeperator.transform.localPosition;
			// The header label is placed half the base sprite width to the left and 20 lower than
			// where the clone spawned.
			pos.x -= m_BaseSprite.width/2 ;
			pos.y -= 20f;
			m_lblPreLoadesSeperator.transform.localPosition = pos;
		}

        m_lblPreLoadesSeperator.gameObject.SetActive( true );

		m_lblPreLoadesSeperator.text = LM.Tr( "KEY_" + str );
    }

    /// <summary>
    /// Hides all three roots; a header label created earlier stays as it was.
    /// </summary>
    public void SetSeperator()
    {
        m_iconRoot.gameObject.SetActive(false);
        m_typeRoot.gameObject.SetActive(false);
        m_emptyRoot.gameObject.SetActive(false);
    }

    public void OnClickIcon()
    {
        A2X.Log("OnClickIcon");

        // Header, empty and gray cells ignore clicks: the first two clear m_ItemInfo, and a gray
        // base sprite returns early.
        if (m_ItemInfo == null)
        {
            return;
        }

        if (m_BaseSprite.IsGray())
        {
            return;
        }

        PopEquipItemBookInfo.Pop( ItemInfo, UI_Utill.GetComponentToParent<A2X_UI_Base>(gameObject) );
    }
}
