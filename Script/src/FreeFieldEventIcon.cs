/*
 * Shows an active field event with its icon and remaining time, and opens an info popup on click
 * when m_useDefaultClickHandler is set. SetData stores the received event, picks the sprite and
 * registers the icon in a static list shared by all instances. A single SecTimerUnScaled listener,
 * tagged FreeFieldEventIconTimer, refreshes the time text of every listed icon on each event.
 * OnDestroy removes the icon and drops the listener when the list becomes empty.
 */
using UnityEngine;
using System.Collections.Generic;

public class FreeFieldEventIcon : BaseIcon
{
    public UILabel m_lblRemainTime;
    public bool m_useDefaultClickHandler;

    [HideInInspector]
    public RecvFreeFieldEvent m_recvEventInfo;

    private static List<FreeFieldEventIcon> icon_list = new List<FreeFieldEventIcon>();

    protected override void Awake()
    {
        base.Awake();
    }

    public override void onClick()
    {
        A2X.Log("FreeFieldEventIcon OnClick");
        if (m_useDefaultClickHandler)
        {
            DefaultClickHandler();
        }
    }

    public override void onLongClick()
    {
        A2X.Log("MaterialIcon OnLongClick");
    }

    public override void onUnClick()
    {
        A2X.Log("MaterialIcon OnUnClick");
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        RemoveFreeFieldEventIconTimer(this);
    }

    public virtual void DefaultClickHandler()
    {
        if (m_recvEventInfo != null)
            InstantFreeFieldEventInfo.Pop(m_recvEventInfo, this, UI_Utill.GetComponentToParent<A2X_UI_Base>(this.gameObject));
    }

    void SetDataByID(string eventID)
    {
        // A sprite from the event table wins; the fixed ids are used only when the table has no
        // entry or no icon, and an unknown id leaves the sprite unchanged.
        FieldEventInfo eventInfo = FieldEventData.GetData(eventID);
        if (eventInfo != null && !eventInfo.Icon.IsNullOrEmpty())
        {
            SetBaseSprite(eventInfo.Icon);
        }
        else if (eventID == "BoostExp")
        {
            SetBaseSprite("icon_event_expup");
        }
        else if (eventID == "BoostGold")
        {
            SetBaseSprite("icon_event_goldup");
        }
        else if (eventID == "RunDiscount")
        {
            SetBaseSprite("icon_eye");
        }
        else if (eventID == "EliteMonster")
        {
            SetBaseSprite("icon_event_boss");
        }
        else if (eventID == "Portal")
        {
            SetBaseSprite("icon_event_ins");
        }
    }

    public void SetData(RecvFreeFieldEvent info)
    {
        m_recvEventInfo = info;
        SetDataByID(m_recvEventInfo.type);
        UpdateTime();
        AddFreeFieldEventIconTimer(this);
    }

    public void UpdateTime()
    {
        int remainHour = m_recvEventInfo.sec / 3600;       
        int remainMinute = m_recvEventInfo.sec/60 % 60;       

        // 5400 seconds shows 1 hour; 3540 shows 60 minutes, since 1 is added to the minutes; 30
        // seconds shows 1 minute.
        if (remainHour >= 1)
            m_lblRemainTime.text = LM.Tr("KEY_Hours", remainHour);
        else
            m_lblRemainTime.text = LM.Tr("KEY_Minutes", remainMinute + 1);
    }


    static void AddFreeFieldEventIconTimer(FreeFieldEventIcon icon)
    {
        // Contains keeps an icon from being listed twice when SetData runs again.
        if( !icon_list.Contains(icon) )
        {
            icon_list.Add(icon);
        }

        // The tag check keeps a single listener however many icons register.
        if( !EventManager.isHaveEventListener( "SecTimerUnScaled", "FreeFieldEventIconTimer") )
        {
            EventManager.addEventListener("SecTimerUnScaled", (e) =>
            {
                int sec1970 = (int)e._data;

                for( int i=0; i<icon_list.Count; ++i )
                {
                    icon_list[i].UpdateTime();
                }
            }, "FreeFieldEventIconTimer");
        }
    }

    static void RemoveFreeFieldEventIconTimer(FreeFieldEventIcon icon)
    {
        if( icon_list.Contains(icon) )
        {
            icon_list.Remove(icon);

            if( icon_list.Count == 0 )
            {
                EventManager.removeEventListenerByTag("SecTimerUnScaled", "FreeFieldEventIconTimer");
            }
        }
    }
}
