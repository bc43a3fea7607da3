using UnityEngine;
using Dalsanex.Net.Constants;

/// <summary>
/// Base of the item, character and skill icons: the base sprite, the post mark, the quality
/// frame names, and click, long press and release from a UIButtonLongClick on the icon.
/// </summary>
public class BaseIcon : MonoBehaviour
{
	private const string IconEffectPath = "Prefabs/In_Asset/Effect/Ef_Icon_01";

	/// <summary>
	/// Background sprites of the elements.
	/// </summary>
	public enum eCharSpriteNames
	{
		icon_bg_normal,
		icon_bg_fire,
		icon_bg_water,
		icon_bg_tree,
	}

	public UISprite m_BaseSprite;
	public GameObject m_PostMark;
	public UISprite m_NewSprite;

	protected virtual void Awake()
	{
		UIButtonLongClick btn = GetComponent<UIButtonLongClick>();
		if (btn != null)
		{
			btn.onClick.Add(new EventDelegate(onClick));
			btn.onLongClick.Add(new EventDelegate(onLongClick));
			btn.onUnClick.Add(new EventDelegate(onUnClick));
		}
		else
		{
			UIButton button = GetComponent<UIButton>();
			if (button != null)
				button.onClick.Add(new EventDelegate(onClick));
		}
	}

	protected virtual void OnDestroy()
	{
	}

	public virtual void onClick()
	{
	}

	public virtual void onLongClick()
	{
	}

	public virtual void onUnClick()
	{
	}

	/// <summary>
	/// Shows the base sprite, taken from atlasName when given.
	/// </summary>
	public virtual void SetBaseSprite(string spriteName, string atlasName = null)
	{
		if (m_BaseSprite == null)
			return;
		if (!string.IsNullOrEmpty(atlasName))
			m_BaseSprite.atlas = NGUIScene.GetAtlas(atlasName);
		m_BaseSprite.spriteName = spriteName;
		m_BaseSprite.gameObject.SetActive(!string.IsNullOrEmpty(spriteName));
	}

	public virtual void SetEmpty()
	{
		if (m_BaseSprite != null)
		{
			m_BaseSprite.spriteName = string.Empty;
			m_BaseSprite.gameObject.SetActive(false);
		}
		SetPostMark(false);
	}

	/// <summary>
	/// Marks an item that went to the mailbox.
	/// </summary>
	public void SetPostMark(bool isShow)
	{
		if (m_PostMark != null)
			m_PostMark.SetActive(isShow);
	}

	/// <summary>
	/// Shows or hides the "new" mark.
	/// </summary>
	public void NewItem(bool isNew)
	{
		if (m_NewSprite != null)
			m_NewSprite.gameObject.SetActive(isNew);
	}

	public static string GetFrameSpriteNameByGrade(int grade)
	{
		return "icon_frame_grade" + grade;
	}

	public static string GetBGSpriteNameByQuality(string quality)
	{
		return GetBGSpriteNameByQuality(quality.ParseEnum<ItemQualitys>(true));
	}

	public static string GetFrameSpriteNameByQuality(string quality)
	{
		return GetFrameSpriteNameByQuality(quality.ParseEnum<ItemQualitys>(true));
	}

	public static string GetBGSpriteNameByQuality(ItemQualitys quality)
	{
		return "icon_bg_" + quality.ToString().ToLower();
	}

	public static string GetFrameSpriteNameByQuality(ItemQualitys quality)
	{
		return "icon_frame_" + quality.ToString().ToLower();
	}

	/// <summary>
	/// Adds the glow effect over the icon; with depthPanel its render queue goes over that panel.
	/// </summary>
	public static GameObject AddIconEffect(GameObject icon, UIPanel depthPanel = null)
	{
		if (icon == null)
			return null;
		GameObject prefab = ResourceDB.GetResource(IconEffectPath);
		if (prefab == null)
			return null;
		GameObject effect = NGUITools.AddChild(icon, prefab);
		if (depthPanel != null)
			UI_Utill.setRenderQ(effect, depthPanel.startingRenderQueue + depthPanel.drawCalls.Count);
		return effect;
	}

	/// <summary>
	/// Puts a ribbon of the type ("event", "bonus", "quest" ...) over the icon.
	/// </summary>
	public static UISprite AddRibbone(GameObject icon, string type)
	{
		if (icon == null)
			return null;
		int depth = 0;
		foreach (UIWidget w in icon.GetComponentsInChildren<UIWidget>(true))
			depth = Mathf.Max(depth, w.depth);
		UISprite ribbon = UI_Utill.AddSprite(icon, "Common_Atlas", "ribbon_" + type);
		ribbon.depth = depth + 1;
		return ribbon;
	}
}
