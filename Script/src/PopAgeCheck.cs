/*
 * Gates a purchase of `cache` behind a saved age type. When option.payment is empty, a popup asks
 * the player to choose one. Otherwise the saved type picks a limit, and onConfirm runs only if
 * accrue_cash plus cache stays within that limit. Pop stores the callback and amount on the popup.
 * Each age button checks the same limit, saves the type through SaveAgeType, closes the popup and
 * calls m_onConfirm; for the two lower brackets this happens only after the player accepts a
 * notice box.
 */
using UnityEngine;
using System;
using fastJSON;

public class PopAgeCheck : A2X_PopupBase
{
    [HideInInspector]
    public System.Action m_onConfirm;
    [HideInInspector]
    public int cache;

    public static void Pop(MonoBehaviour under, int cache, System.Action onConfirm)
    {
        if (PlayerHeros.Account.option.payment.IsNullOrEmpty())
        {
            var instance = A2X_UI_Base.AddUI<PopAgeCheck>("Prefabs/In_Asset/NGUI/Lobby/PopAgeCheck");
            instance.m_onConfirm = onConfirm;
            instance.cache = cache;

            if (under != null)
                UI_Utill.SetPanelDepthUp(under.gameObject, instance.gameObject);
        }
        else
        {
            // Type "1" allows a sum up to 5000 and type "2" up to 20000, while any other saved
            // value skips the check. For example, accrue_cash 4800 plus cache 300 gives 5100,
            // which is over 5000, so only the message shows and onConfirm is not called.
            if (PlayerHeros.Account.option.payment == "1")
            {
                if (PlayerHeros.Account.monthly_reset.accrue_cash + cache > 5000)
                {
                    PopTitleMsgBox.Pop(string.Empty, LM.Tr("KEY_MinorAgeCacheOver"), "MT_OK");
                    return;
                }
            }
            else if (PlayerHeros.Account.option.payment == "2")
            {
                if (PlayerHeros.Account.monthly_reset.accrue_cash + cache > 20000)
                {
                    PopTitleMsgBox.Pop(string.Empty, LM.Tr("KEY_MinorAgeCacheOver"), "MT_OK");
                    return;
                }
            }
            onConfirm();
        }
    }

    void Awake()
    {
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }

    public void OnClickUnderAge16()
    {
        // When over the limit, the method returns before the Destroy below, so the popup stays
        // open and another button can still be pressed.
        if (PlayerHeros.Account.monthly_reset.accrue_cash + cache > 5000)
        {
            PopTitleMsgBox.Pop(string.Empty, LM.Tr("KEY_MinorAgeCacheOver"), "MT_OK");
            return;
        }
        PopTitleMsgBox.Pop(string.Empty, LM.Tr("KEY_MinorAgeDesc"), PopTitleMsgBox.MT_OK_CANCEL, (o) =>
        {
            SaveAgeType(1);
            m_onConfirm();
        });
        GameObject.Destroy(this.gameObject);
    }
    public void OnClickMidAge16_19()
    {
        if (PlayerHeros.Account.monthly_reset.accrue_cash + cache > 20000)
        {
            PopTitleMsgBox.Pop(string.Empty, LM.Tr("KEY_MinorAgeCacheOver"), "MT_OK");
            return;
        }
        PopTitleMsgBox.Pop(string.Empty, LM.Tr("KEY_MinorAgeDesc"), PopTitleMsgBox.MT_OK_CANCEL, (o) =>
        {
            SaveAgeType(2);
            m_onConfirm();
        });
        GameObject.Destroy(this.gameObject);
    }
    /// <summary>
    /// The top bracket has no limit check and no notice box, so it saves and confirms at once.
    /// </summary>
    public void OnClickOverAge20()
    {
        SaveAgeType(3);
        GameObject.Destroy(this.gameObject);
        m_onConfirm();
    }

    public void OnClickTip()
    {
        PopTitleMsgBox.PopScroll(this, string.Empty, LM.Tr("KEY_AgeCheckDesc"), "MT_OK", null, null, null);
    }

    public void SaveAgeType(int ageType)
    {
        // Stores the same string form that Pop compares against "1" and "2". The update request is
        // sent with no callback.
        PlayerHeros.Account.option.payment = ageType.ToString();
        ClientNet.webServer.REQ_OptionUpdate(null);
    }
}
