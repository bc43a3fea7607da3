/*
 * Hour-range popup: Pop instantiates the prefab and presets both pickers, and OnClosePopup passes
 * the pickers' current start and end values to On_Close before destroying the popup.
 */
using UnityEngine;
using System;

public class PopTimeSetting : MonoBehaviour 
{
    public IPNumberPicker m_StartTime;
    public IPNumberPicker m_EndTime;
    /// <summary>
    /// Assign this after Pop returns; it is read only when OnClosePopup runs.
    /// </summary>
    public Action<int, int> On_Close;

    public static PopTimeSetting Pop(int startHour, int endHour)
    {
        GameObject pop = NGUIScene.AddChild("Prefabs/In_Asset/UI/etc/PopTimeSetting", true);
        PopTimeSetting tSetting = pop.GetComponent<PopTimeSetting>();

        tSetting.SetData(startHour, endHour);

        return tSetting;
    }

    public void SetData(int startHour, int endHour)
    {
        m_StartTime.ResetPickerAtValue(startHour);
        m_EndTime.ResetPickerAtValue(endHour);
    }

    public void OnClosePopup()
    {
        if (On_Close != null)
            On_Close(m_StartTime.CurrentValue, m_EndTime.CurrentValue);

        Destroy(this.gameObject);
    }
}
