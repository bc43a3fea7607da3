/*
 * Floating name label tied to a CActor, created or reused through Create and moved each frame to
 * the actor's head position projected to the screen. SetData binds the actor, picks the player or
 * NPC color and writes the name with an optional level or rank prefix. For NPCs that have random
 * speech, a SecTimer listener counts down and periodically swaps the name for a random line. Touch
 * replies, bubble speech and a produce badge reuse the same widgets.
 */
using UnityEngine;
using System;

public class Label_Nickname : HasParent<CActor, Label_Nickname>
{
    public UILabel m_Label;
    public UISprite m_StatusIcon;

	// 생산 가능한 갯수 표시 버튼
	public UIButton m_btnProduce;
    public UILabel m_randString;
    public UILabel m_lblBubbleSpeech;

	private CActor m_TargetActor;

	private static Color ms_PlayerColor = Utils.ColorInt(255, 220, 0);
	private static Color ms_NPCColor = Utils.ColorInt(40, 150, 215);
	
	private Transform tf;

    private int nCountSec;
	public CActor TargetActor
	{
		get{ return m_TargetActor;}
	}

	public static Label_Nickname Create(CActor actor, bool isPlayer = true)
	{
		// An existing label for this actor is refreshed and returned instead of being created a
		// second time.
		Label_Nickname objLable = Find(actor);
		if(objLable != null)
		{
			objLable.UpdateName();
			return objLable;
		}
		// The shared root is built on first use, with the sorting root component added and the
		// nickname display option applied.
		if (m_Parent == null)
		{
			GameObject objRoot = CreateParent("NameLabels", 40);
            objRoot.AddComponent<Label_NicknameRoot>();
			m_Parent.SetActive(PopGameOptionLobby.showNickName);
		}

        string path = "Prefabs/In_Asset/UI/Common/Label_Nickname";
        // Non-player actors use the prefab variant with the _Mon suffix.
        if (isPlayer == false)
            path += "_Mon";
		objLable = CreateChild(path, actor);
		objLable.SetData(actor);			
		objLable.name = actor.name + "_name";
				
		return objLable;
	}

	public static void UpdateNickName(CActor actor)
	{
		Label_Nickname nickEx = Find(actor);
		if(nickEx != null)
		{
			nickEx.UpdateName();	
		}
	}
	
	void Awake()
	{
		tf = transform;

        if(m_btnProduce != null)
            m_btnProduce.gameObject.SetActive(false);

        if(m_randString != null)
            m_randString.gameObject.SetActive(false);

        if (m_lblBubbleSpeech != null)
            m_lblBubbleSpeech.gameObject.SetActive(false);
	}

	
	protected override void OnDestroy()
	{
		base.OnDestroy();

        if(m_TargetActor is CNPC)
            EventManager.removeEventListenerByTag("SecTimer", this);
	}
	
	void Update()
	{
		// The player's label moves in Update and every other actor's label moves in LateUpdate, so
		// each label is positioned once per frame.
		if(m_TargetActor && m_TargetActor == PlayerHeros.Player)
		{
			UpdatePosition();
		}
	}
	
	void LateUpdate()
	{
		if(m_TargetActor && m_TargetActor != PlayerHeros.Player)
		{
			UpdatePosition();
		}
	}

	private void UpdatePosition()
	{
		if(m_TargetActor == null) { Remove(m_TargetActor); }
	
		// Only enabled labels are moved, so a label whose actor is inactive stays disabled at its
		// last position.
		if (m_TargetActor.gameObject.activeSelf == false)
		{
			m_Label.enabled = false;
		}
		else
		{
			m_Label.enabled = true;
		}
			
		if(m_Label.enabled)
		tf.position = m_TargetActor.GetHeadPosToScreen(0);
	}	
	
	public void SetActiveUI(bool isActive)
	{
		NGUITools.SetActiveSelf(gameObject, isActive);
	}
	
	public void SetData(CActor actor)
	{       
		m_TargetActor = actor;
		
		if(PlayerHeros.Player == m_TargetActor)
		{
			// Raises the player's label 10 depth units so it draws above other nicknames at the
			// same base depth.
			m_Label.depth += 10;
		}

		

        Color fontColor = Color.white;

		if(m_TargetActor == PlayerHeros.Player)
		{
            fontColor = ms_PlayerColor;
		}
		else if(m_TargetActor is CNPC)
		{
            fontColor = ms_NPCColor;

            RandomStrProcess();
		}

        SetColor(fontColor);

        UpdateName();
	}

