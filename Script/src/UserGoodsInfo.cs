/*
 * Shows the player's currencies in a shared header: crystal, gold, friendship, elite points and
 * runes. The instance registers itself and subscribes to the PlayerHeros and PlayerInventory
 * change events in Awake, and undoes both in OnDestroy. Gold rises are animated as a count-up, and
 * PushGoldAction and PopGoldAction can hold gold updates back; other values are written straight
 * to their labels. The static depth helpers move the header above or below another panel and undo
 * the change when a given event fires.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UserGoodsInfo : MonoBehaviour
{
    public static UserGoodsInfo instance;

	public UILabel m_lblCrystal;
	public UILabel m_lblGold;
	public UILabel m_lblFriend;
    public UILabel m_lblElite;
    public UILabel m_lblRune;
	public GameObject m_goldEffect;
	public GameObject m_eliteRoot;
	public GameObject m_friendRoot;
    public GameObject m_runeRoot;
    public Transform m_root;
    public Transform m_shopPosDummy;
    public Transform m_normalPosDummy;
    public Transform m_rightPosDummy;
    public Transform m_leftPosDummy;
    public UIGrid m_grid;
    
	private int prevGold = 0;
    Queue<int> m_GoldAction = new Queue<int>();

    /// <summary>
    /// Hides the lobby panel except its goods part and raises this header above under. A listener
    /// that removes itself subtracts the returned gap again when endEvent fires; -1 means nothing
    /// is undone.
    /// </summary>
    public static void AdjustGoodsDepthOver(GameObject under, string endEvent)
    {
        if (instance != null)
        {
            if (LobbyUIPanel.instance)
            {
                LobbyUIPanel.SetVisible(false);
                LobbyUIPanel.instance.SetVisible("onlyGoods");
            }

            int gap = -1;
            gap = UI_Utill.SetPanelDepthUp(under, instance.gameObject);

            EventManager.addEventListener(endEvent, (e) =>
            {
                EventManager.removeEventListener(e);

                if (gap != -1 && instance != null)
                {
                    UI_Utill.AddPanelDepth(instance.gameObject, -gap);
                }
            });
        }
    }

	public static void AdjustGoodsDepthUnder(GameObject over, string endEvent)
	{
        if (instance != null)
        {
            int gap = -1;
            // Mirror of the method above: lowers the header below over and adds the gap back when
            // endEvent fires.
            gap = UI_Utill.SetPanelDepthDown(over, instance.gameObject);
            EventManager.addEventListener(endEvent, (e) =>
            {
                EventManager.removeEventListener(e);

                if (gap != -1)
                {
                    UI_Utill.AddPanelDepth(instance.gameObject, gap);
                }
            });
        }
	}

    private void Awake()
	{
        PlayerHeros.CrystalModifier += SetCrystal;
        PlayerHeros.GoldModifier += SetGold;
		PlayerHeros.FriendshipPointModifier += SetFriendShip;
        PlayerHeros.ElitePointModifier += SetElite;
        PlayerInventory.AddItemModifier += SetRune;
        // Starts in the normal layout: runes shown, elite and friendship hidden.
        m_eliteRoot.SetActive(false);
        m_friendRoot.SetActive(false);
        m_runeRoot.SetActive(true);
        m_grid.Reposition();
        instance = this;
    }

    void Start()
    {
        Initilize();
    }

    void OnDestroy()
    {
        PlayerHeros.CrystalModifier -= SetCrystal;
        PlayerHeros.GoldModifier -= SetGold;
        PlayerHeros.FriendshipPointModifier -= SetFriendShip;
        PlayerHeros.ElitePointModifier -= SetElite;
        PlayerInventory.AddItemModifier -= SetRune;
        instance = null;
    }

    public void ShopMenu(bool isShop)
    {
        // The shop layout swaps runes for elite and friendship points; the grid is repositioned
        // after the toggling so the visible entries close up.
        if (isShop)
        {
            m_eliteRoot.SetActive(true);
            m_friendRoot.SetActive(true);
            m_runeRoot.SetActive(false);
            SetPos("shop");
        }
        else
        {
            m_eliteRoot.SetActive(false);
            m_friendRoot.SetActive(false);
            m_runeRoot.SetActive(true);
            SetPos("normal");
        }

        m_grid.Reposition();
    }

    public void Initilize()
    {
        // Gold is written directly rather than through SetGold, which would start a count-up
        // because prevGold is still 0.
        if (m_lblGold != null)
        {
            m_lblGold.text = PlayerHeros.Gold.ToString("#,0");
        }

        SetPos("normal");
        SetCrystal(PlayerHeros.Crystal);
        SetFriendShip(PlayerHeros.FriendshipPoint);
        SetElite(PlayerHeros.ElitePoint);
        SetRune();
    }

    public void SetPos(string type)
    {
        // Any unknown type falls back to the normal position.
        if (type == "right")
        {
            m_root.localPosition = m_rightPosDummy.localPosition;
        }
        else if (type == "left")
        {
            m_root.localPosition = m_leftPosDummy.localPosition;
        }
        else if (type == "shop")
        {
            m_root.localPosition = m_shopPosDummy.localPosition;
        }
        else
        {
            m_root.localPosition = m_normalPosDummy.localPosition;
        }
    }

	public void OnBtnCrystalCharge()
	{
        // Does nothing while a shop popup is already open; otherwise opens the shop at the
        // "Crystal" tab and raises it one step above the GUI root.
        if (UI_Utill.GetA2XComponent<PopShop>() != null) return;

        PopShop.Pop(null, (pop) =>
            {
                UI_Utill.SetPanelDepthUp(NGUIScene.guiRoot, pop.gameObject, 1);

            }, "Crystal");
	}

    public void OnBtnRune()
    {
        if (UI_Utill.GetA2XComponent<PopShop>() != null) return;

        PopShop.Pop(null, (pop) =>
        {
            UI_Utill.SetPanelDepthUp(NGUIScene.guiRoot, pop.gameObject, 1);

        }, "ItemShop");
    }

    /// <summary>
    /// Stops live gold updates and buffers the values; PopGoldAction applies them later. Live
    /// updates resume in PopGoldAction, or when the count-up in CountingGold ends.
    /// </summary>
    public void PushGoldAction(int nGold)
    {
        PlayerHeros.GoldModifier -= SetGold;
        m_GoldAction.Enqueue(nGold);
    }

    public void PopGoldAction()
    {
        // Only the newest buffered value is applied; older ones are dropped.
        while (m_GoldAction.Count > 1)
        {
            m_GoldAction.Dequeue();
        }

        if (m_GoldAction.Count > 0)
        {
            int nGold = m_GoldAction.Dequeue();
            SetGold(nGold);
            // A rise subscribes again when the count-up in CountingGold ends.
            if (nGold > prevGold) return;
        }

        // Removing before adding keeps a call that finds SetGold already subscribed from adding a
        // second copy.
        PlayerHeros.GoldModifier -= SetGold;
        PlayerHeros.GoldModifier += SetGold;
    }

    public void SetGold(int nGold)
    {
        // prevGold changes only when a count-up finishes, so a value that is not higher just
        // updates the label.
        if (nGold > prevGold)
        {
            if (m_goldEffect)
            {
                m_goldEffect.SetActive(true);

                TweenScale scaleEff = m_goldEffect.GetComponent<TweenScale>();
                if (scaleEff)
                {
                    scaleEff.ResetToBeginning();
                    scaleEff.PlayForward();
                    scaleEff.AddOnFinished(() =>
                    {
                        m_goldEffect.SetActive(false);
                        scaleEff.onFinished.Clear();
                    });
                }
            }

            // The object is activated first because Unity cannot start a coroutine on an inactive
            // GameObject.
            this.gameObject.SetActive(true);
            StartCoroutine(CountingGold(nGold));
        }
        else if (m_lblGold != null)
        {
            m_lblGold.text = nGold.ToString("#,0");
        }
    }

    IEnumerator CountingGold(int nGold)
    {
        // The count starts from the number on the label, with commas removed.
        string strGold = m_lblGold.text;
        strGold = strGold.Replace(",", string.Empty);
        int nCountingGold = int.Parse(strGold);


        int nGetGold = nGold - nCountingGold;
        // Each frame adds a tenth of the gap plus one. From 1,000 to 1,250 the step is 26,
        // reaching 1,260 after ten frames before the label is set to exactly 1,250.
        int nCounting = nGetGold / 10;

        while (nCountingGold < nGold)
        {
            nCountingGold += 1 * (nCounting + 1);
            m_lblGold.text = nCountingGold.ToString("#,0");
            yield return null;
        }
        m_lblGold.text = nGold.ToString("#,0");
        prevGold = nGold;

        // SetGold is resubscribed only when the event has no handlers at all, for example after
        // PushGoldAction removed it and nothing else is subscribed.
        if (PlayerHeros.GoldModifier == null)
        {
            PlayerHeros.GoldModifier += SetGold;
        }
    }

	public void SetCrystal(int crystal)
	{
		if(m_lblCrystal != null)
		{
			m_lblCrystal.text = crystal.ToString("#,0");
		}
	}

	public void SetFriendShip(int friend)
	{
		if(m_lblFriend != null)
		{
			m_lblFriend.text = friend.ToString("#,0");
		}
	}

	public void SetElite(int point)
	{
        if (m_lblElite != null)
        {
            m_lblElite.text = point.ToString("#,0");
        }
	}

    public void SetRune()
    {
        if (m_lblRune != null)
        {
            // The rune count is read from PlayerInventory rather than passed in.
            m_lblRune.text = PlayerInventory.GetRuneCount().ToString("#,0");
        }
    }
}
