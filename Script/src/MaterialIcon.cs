/*
 * Displays a material as an NGUI icon with its name, count, frame, background, sell mark and lock
 * mark. The static factories pick the prefab from the material's subtype: the piece prefab for
 * leader or ally soulstones, the regular one otherwise. SetData has three entry points. A
 * MaterialItem adds its lock state, a MaterialInfo drives the sprites and the count label, and a
 * string ID first matches a fixed set of currency and reward IDs shown with common-atlas textures
 * before falling back to a material lookup. Selected and checked states exist only as the active
 * flags of their sprites.
 */
using UnityEngine;
using Dalsanex.Net.Constants;
using System;

public class MaterialIcon : BaseIcon
{
    public UILabel		                m_lblCount;         // 아이콘 수량
    public UISprite                     m_sprSelected;      // 선택되어진 상태
    public UISprite                     m_sprCheck;         // 체크되어진 상태
    public UISprite                     m_sprPiece;         // 조각 프레임 이미지
    public UISprite                     m_sprBg;            // 배경 이미지
	public UISprite                     m_sprFrame;         // 테두리 이미지
    public GameObject                   m_goCantSell;       // 판매불가 마크
    public UILabel                      m_lblName;          // 이름

    public UISprite                     m_sprLock;
    public bool                         m_useDefaultClickHandler = false;
    [HideInInspector]
    public MaterialItem                 m_item;             //material
    [HideInInspector]
    public MaterialInfo                 m_info;
    [HideInInspector]
    public string                       m_infoID;

	// 일반 재료 , 조각 재료로 나뉜다.
	const string PATH        = "Prefabs/In_Asset/NGUI/_BaseObj/MaterialIcon";
	const string PATH_PIECE  = "Prefabs/In_Asset/NGUI/_BaseObj/MaterialIconPiece";

   /// <summary>
   /// Subtypes are compared against the enum names as strings; a null info or any other subtype
   /// gives the regular prefab path.
   /// </summary>
   static string GetPath(MaterialInfo mat) {
      if (mat != null) {
         if (mat.SubType == MaterialSubTypes.LeaderSoulstone.ToString() ||
             mat.SubType == MaterialSubTypes.AllySoulstone.ToString()) 
         {
            return PATH_PIECE;
         } 
      }
      return PATH;
   }

   /// <summary>
   /// The ID is first resolved to a MaterialInfo; an info that comes back null selects the regular
   /// prefab.
   /// </summary>
   public static GameObject CreatePrefab(string itemID) {
      var mat = MaterialData.GetData(itemID);
      return CreatePrefab(mat);
   }
	
	/// <summary>
	/// Returns what ResourceDB gives for the chosen path, while Create adds the prefab as a child
	/// through NGUIScene and returns its MaterialIcon component.
	/// </summary>
	public static GameObject CreatePrefab(MaterialInfo mat = null) {
		return ResourceDB.GetResource(GetPath(mat));
	}
   
   public static MaterialIcon CreateById(string itemID, Transform parent = null) {
      var mat = MaterialData.GetData(itemID);
      return Create(mat, parent);
   }

   public static MaterialIcon Create(MaterialInfo mat    = null, 
                                     Transform    parent = null) 
   {
		GameObject go = NGUIScene.AddChild(GetPath(mat), parent);
		MaterialIcon ret = go.GetComponent<MaterialIcon>();
		return ret;
	}
	
	protected override void Awake()
	{		
		base.Awake();

		// 쇠사슬 비활성화
        if (m_sprLock != null)
        {
            // The lock chain starts hidden; SetLock shows it for locked items.
            m_sprLock.gameObject.SetActive(false);
        }
	}

    public override void onClick()
    {
        A2X.Log("MaterialIcon OnClick");
        // A click opens the info popup only when m_useDefaultClickHandler is set; long-click and
        // release only log.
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
    }

    public virtual void DefaultClickHandler()
    {
        if (m_info != null)
        {
            // The popup gets the info, this icon and the nearest A2X_UI_Base up the hierarchy;
            // with no info nothing opens.
            InstantMaterialItemInfo.Pop(m_info, this, UI_Utill.GetComponentToParent<A2X_UI_Base>(gameObject));
        }
    }

    public void SetData(MaterialItem item)
    {
		m_item = item;
        // The static info is cast to MaterialInfo, so a non-material info becomes null and ends in
        // the logged null path of the other overload.
        SetData(m_item.GetStaticInfo() as MaterialInfo, m_item.Count);
        SetLock(m_item.is_lock);
	}