    public void ShowRandomStrImmdiate()
    {
        // A count of 10 puts the countdown straight into the speech window, so the next SecTimer
        // tick of under ten seconds shows a line.
        nCountSec = 10;
    }
    private void RandomStrProcess()
    {
        NPC_Info npc = NPC_Data.GetData(m_TargetActor.Status.ID.ToLower());
        // No listener is registered when the NPC has no data or no random speech, so the timer
        // never swaps its name.
        if (npc == null || npc.RandomSpeech.Count == 0)
            return;

        // Range(0, 30) on ints yields 0 to 29, so the first countdown is 30 to 59 seconds.
        nCountSec = 30 + UnityEngine.Random.Range(0, 30); // 초기 30 ~ 60초
        // The listener is registered with this as its tag so OnDestroy can remove it.
        EventManager.addEventListener("SecTimer", delegate(ZEvent e)
        {
            // e._data carries the elapsed seconds. Example: a count of 12 and a tick of 3 give 9,
            // which enters the speech window and shows a line. The line stays until the count
            // reaches 0, then the name returns and the count restarts at 60, so each cycle speaks
            // during its last 10 seconds.
            int nElapseSec = (int)e._data;
            nCountSec -= nElapseSec;

            if (nCountSec <= 0)
            {
                m_randString.gameObject.SetActive(false);
                m_Label.gameObject.SetActive(true);

                nCountSec = 60; // 다음 멘트까지 60초
            }
            else if (nCountSec <= 10)
            {
                // The activeSelf check picks one line per window instead of a new one on every
                // tick.
                if (m_randString.gameObject.activeSelf == false)
                {
                    m_randString.gameObject.SetActive(true);
                    m_Label.gameObject.SetActive(false);

                    m_randString.text = npc.GetRandomStr();
                }
            }
        }
        , this);
    }

    public void TouchMessage()
    {
        NPC_Info npc = NPC_Data.GetData(m_TargetActor.Status.ID.ToLower());
        if (npc == null)
            return;

        string str = npc.GetRandomTouchStr();
        // Touch lines are preferred, and an empty touch string falls back to the regular random
        // line.
        if( str.IsNullOrEmpty())
            m_randString.text = npc.GetRandomStr();
        else
            m_randString.text = str;

        m_randString.gameObject.SetActive(true);
        // Setting the count to 10 lets a registered SecTimer listener hide the line once the count
        // reaches 0.
        nCountSec = 10;

        // Tweens on the speech line's parent restart from the beginning, so every touch replays
        // them.
        UITweener[] tweens = m_randString.transform.parent.GetComponents<UITweener>();
        foreach (UITweener tw in tweens)
        {
            tw.ResetToBeginning();
            tw.PlayForward();
        }
    }

    public void UpdateName()
    {
        Text(m_TargetActor.Status.LV, m_TargetActor.Status.NAME);
    }

	public void SetColor(Color color)
	{
		if(m_Label)
		{
			m_Label.color = color;
		}		
	}

	public void Text(int level, string str)
	{
		if (str == null)
		{
			A2X.LogError("str == null");
			return;
		}
        // Literal backslash-n pairs in names become line breaks. Example: another hero with no
        // Account, RANK 5 and the name Abc gives [33ccff]［5］[-]Abc, while RANK 0 shows only Abc.
        if( m_TargetActor is CPlayer)
        {
            // The local player shows the level from PlayerHeros.Account, not a value from the
            // actor's status.
            Text("[33ccff]［" + PlayerHeros.Account.level + "］[-]" + str.Replace("\\n", "\n"));
        }
        else if (m_TargetActor is COtherHero)
        {
            if((m_TargetActor as COtherHero).Account == null)
            {
                int rank = m_TargetActor.Status.RANK;
                if (rank == 0)
                {
                    Text(str.Replace("\\n", "\n"));
                }
                else
                {
                    Text("[33ccff]［" + rank + "］[-]" + str.Replace("\\n", "\n"));
                }
            }
            else
            {
                int accountLevel = (m_TargetActor as COtherHero).Account.level;

                Text("[33ccff]［" + accountLevel + "］[-]" + str.Replace("\\n", "\n"));
            }
        }
        else
        {
            Text(str.Replace("\\n", "\n"));
        }
	}
	
