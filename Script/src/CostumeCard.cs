/*
 * Card for one costume in a costume list. SetData resets every badge and button, then shows the
 * base costume, an owned costume with an in-use badge, or a shop entry with price, buy button,
 * limited badge and sale period. The static helpers find who wears a costume, checking the player
 * hero before the ally list, and tell whether a sale end date has passed.
 */
using UnityEngine;
using System;

public class CostumeCard : BaseIcon
{
    public UITexture m_txtureIllust;
    public UITexture m_txtureBG;
    public UISprite m_sprSelected;
    public UISprite m_sprUsing;
    public UISprite m_sprTimeLimit;
    public UISprite m_sprTimeNew;
    public UISprite m_sprCantSell;
    public UILabel m_lblTitle;
    public UILabel m_lblEvent;
    public UILabel m_lblEventDur;
    public UILabel m_lblPrice;
    public UIButton m_btnBuy;

    public CharIcon m_equipedActor;

    /// <summary>
    /// A null m_info means the base costume; a non-null m_recvInfo means the player owns the
    /// costume.
    /// </summary>
    [HideInInspector]
    public CostumeInfo m_info;
    [HideInInspector]
    public CostumeRecvInfo m_recvInfo;


    protected override void Awake() { base.Awake(); }

    private void Init()
    {
        m_equipedActor.gameObject.SetActive(false);
        m_sprTimeLimit.gameObject.SetActive(false);
        m_sprTimeNew.gameObject.SetActive(false);
        m_lblEvent.gameObject.SetActive(false);
        m_lblEventDur.gameObject.SetActive(false);
        m_sprCantSell.gameObject.SetActive(false);

        m_btnBuy.gameObject.SetActive(false);

        m_sprUsing.gameObject.SetActive(false);

        m_lblEvent.gameObject.SetActive(false);
        m_lblEventDur.gameObject.SetActive(false);
    }

    public void SetSelected(bool selected)
    {
        if (selected)
        {
            m_sprSelected.gameObject.SetActive(true);
        }
        else
        {
            m_sprSelected.gameObject.SetActive(false);
        }
    }

    public static bool isOverSaleSeason( CostumeInfo info )
    {
        // Only the calendar date of SaleEnd counts: a sale ending on the 10th returns false
        // through the 10th and true from the 11th. It throws if SaleEnd does not parse.
        DateTime sEnd = DateTime.Parse( info.SaleEnd );

        int year = sEnd.Year;
        int mon = sEnd.Month;
        int day = sEnd.Day;

        if (DateTime.Now.Year != year) return DateTime.Now.Year > year;
        if (DateTime.Now.Month != mon) return DateTime.Now.Month > mon;
        if (DateTime.Now.Day > day) return true;

        return false;
    }

    public CAlly GetEquipActor()
    {
        if (m_recvInfo == null) return null;
        return GetEquipActor(m_recvInfo.costume_id);
    }

    public static CAlly GetEquipActor( string cosUID )
    {
        // The player hero wins if both it and an ally carry the same UID; null is returned when
        // nobody wears the costume.
        if ( cosUID == PlayerHeros.Player.Feature.CostumeUID ) return PlayerHeros.Player;

        var ally = PlayerAllyCharacterList.AllyCharacterList.Find(a => a.Feature.CostumeUID == cosUID);
        if (ally != null) return ally;

        return null;
    }

    public void SetData(CostumeInfo info, CostumeRecvInfo recv, CAlly actor)
    {
        Init();

        m_info = info;
        m_recvInfo = recv;

        // Without costume data, the card shows the base costume, which is in use when the actor
        // has no costume UID; actor must be non-null on every path.
        if (m_info == null)
        {
            m_lblTitle.text = "Base";

            m_txtureIllust.mainTexture = ResourceDB.GetTextureData("Costume_base" + actor.GetGenderPostFix());

            if( StringExtension.IsNullOrEmpty( actor.Feature.CostumeUID ) == true )
            {
                m_sprUsing.gameObject.SetActive(true);
            }
            else
            {
                m_sprUsing.gameObject.SetActive(false);
            }
        }
        else
        {
            m_lblTitle.text = m_info.Name;

            // Costumes not tied to one ally get the actor's gender postfix on their texture name.
            if (StringExtension.IsNullOrEmpty(info.AllyId))
            {
                m_txtureIllust.mainTexture = ResourceDB.GetTextureData(info.Icon + actor.GetGenderPostFix());
            }
            else
            {
                m_txtureIllust.mainTexture = ResourceDB.GetTextureData(info.Icon);
            }

            // Owned costumes hide all shop parts and show the in-use badge only for the one the
            // actor wears.
            if (m_recvInfo != null)
            {
                m_btnBuy.gameObject.SetActive(false);
                m_lblEvent.gameObject.SetActive(false);
                m_lblEventDur.gameObject.SetActive(false);

                if (m_recvInfo.costume_id == actor.Feature.CostumeUID)
                {
                    m_sprUsing.gameObject.SetActive(true);
                }
                else
                {
                    m_sprUsing.gameObject.SetActive(false);
                }
            }
            else
            {
                m_lblPrice.text = m_info.Price.ToString();
                m_btnBuy.gameObject.SetActive(true);
                m_sprUsing.gameObject.SetActive(false);

                m_lblEvent.gameObject.SetActive(false);

                if (m_info.SaleType == "Limited")
                {
                    m_sprTimeLimit.gameObject.SetActive(true);
                }
                else
                {
                    m_sprTimeLimit.gameObject.SetActive(false);
                }

                // A sale period needs both dates: SaleStart is parsed whenever SaleEnd is set, and
                // a failure to parse either one throws.
                if (string.IsNullOrEmpty(m_info.SaleEnd) )
                {
                    m_lblEventDur.gameObject.SetActive(false);
                }
                else
                {
                    DateTime startTime = DateTime.Parse(info.SaleStart);
                    DateTime endTime = DateTime.Parse(info.SaleEnd);

                    m_lblEventDur.gameObject.SetActive(true);
                    m_lblEventDur.text = string.Format(LM.Tr("KEY_MonthDayDate", startTime.Month, startTime.Day) );
                    m_lblEventDur.text += "\n ~" + string.Format(LM.Tr("KEY_MonthDayDate", endTime.Month, endTime.Day));
                    // Inside the period the buy button stays; before the start or after the end,
                    // the can't-sell badge replaces it.
                    if (startTime < DateTime.Now && DateTime.Now < endTime)
                    {
                    }
                    else
                    {
                        m_sprCantSell.gameObject.SetActive(true);
                        m_btnBuy.gameObject.SetActive(false);
                    }
                }
            }
        }
    }
}