	public virtual void SetData(MaterialInfo info, int nCount = 0)
	{
		m_info = info;
        // Info is stored before this check, so a null argument clears m_info; the method then logs
        // and leaves every widget as it was.
        if (m_info == null)
        {
            A2X.LogError("m_info == null");
            return;
        }
        if (m_lblName != null)
        {
            m_lblName.text = info.Name;
        }

        // The can't-sell mark is the inverse of IsSaleable.
        SetCantSell(!info.IsSaleable);

        // Leader soulstones show the player's job icon from the job atlas, ally soulstones show
        // "icon_" plus the ally's Icon, and all other materials show their own icon from the
        // material atlas. The piece overlay is switched on in the soulstone branches when the
        // sprite is set, and off in the last branch.
        if (info.SubType == MaterialSubTypes.LeaderSoulstone.ToString())
        {
            if (m_BaseSprite != null)
            {
                m_BaseSprite.atlas = NGUIScene.GetAtlas("iconJob");
                string nameSuffix = UI_Utill.GetJobIcon(PlayerHeros.Player);
                SetBaseSprite(nameSuffix);
                if (m_sprPiece != null)
                {
                    m_sprPiece.gameObject.SetActive(true);
                }
            }
        }

        else if (m_info.SubType == MaterialSubTypes.AllySoulstone.ToString())
        {
            if (m_BaseSprite != null)
            {
                m_BaseSprite.atlas = NGUIScene.GetAtlas("iconJob");
                // SubTypeTwo is used as the ally ID; if no ally matches, the base sprite and piece
                // overlay keep their previous state.
                AllyCharacterInfo ally = AllyCharacterData.GetData(m_info.SubTypeTwo);
                if (ally != null)
                {
                    string nameSuffix = "icon_" + ally.Icon;
                    SetBaseSprite(nameSuffix);
                    if (m_sprPiece != null)
                    {
                        m_sprPiece.gameObject.SetActive(true);
                    }
                }

            }
        }

        else
        {		
            if (m_BaseSprite != null)
            {
                m_BaseSprite.atlas = NGUIScene.GetAtlas("iconMaterial");
                if (m_info != null)
                {
                    SetBaseSprite(info.Icon);
                }
                else
                {
                    SetBaseSprite(string.Empty);
                }
            }

            if (m_sprPiece != null)
            {
                m_sprPiece.gameObject.SetActive(false);
            }
        }

		if (m_lblCount != null)
		{
			// Counts below 1 blank the label. Otherwise the count turns red once it reaches
			// MaxStackCount: with a maximum of 99, a count of 99 is red and 98 is white.
			if (nCount < 1)
			{
                m_lblCount.text = string.Empty;
			}
			else
			{
                m_lblCount.text = nCount.ToString();

                if (nCount >= info.MaxStackCount)
                {
                    m_lblCount.color = Color.red;
                }
                else
                {
                    m_lblCount.color = Color.white;
                }
			}
		}
	}

	// 초기화상태
	public override void SetEmpty()
	{
		// Returns the icon to a blank state: count label, frame and background visible with an
		// empty count, and selected, check, piece and name hidden. SetData only sets the name text
		// and does not reactivate the name label.
		base.SetEmpty();

		if (m_lblCount != null)
		{
            m_lblCount.gameObject.SetActive(true);
            m_lblCount.text = string.Empty;
		}
		if (m_sprFrame != null)
		{
			m_sprFrame.gameObject.SetActive(true);
		}
        if (m_sprBg != null)
        {
            m_sprBg.gameObject.SetActive(true);
        }
		if (m_sprSelected != null)
		{
			m_sprSelected.gameObject.SetActive(false);
		}
		if (m_sprCheck != null)
		{
			m_sprCheck.gameObject.SetActive(false);
		}
		if (m_sprPiece != null)
		{
			m_sprPiece.gameObject.SetActive(false);
		}
		if (m_lblName != null)
		{
			m_lblName.gameObject.SetActive(false);
		}
	}

	public void SetFrameSprite(ItemQualitys qlt)
	{
		if (m_sprFrame == null)
		{
			return;
		}
		// The enum overload passes the quality's name; both overloads return early without a frame
		// sprite, and then the background is not updated either.
		SetFrameSprite(qlt.ToString());
	}
	public void SetFrameSprite(string qlt)
	{
        if (m_sprFrame == null)
        {
            return;
        }

        m_sprFrame.spriteName = GetFrameSpriteNameByQuality(qlt);

       // The background follows the frame quality; SetBgSprite can also be called on its own.
       SetBgSprite(qlt);
	}

    public void SetBgSprite(string qlt)
    {
        if (m_sprBg == null)
        {
            return;
        }
        m_sprBg.spriteName = GetBGSpriteNameByQuality(qlt);
    }

