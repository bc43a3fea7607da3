/*
 * Shows a single reusable skill tooltip above a battle skill icon. ShowPopup reuses the live
 * Instance or creates one under BattlePanel, then fills it from the skill's level effect. It
 * positions the tooltip when an icon is given, then fades and slides it in. HidePopup plays the
 * tweens back and deactivates the object.
 */
using UnityEngine;
using Dalsanex.Net.Constants;

public class SkillToolTip : MonoBehaviour
{

    static public SkillToolTip Instance = null;

    public UILabel m_NameLabel;
    public UILabel m_DescLabel;

    public UISprite m_Scope;
    public UILabel m_ManaLabel;

    public TweenAlpha m_TwAlpha;
    public TweenPosition m_TwPos;

    static public SkillToolTip ShowPopup(BattleSkillIcon ui)
    {
        return ShowPopup(ui.SkillInfo, ui.Level, ui);
    }

    static public SkillToolTip ShowPopup( BaseSkillInfo info, int level, BattleSkillIcon ui = null)
    {
        // A null info returns null without creating or showing anything.
        if (info == null)
            return null;

        SkillToolTip popup = null;
        if (Instance == null)
        {
            popup = Create();
        }
        else
        {
            popup = Instance;
        }

        popup.SetData(info, level);
        if (ui != null)
        {
            popup.SetPosition(ui);
        }
        popup.Show();

        return popup;
    }

    static public void HidePopup( bool isDirect = false )
    {
        if (Instance == null)
            return;

        Instance.Hide(isDirect);
    }

    public static SkillToolTip Create()
    {
        string prefab = "Prefabs/In_Asset/UI/Dungeon/SkillToolTip";
        GameObject go = NGUIScene.AddChild(prefab, BattlePanel.Instance.transform);
        return go.GetComponent<SkillToolTip>();
    }

    void Awake()
    {
        Instance = this;
    }

    void OnDestroy()
    {
        Instance = null;
    }

    public void SetData(CSkill skill)
    {
        SetData(skill.SkillInfo, skill.Level);
    }

    public void SetData( BaseSkillInfo info ,int level )
    {
        SkillLevelEffect levelInfo = info.GetLevelEffect(level);

        m_NameLabel.text = levelInfo.Name;
        m_DescLabel.text = levelInfo.Desc;

        m_Scope.spriteName = ScopePatternData.GetScopeIcon(levelInfo);
        m_Scope.flip = ScopePatternData.GetScopIconFilpState(levelInfo);

        GameObject manaGo = m_ManaLabel.transform.parent.gameObject;
        // Mana cost appears only for SkillInfo; other skill info types hide the mana row.
        if (info is SkillInfo)
        {
            m_ManaLabel.text = (info as SkillInfo).NeedGauge.ToString();
            manaGo.SetActive(true);
        }
        else
        {
            manaGo.SetActive(false);
        }
    }

    public void SetPosition( BattleSkillIcon ui )
    {
        UIWidget uiWidget = ui.GetComponent<UIWidget>();
        Vector3 uiPos = uiWidget.transform.position;

        transform.position = uiPos;

        UIWidget tpWidget = GetComponent<UIWidget>();
        Vector3 pos = transform.localPosition;

        Camera cam = NGUIScene.GetCamera();
        Vector3 viewportPos = cam.WorldToViewportPoint( uiPos );

        // Icons in the left half of the screen get the tip's left edge lined up with the icon's
        // left edge; other icons get right edges lined up. For an icon 100 wide and a tip 300
        // wide, wOffset is -100. A left-half icon then moves the tip 100 right, and a right-half
        // icon moves it 100 left.
        float wOffset = uiWidget.width / 2f - tpWidget.width / 2f;
        // when x is 0.0f ~ 0.5f, the left position of icon is less than center of screen.
        if( viewportPos.x < 0.5f )
        {
            pos.x -= wOffset;
        }
        else
        {
            pos.x += wOffset;
        }

        // Places the tip 20 units above the icon. For example, heights of 100 and 200 give 50 +
        // 100 + 20 = 170.
        pos.y += uiWidget.height / 2f + tpWidget.height / 2f + 20;

        transform.localPosition = pos; 
    }

    public void Show()
    {
        Vector3 locPos = transform.localPosition;

        // Slides up 10 units into the current position while fading in.
        m_TwPos.from = locPos + (Vector3.down * 10);
        m_TwPos.to = locPos;

        gameObject.SetActive(true);
        m_TwPos.PlayForward();
        m_TwAlpha.PlayForward();
        // Clearing onFinished drops any deactivate callback left by an earlier Hide. Without this,
        // a quick reshow would be switched off when the forward tween ends.
        m_TwAlpha.onFinished.Clear();
    }

    public void Hide( bool isDirect = false )
    {
        if (gameObject.activeSelf == false)
            return;

        m_TwPos.PlayReverse();
        m_TwAlpha.PlayReverse();
        if (isDirect)
        {
            // A direct hide snaps both tweens to their start and deactivates at once. Otherwise
            // deactivation waits for the alpha tween to finish.
            m_TwPos.tweenFactor = 0;
            m_TwAlpha.tweenFactor = 0;
            gameObject.SetActive(false);
        }
        else
        {
            m_TwAlpha.SetOnFinished(() => {
                gameObject.SetActive(false);
            });
        }
    }
}