	public void Text(string str)
    {
	    m_Label.text = str;
	    // AssumeNaturalSize refits the label widget to the new text.
	    m_Label.AssumeNaturalSize();
    }

    public void SetBubbleSpeech(string str, float fDisappearSec = 0)
    {
        if (StringExtension.IsNullOrEmpty(str))
        {
            m_lblBubbleSpeech.text = string.Empty;
            m_lblBubbleSpeech.gameObject.SetActive(false);
        }
        else
        {
            m_lblBubbleSpeech.text = str;
            m_lblBubbleSpeech.gameObject.SetActive(true);

            // A positive delay schedules SetBubbleSpeech(null), which takes the empty branch and
            // hides the bubble; zero or a negative delay keeps it shown until it is cleared.
            if (fDisappearSec > 0.0f)
            {
                DelayedCall.delayCall(fDisappearSec, () =>
                {
                    SetBubbleSpeech(null);
                });
            }
        }
    }

	public void ShowIcon(bool isShow)
	{
		NGUITools.SetActive(m_StatusIcon.gameObject, isShow);
	}

    /// <summary>
    /// 아이템 제작가능한 배지 세팅으로 최대 제공갯수에 도달하면 색변경으로 알려줌
    /// </summary>
    public void SetProduceBtn(ItemProduceInfo pInfo, int count)
    {
        // A zero count or missing info restores the plain name and hides both the badge and the
        // status icon.
        if (count == 0 || pInfo == null)
        {
            m_Label.gameObject.SetActive(true);
            m_StatusIcon.gameObject.SetActive(false);
           
            m_btnProduce.gameObject.SetActive(false);
        }
        else
        {
            string atlasname = string.Empty;
            string icon = string.Empty;
            // 배지 아틀라스와 스프라이트를 가져온다.
            if (pInfo.BuildType == "Crystal")
            {
                icon = "icon_crystal";
                atlasname = "Common_Atlas";
            }
            else
            {
                // An unknown material id returns here before any widget changes, so the previous
                // display stays.
                MaterialInfo mtr = GameData_EX<MaterialData, MaterialInfo>.GetData(pInfo.MaterialId);
                if (mtr == null)
                    return;

                icon = mtr.Icon;
                atlasname = "iconMaterial";
            }

            m_Label.gameObject.SetActive(false);
            m_StatusIcon.gameObject.SetActive(false);
           
            m_btnProduce.gameObject.SetActive(true);

            // 아이템프로듀스 핸들러로 pInfo를 넘겨줌.
            MetaBase mb = m_btnProduce.gameObject.GetComponent<MetaBase>();
            if (mb == null)
            {
                mb = m_btnProduce.gameObject.AddComponent<MetaBase>();
                mb.meta.Add("data",pInfo);
            }
            else
            {
                mb.meta["data"] = pInfo;
            }

            UISprite bg = m_btnProduce.GetComponent<UISprite>();
            // Only an exact match with AmountMax selects the max background.
            if (pInfo.AmountMax == count)
                bg.spriteName = "bg_npc_bubble_max";
            else
                bg.spriteName = "bg_npc_bubble";

            UIWidget widget = bg.GetComponent<UIWidget>();
            widget.MakePixelPerfect();

            UISprite icons = m_btnProduce.transform.Find("SpriteMaterial").GetComponent<UISprite>();
            icons.atlas = NGUIScene.GetAtlas(atlasname);
            icons.spriteName = icon;
        }
    }

    public void OnClickProduce()
    {
        if (m_TargetActor is CNPC)
        {
            // UIButton.current is the button being clicked, so the info comes from the badge that
            // fired.
            var meta = UIButton.current.gameObject.GetComponent<MetaBase>().meta;
            ItemProduceInfo info = (ItemProduceInfo)meta["data"];

            LobbyUIPanel.GetProduceItem(null, info, null);
        }
    }
}
