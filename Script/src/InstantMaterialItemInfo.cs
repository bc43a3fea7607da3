/*
 * Tooltip popup for material items. Pop returns null for a null item; otherwise it creates or
 * reuses the shared instance, fills it, raises its depth over under with an offset of 100 and
 * places it beside the cursor, clamped vertically to ±360. SetData picks one of two icon widgets
 * by subtype and hides the other. It reads the player's inventory to show the owned count against
 * the stack limit. The exp, price and count labels are null-checked, so a prefab may leave them
 * unassigned.
 */
using UnityEngine;

public class InstantMaterialItemInfo : A2X_PopupBase
{
    //팝업의 영역을 구하기 위한 스프라이트
    public UISprite _sprBg;

    public MaterialIcon m_icon;
    public MaterialIconPiece m_iconPiece;
    public UILabel m_lblTitle;
    public UILabel m_lblExp;
    public UILabel m_lblQuality;
    public UILabel m_lblGetDesc;
    public UILabel m_lblDesc;
    public UILabel m_lblPrice;
    public UILabel m_lblCount;

    [HideInInspector]
    public MaterialInfo m_itemInfo;

    public static InstantMaterialItemInfo _inst;
    public static InstantMaterialItemInfo Pop(MaterialInfo itm, MonoBehaviour clickedUi, MonoBehaviour under)
    {
        // Checked before the instance is created, so a null item neither builds nor shows the
        // popup.
        if (itm == null) return null;
        if(_inst == null)
        {
            _inst = AddUI<InstantMaterialItemInfo>("Prefabs/In_Asset/NGUI/PartyManager/InstantMaterialItemInfo", true);
        }
        _inst.gameObject.SetActive(true);

        _inst.SetData(itm);

        if (under != null)
        {
            // Passes 100 as the depth offset, where the other popups pass 1.
            UI_Utill.SetPanelDepthUp(under.gameObject, _inst.gameObject, 100);
        }


        //좌표 조정
        if (clickedUi != null)
        {
            Vector3 screenPos = Vector3.zero;
            screenPos = UI_Utill.GetMouseScreenPos();

            Vector3 t = _inst.transform.localPosition;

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

    public void SetData(MaterialInfo itmInfo)
    {
        m_itemInfo = itmInfo;

        // Soulstone subtypes use the piece icon. Both objects are toggled on every call so a
        // reused instance doesn't keep the icon from the previous item.
        if( itmInfo.SubType == "LeaderSoulstone" || itmInfo.SubType == "AllySoulstone")
        {
            m_icon.gameObject.SetActive(false);
            m_iconPiece.gameObject.SetActive(true);
            m_iconPiece.SetData(itmInfo, 0);
            A2X.LogError("!!!!!!!!!!!!!!");
        }
        else
        {
            m_iconPiece.gameObject.SetActive(false);
            m_icon.gameObject.SetActive(true);
            m_icon.SetData(itmInfo, 0);
        }
        
        m_lblTitle.text = itmInfo.Name;
        if(m_lblExp != null)
        {
            // Example: GrowExp 50 shows "Exp +50"; zero or a negative value leaves the line blank.
            if(itmInfo.GrowExp > 0)
            {
                m_lblExp.text = "Exp +" + itmInfo.GrowExp; 
            }
            else
            {
                m_lblExp.text = string.Empty;
            }
        }

        m_lblGetDesc.text = itmInfo.GetDesc;
        m_lblDesc.text = itmInfo.Desc;

        if(m_lblPrice != null)
        {
            m_lblPrice.text = itmInfo.SalePrice.ToString();
        }

        if(m_lblCount != null)
        {
            var count = 0;
            var stackCount = itmInfo.StackCount();

            // The owned count is read once per SetData call from PlayerInventory by item id.
            InvenItem invenItem = PlayerInventory.GetItemByID( itmInfo.Id);
            if(invenItem != null)
            {
                count = invenItem.Count;

                // Example: 5 owned with a stack limit of 5 shows "5/5" in red; 3 owned shows "3/5"
                // in white.
                if (invenItem.Count >= stackCount)
                {
                    m_lblCount.color = Color.red;
                }
                else
                {
                    m_lblCount.color = Color.white;
                }
                m_lblCount.text = count.ToString() + "/" + stackCount;
            }
            else
            {
                m_lblCount.text = string.Empty;
            }
        }
    }
}
