/*
 * Shows one shared tooltip popup for equipment, reused across calls. Pop creates the instance on
 * first use, activates it, fills the labels through SetData, optionally lifts it above another UI
 * and then places it beside the mouse. The EquipInvenItem overload turns the inventory item into
 * its static info and quality string before calling the main Pop. The popup goes left of the
 * cursor on the right half of the screen and right of it otherwise, then is clamped vertically to
 * ±360 local units. hide only deactivates the instance, so the next Pop reuses it.
 */
using UnityEngine;
using Dalsanex.Net.Constants;

public class InstantEquipItemInfoNoStat : A2X_PopupBase
{
    //팝업의 영역을 구하기 위한 스프라이트
    public UISprite _sprBg;

    public EquipIcon m_icon;

    public UILabel m_lblTitle;
    public UILabel m_lblJob;
    public UILabel m_lblDesc;
    public UILabel m_lblPrice;

    [HideInInspector]
    public EquipItemBase m_itemInfo;

    /// <summary>
    /// Shared by every caller; Pop creates it lazily, and nothing here sets it back to null.
    /// </summary>
    public static InstantEquipItemInfoNoStat _inst;
    public static InstantEquipItemInfoNoStat Pop(EquipInvenItem itm, MonoBehaviour clickedUi, MonoBehaviour under)
    {
        // Quality is passed as the enum member's name, which SetData parses back into
        // ItemQualitys.
        return Pop(itm.GetStaticInfo<EquipItemBase>(), itm.Quality.ToString(), clickedUi, under);
    }
    public static InstantEquipItemInfoNoStat Pop(EquipItemBase itm, string Quality, MonoBehaviour clickedUi, MonoBehaviour under)
    {
        if(_inst == null)
        {
            _inst = AddUI<InstantEquipItemInfoNoStat>("Prefabs/In_Asset/NGUI/PartyManager/InstantEquipItemInfoNoStat", true);
        }
        _inst.gameObject.SetActive(true);

        _inst.SetData(itm, Quality);

        if (under != null)
        {
            UI_Utill.SetPanelDepthUp(under.gameObject, _inst.gameObject, 1);
        }

        //좌표 조정
        if(clickedUi != null)
        {
            Vector3 screenPos = Vector3.zero;
            screenPos = UI_Utill.GetMouseScreenPos();

            Vector3 t = _inst.transform.localPosition;

            // Example: a width of 400, scale 1 and cursor x 100 give 100 - 200 - 65 = -165, so the
            // popup sits left of the cursor with its right edge 65 units away.
            if (screenPos.x > 0)
            {
                t.x = screenPos.x - (_inst._sprBg.width / 2) - 65 * clickedUi.transform.localScale.x;
            }
            else
            {
                t.x = screenPos.x + (_inst._sprBg.width / 2) + 65 * clickedUi.transform.localScale.x;
            }


            var backWidthCenter = 360;
            var backHeightCenter = _inst._sprBg.height / 2;

            var upDiff = screenPos.y + backHeightCenter;
            var downDiff = screenPos.y - backHeightCenter;

            t.y = screenPos.y;

            // Example: a height of 200 gives backHeightCenter 100; cursor y 300 makes upDiff 400 >
            // 360, so t.y becomes 260 and the top edge rests at 360. The lower check mirrors this
            // at -360.
            if (upDiff > backWidthCenter)
            {
                t.y = backWidthCenter - backHeightCenter;
            }
            if (downDiff < -backWidthCenter)
            {
                t.y = -backWidthCenter + backHeightCenter;
            }

            _inst.transform.localPosition = t;
        }
        return _inst;
    }
    public static void hide()
    {
        if(_inst != null)
        {
            _inst.gameObject.SetActive(false);
        }
    }

    // Use this for initialization
    void Start () {
		
	}

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }

    public void SetData(EquipItemBase itmInfo, string Quality)
    {
        m_itemInfo = itmInfo;

        m_icon.SetData(itmInfo, Quality);

        m_lblTitle.text = itmInfo.Name;
        // The job label stays empty when no job is set or when its translation is empty; otherwise
        // it shows the translated name followed by the localized suffix.
        if(string.IsNullOrEmpty(itmInfo.JobId))
        {
            m_lblJob.text = string.Empty;
        }
        else
        {
            string job = UI_Utill.translateJob(itmInfo.JobId);
            if(string.IsNullOrEmpty(job))
            {
                m_lblJob.text = string.Empty;
            }
            else
            {
                m_lblJob.text = UI_Utill.translateJob(itmInfo.JobId) + LM.Tr("KEY_OnlyForOne");
            }
        }
        m_lblDesc.text = itmInfo.Desc;

        // Enum.Parse throws ArgumentException when Quality is not a member name, so callers of the
        // string overload must pass one, such as the ToString of an ItemQualitys value.
        Dalsanex.Net.Constants.ItemQualitys qul = (Dalsanex.Net.Constants.ItemQualitys)System.Enum.Parse(typeof(Dalsanex.Net.Constants.ItemQualitys), Quality);
        m_lblPrice.text = ItemBase.GetPrice(qul, itmInfo.SalePrice).ToString();
    }
}
