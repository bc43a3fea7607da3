/*
 * Shows a hero soulstone piece. On top of the base material display it sets a portrait texture, a
 * background colored by element and a grade star. SetData runs the base version first. For leader
 * soulstones it then uses the player's job texture and hides the star; for ally soulstones it
 * looks up the ally by SubTypeTwo to get the icon, element and grade. SetActor fills the icon from
 * a live actor and uses the owned soulstone count when one exists.
 */
using UnityEngine;
using Dalsanex.Net.Constants;
using System.Collections.Generic;

// 조각 영웅 아이콘
public class MaterialIconPiece : MaterialIcon
{
    public UITexture    m_txtrIcon;
    public UISprite     m_GradeStar;

    static Dictionary<string, int> byr;

    [ContextMenu("Test")]
    public virtual void Test()
    {
    }

    protected override void Awake()
    {
        base.Awake();
    }

    public override void onClick()
    {
        A2X.Log("MaterialIconPiece OnClick");
        if (m_useDefaultClickHandler)
        {
            DefaultClickHandler();
        }
    }
    
    public override void onLongClick()
    {
        A2X.Log("MaterialIconPiece OnLongClick");
    }

    public override void onUnClick()
    {
        A2X.Log("MaterialIconPiece OnUnClick");
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }

    public override void DefaultClickHandler()
    {
        if (m_info != null)
        {
            // Opens the soulstone info popup instead of the material popup, given a non-null
            // m_info.
            InstantSoulStoneItemInfo.Pop(m_info, this, UI_Utill.GetComponentToParent<A2X_UI_Base>(gameObject));
        }
    }


    // Use this for initialization
    void Start ()
    {
	    
	}

	// 별이미지를 등급에 따라 보여준다.
	public virtual void SetGradeStar(int grade)
	{
        if (m_GradeStar != null)
        {
            m_GradeStar.gameObject.SetActive(true);
            // The sprite name is "star_s0" followed by the grade, so grade 3 gives "star_s03" and
            // grade 5 gives "star_s05".
            m_GradeStar.spriteName = string.Format("star_s0{0}", grade);
        }
	}

	//액터로 정보 세팅 - 습득이벤트 또는 리스트 초기화등
	public void SetActor(CAlly actor)
	{
        MaterialInfo info = SoulStoneData.GetMaterialInfo(actor);
        MaterialItem material = SoulStoneData.GetMaterial(actor);
        // With no owned soulstone item the count is 0, which leaves the count label blank.
        if (material == null)
        {
            SetData(info, 0);
        }
        else
        {
            SetData(info, material.Count);
        }

		// The player character gets no star; allies take their grade from ally data, and unknown
		// IDs hide the star.
		if (actor is CPlayer)
		{
            if (m_GradeStar != null)
            {
                m_GradeStar.gameObject.SetActive(false);
            }
		}
		else
		{
			AllyCharacterInfo  data = AllyCharacterData.GetData(actor.Status.ID);
			if (data != null)
			{
				SetGradeStar(data.Grade);
			}
			else
			{
                if (m_GradeStar != null)
                {
                    m_GradeStar.gameObject.SetActive(false);
                }
			}
		}
	}

    /// <summary>
    /// Loads "icon_" plus the job base name or the ally icon from the textures group; other
    /// subtypes and unknown allies return null, which clears m_txtrIcon in SetData.
    /// </summary>
    public static Texture GetPieceTexture(MaterialInfo info)
    {
        if (info.SubType == MaterialSubTypes.LeaderSoulstone.ToString())
        {
            string nameSuffix = UI_Utill.GetJobBaseTxtrName(PlayerHeros.Player, string.Empty);
            return ResourceDB.GetResource<Texture>("icon_" + nameSuffix, "textures");
        }
        else if (info.SubType == MaterialSubTypes.AllySoulstone.ToString())
        {
            AllyCharacterInfo ally = AllyCharacterData.GetData(info.SubTypeTwo);
            if (ally != null)
            {
                return ResourceDB.GetResource<Texture>("icon_" + ally.Icon, "textures");
            }
        }
        return null;
    }

    public override void SetData(MaterialInfo info, int nCount)
    {
        // The base call stores the info first; a null info returns right after it. m_txtrIcon must
        // be assigned for the next line.
        base.SetData(info, nCount);
        if (info == null)
        {
            return;
        }

        m_txtrIcon.mainTexture = GetPieceTexture(info);

        // 조각 영웅 아이콘          
        if (m_sprBg != null)
        {
            m_sprBg.gameObject.SetActive(true);
            // The element background replaces the quality-based background.
            m_sprBg.spriteName = GetPieceBGSprite(info);
        }

        if (info.SubType == MaterialSubTypes.LeaderSoulstone.ToString())
        {
			if (m_GradeStar != null)
			{
				m_GradeStar.gameObject.SetActive(false);
			}            
        }
        else
        {
            // For non-leader subtypes, if no ally matches, the star keeps its previous state.
            AllyCharacterInfo ally = AllyCharacterData.GetData(info.SubTypeTwo);
            if (ally != null)
            {
                if (ally != null)
                {
                    SetGradeStar(ally.Grade);
                }
                else
                {
                    if (m_GradeStar != null)
                    {
                        m_GradeStar.gameObject.SetActive(false);
                    }
                }
            }
        }
    }

    public static string GetPieceBGSprite(MaterialInfo info)
    {
        string element = string.Empty;
        if (info.SubType == MaterialSubTypes.LeaderSoulstone.ToString())
        {
            element = PlayerHeros.Player.Status.ATTR;
        }
        else if(info.SubType == MaterialSubTypes.AllySoulstone.ToString())
        {
            AllyCharacterInfo ally = AllyCharacterData.GetData(info.SubTypeTwo);
            if (ally != null)
            {
                element = ally.ElementId;
            }
        }

        // The element is compared in lower case: "Fire" gives "frame_piece_red02", "water" the
        // blue frame and "tree" the green one. An empty or unknown element gives an empty sprite
        // name.
        switch (element.ToLower())
        {
            case "fire":
                return "frame_piece_red02";
            case "water":
                return "frame_piece_blue02";
            case "tree":
                return "frame_piece_green02";
            default:
                return string.Empty;
        }
    }

	public override void SetEmpty()
	{
		base.SetEmpty();
	}
}