    public void SetData(string Id, int nCount)
    {
        m_infoID = Id;

        // Id must be non-null, since it is lowercased for each comparison; "Gold" and "GOLD" both
        // match here.
        if (Id.ToLower() == "weapon")
        {
            UI_Utill.setTexture(m_BaseSprite, "Common_Atlas", "weapon_rep", true);
            m_lblCount.color = Color.white;
            // Unlike the MaterialInfo path, a count of 1 also blanks the label: 1 shows nothing
            // and 2 shows "2". The color is reset to white in every one of these branches.
            if (nCount <= 1)
            {
                m_lblCount.text = string.Empty;
            }
            else
            {
                m_lblCount.text = nCount.ToString();
            }
        }
        else if (Id.ToLower() == "armor")
        {
            UI_Utill.setTexture(m_BaseSprite, "Common_Atlas", "weapon_rep", true);
            m_lblCount.color = Color.white;
            if (nCount <= 1)
            {
                m_lblCount.text = string.Empty;
            }
            else
            {
                m_lblCount.text = nCount.ToString();
            }
        }
        else if (Id.ToLower() == "gold")
        {
            UI_Utill.setTexture(m_BaseSprite, "Common_Atlas", "icon_gold", true);

            m_lblCount.color = Color.white;

            if(nCount <= 1)
            {
                m_lblCount.text = string.Empty;
            }
            else
            {
                m_lblCount.text = nCount.ToString();
            }

        }
        else if (Id.ToLower() == "crystal" || Id.ToLower() == "cash" || Id.ToLower() == "cashcrystal")
        {

            UI_Utill.setTexture(m_BaseSprite, "Common_Atlas", "icon_crystal", true);

            m_lblCount.color = Color.white;
            if (nCount <= 1)
            {
                m_lblCount.text = string.Empty;
            }
            else
            {
                m_lblCount.text = nCount.ToString();
            }

        }
        else if (Id.ToLower() == "friendpoint" || Id.ToLower() == "friend_point")
        {
            UI_Utill.setTexture(m_BaseSprite, "Common_Atlas", "icon_friendcoin", true);

            m_lblCount.color = Color.white;

            if (nCount <= 1)
            {
                m_lblCount.text = string.Empty;
            }
            else
            {
                m_lblCount.text = nCount.ToString();
            }

        }
        else if (Id.ToLower() == "elite_point" || Id.ToLower() == "elitepoint")
        {
            UI_Utill.setTexture(m_BaseSprite, "Common_Atlas", "icon_elite", true);

            m_lblCount.color = Color.white;

            if (nCount <= 1)
            {
                m_lblCount.text = string.Empty;
            }
            else
            {
                m_lblCount.text = nCount.ToString();
            }

        }
        else if (Id.ToLower() == "accountexp" || Id.ToLower() == "exp")
        {
            UI_Utill.setTexture(m_BaseSprite, "Common_Atlas", "icon_exp", true);

            m_lblCount.color = Color.white;

            if (nCount <= 1)
            {
                m_lblCount.text = string.Empty;
            }
            else
            {
                m_lblCount.text = nCount.ToString();
            }

        }
        else
        {
            // Any other ID is treated as a material key. A null lookup result is stored and then
            // handled by the logged early return of the MaterialInfo overload.
            m_info = MaterialData.GetData(Id);
            SetData(m_info, nCount);
        }
    }

	/// <summary>
	/// State is read from the sprite's activeSelf, so an icon without that sprite reports false.
	/// </summary>
	public bool isSelected()
	{
        if (m_sprSelected != null)
        {
            return m_sprSelected.gameObject.activeSelf;
        }

		return false;
	}

	public void SetSelected(bool selected)
	{
		if (m_sprSelected != null)
		{
			m_sprSelected.gameObject.SetActive(selected);
		}
	}

	public bool isChecked()
	{
        if (m_sprCheck != null)
        {
            return m_sprCheck.gameObject.activeSelf;
        }

		return false;
	}

	public void SetChecked(bool selected)
	{
		if (m_sprCheck != null)
		{
			m_sprCheck.gameObject.SetActive(selected);
		}
	}

	public void SetCantSell(bool cantSell)
	{
        if (m_goCantSell != null)
        {
            m_goCantSell.SetActive(cantSell);
        }
	}

	public void SetLock(bool isValue)
	{
        if (m_sprLock == null)
        {
            return;
        }
        // The lock chain's visibility mirrors the flag directly; SetData(MaterialItem) drives it
        // from the item's is_lock.
        m_sprLock.gameObject.SetActive(isValue);
	}
}
