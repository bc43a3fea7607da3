/*
 * Holds the account state received from the server and applies server JSON to it. SetData fills
 * the public fields from a JsonData object and records the option's serialized form as a baseline
 * for AccountOption.IsModified. It then sends level, experience and currency values either to
 * PlayerHeros or to the local properties, rebuilds the ticket gacha list, and registers a timer
 * listener that counts down free gacha waits. The tutorialOption property keeps tutorial progress
 * as a JSON string inside option, so the tutorial object is parsed again on each read and
 * serialized on each write. Lookup methods search the gacha lists by type.
 */
using System.Collections.Generic;
using UnityEngine;
using fastJSON;

/// <summary>
/// 서버에 저장되어 있는 자신의 계좌정보
/// </summary>
public class AccountInfo {
	public string usn;

	public string nick_name;						// 계정 이름
	public bool is_following;						// 구독 여부
	public int followings;							// 내가 구독하고 있는 목록 수
	public int followers;							// 나를 구독하고 있는 목록 수
	public string leader;							// 영웅

    public int group_num;
	public string created_at;						// 가입 시간
	public string login_at;							// 가장 마지막 로그인 시간

    public bool is_online;

	public InvenCount inven_material;				// 잡템 주문서
	public InvenCount inven_weapon;					// 무기 인벤토리
	public InvenCount inven_armor;					// 갑옷 인벤토리

	public DailyReset daily_reset;					// 시간이 지나면서 리셋 되는 정보
    public MonthlyReset monthly_reset;              // 30일마다 리셋되는 정보

    public bool is_review;

	public MonthCard month_card;					// 축복계약 확인 정보
    public MonthCard newbie_card;					// 신참 등록부
	public AccountOption option;					// 유저가 설정하는 정보들

	public OpenFieldInvenBag inven_bag;				// 결과창 오픈 필드 보물 상자 획득 정보

    public List<TicketGachaInfo> gachas = new List<TicketGachaInfo>();      // 무료 뽑기 결과 보상

    public List<FreeGacha> free_gachas = new List<FreeGacha>();            // 뽑을 수 있는 무료 뽑기
    public List<ItemProduce> item_produces = new List<ItemProduce>();

	#region Account Option

    public List<TicketGachaInfo> TicketGachaList
    {
        get { return gachas; }
    }

    public List<FreeGacha> FreeGachaList
    {
        get { return free_gachas; }
    }

	/// <summary>
	/// User settings sent to and from the server; GetJsonData writes six keys, and ToString
	/// serializes them for the comparison in IsModified.
	/// </summary>
	public class AccountOption
    {
		public bool is_helmet;							// 투구 보이기 여부
		public float battle_speed = 1.0f;				// 전투 속도
		public string hello;							// 최초 접속시 출력하는 공지
		public string tutorial;							// 최초 접속시 튜토리얼 진행상황
		public string payment;							// 사용자가 구매한 아이템 정보
        public bool is_intrude_deny;					// 침입 거절 여부

        /// <summary>
        /// Baseline set by SetData from ToString; IsModified stays true after any change until this
        /// is set again from the current values.
        /// </summary>
        public string CachedOptionString = string.Empty;

		public AccountOption()
        {
		}

		public JsonData GetJsonData()
        {
			JsonData json = new JsonData();
			json.Add("is_helmet", is_helmet);
			json.Add("hello", hello);
			json.Add("tutorial", tutorial);
			json.Add("payment", payment);
            json.Add("is_intrude_deny", is_intrude_deny);
            json.Add("battle_speed", battle_speed);

			return json;
		}

		override public string ToString()
        {
			return this.GetJsonData().ToString();
		}

		/// <summary>
		/// True when the serialized options differ from the baseline, e.g. changing battle_speed
		/// from 1 to 2 after SetData makes the two strings differ.
		/// </summary>
		public bool IsModified
        {
			get { return ToString() != CachedOptionString; }
        }
    }

	public class DailyReset
    {
		public int helps;
    }

    public class MonthlyReset
    {
        public int accrue_cash;                         // 30일 동안 충전한 금액
    }

    #region Handmade

    public class TicketGachaInfo
    {
        public string gacha_type;
        public int count; // 대장장이 모집 티켓 남은 개수
    }

    public class FreeGacha
    {
        public string gacha_type;
        public int next_free_sec;   // 다음무료까지 남은 초
    }

    #endregion Handmade

    public class MonthCard
    {
        public bool is_apply;
        public string start_date;
        public string end_date;
        public string last_date;
        public int daily_count;
    }

	public class InvenCount
	{
		public int count;
		public int expand_count;
		public int expand_step;

        /// <summary>
        /// Total capacity, e.g. count 50 with expand_count 20 gives 70.
        /// </summary>
        public int MaxSize { get { return count + expand_count; } }
	}

    public class ItemProduce
    {
        public string produce_id;
        public string last_at;
    }

	public class OpenFieldInvenBag
	{
		public bool is_status;
		public string field_id;
		public string bag_id;
		public int gold;
		public int elite_point;
		public int max_count;
		public bool is_confirm;
	}

	TutorialOption _tutorialOption;
	/// <summary>
	/// Each read parses option.tutorial into the cached instance, so edits made to the returned
	/// object without assigning it back can be overwritten by the stored string on the next read;
	/// option must already be set.
	/// </summary>
	public TutorialOption tutorialOption
	{
		get
		{
			if(_tutorialOption == null)
			{
				_tutorialOption = new TutorialOption();
			}

			// With no stored text the cached instance is returned as is, which after first use is
			// a new TutorialOption holding default values.
			if(option.tutorial.IsNullOrEmpty())
			{
				return _tutorialOption;
			}
			else
			{
				JsonData jdata = fastJSON.JSON.Parse(option.tutorial);
	            jdata.FillObject(_tutorialOption);

				return _tutorialOption;
			}
		}
		// Assigning also writes the JSON into option.tutorial, which changes option's serialized
		// form and so makes IsModified report a change unless the text matches the baseline.
		set
		{
			_tutorialOption = value;
			option.tutorial = _tutorialOption.GetJsonData().ToString();
		}
	}

	/// <summary>
	/// Resets tutorial progress; the stored text becomes an empty JSON object, so later reads start
	/// from default values.
	/// </summary>
	public void OptionClear()
	{
		_tutorialOption = new TutorialOption();
		option.tutorial = "{}";
	}

	public class TutorialOption
	{
		public int currMainTutorial;
		public List<int> eventTutorial = new List<int>();

		/// <summary>
		/// Builds an object with currMainTutorial and an array of eventTutorial in list order, e.g.
		/// 3 and [1, 4] give currMainTutorial 3 and eventTutorial [1, 4].
		/// </summary>
		public JsonData GetJsonData()
		{
			JsonData json = new JsonData();
			json.Add("currMainTutorial", currMainTutorial);

			JsonData jd = new JsonData();

			for(int i=0; i<eventTutorial.Count; i++)
			{
				jd.Add(eventTutorial[i]);
			}
			json.Add("eventTutorial", jd);

			return json;

		}
	}
	
	#endregion Account Option

    #region Protected Fields

    private ACInt _level;
    private ACInt _exp;
    private ACInt _free_crystal;
    private ACInt _cash_crystal;
    private ACInt _gold;
    private ACInt _friend_point;
    private ACInt _elite_point;
    private ACInt _max_mana;
    private ACInt _max_follow;

    #endregion Protected Fields

	#region Delegator

	/// <summary>
	/// Each property below reads and writes the value member of its matching private field; SetData
	/// assigns the first seven only when updatePlayer is false.
	/// </summary>
	public int level
	{
		get { return _level.value; }
		set { _level.value = value; }
	}

	public int exp
	{
		get { return _exp.value; }
		set { _exp.value = value; }
	}

	public int free_crystal
	{
		get { return _free_crystal.value; }
		set { _free_crystal.value = value; }
	}

	public int cash_crystal
	{
		get { return _cash_crystal.value; }
		set { _cash_crystal.value = value; }
	}

	public int gold
	{
		get { return _gold.value; }
        set { _gold.value = value; }
	}

	public int friend_point
	{
		get { return _friend_point.value; }
		set { _friend_point.value = value; }
	}

	public int elite_point
	{
		get { return _elite_point.value; }
		set { _elite_point.value = value; }
	}

	public int max_mana
	{
		get { return _max_mana.value; }
		set { _max_mana.value = value; }
	}

	public int max_follow
	{
		get { return _max_follow.value; }
		set { _max_follow.value = value; }
	}

	#endregion Delegator

	#region Functions

	/// <summary>
	/// Applies a server JSON object to this account; for the keys checked below a missing key
	/// leaves the value untouched, and calling it again replaces the timer listener instead of
	/// adding another.
	/// </summary>
	public void SetData(JsonData data, bool updatePlayer = true)
    {
        data.FillObject(this);
        
		if(option != null)
        {
			// Records the baseline right after filling, so freshly loaded options do not count as
			// modified.
			option.CachedOptionString = option.ToString();	
		}

        // With updatePlayer true the level, experience and currency values go to PlayerHeros, and
        // the local properties keep their previous values.
        if (updatePlayer)
        {
            if (data.ContainsKey("level"))
            {
                PlayerHeros.Level = data.GetInt("level");
            }
            if (data.ContainsKey("exp"))
            {
                PlayerHeros.EXP = data.GetInt("exp");
            }
            if (data.ContainsKey("free_crystal"))
            {
                PlayerHeros.FreeCrystal = data.GetInt("free_crystal");
            }
            if (data.ContainsKey("cash_crystal"))
            {
                PlayerHeros.CashCrystal = data.GetInt("cash_crystal");
            }
            if (data.ContainsKey("gold"))
            {
                PlayerHeros.Gold = data.GetInt("gold");
            }
            if (data.ContainsKey("friend_point"))
            {
                PlayerHeros.FriendshipPoint = data.GetInt("friend_point");
            }
            if (data.ContainsKey("elite_point"))
            {
                PlayerHeros.ElitePoint = data.GetInt("elite_point");
            }
        }
        else
        {
            if (data.ContainsKey("level"))
            {
                level = data.GetInt("level");
            }
            if (data.ContainsKey("exp"))
            {
                exp = data.GetInt("exp");
            }
            if (data.ContainsKey("free_crystal"))
            {
                free_crystal = data.GetInt("free_crystal");
            }
            if (data.ContainsKey("cash_crystal"))
            {
                cash_crystal = data.GetInt("cash_crystal");
            }
            if (data.ContainsKey("gold"))
            {
                gold = data.GetInt("gold");
            }
            if (data.ContainsKey("friend_point"))
            {
                friend_point = data.GetInt("friend_point");
            }
            if (data.ContainsKey("elite_point"))
            {
                elite_point = data.GetInt("elite_point");
            }
        }

        #region Handmade

        // When gachas is present the list is replaced, so GetTicketGachaInfo sees only the
        // latest entries.
        if (data.ContainsKey("gachas"))
        {
            gachas.Clear();
            var gachaData = data.GetObject("gachas");
            // Each array element is filled into a new TicketGachaInfo, keeping server order.
            for (int i = 0; i < gachaData.Count; i++)
            {
                var gachaInfo = new TicketGachaInfo();
                ((fastJSON.JsonData)gachaData[i]).FillObject(gachaInfo);
                gachas.Add(gachaInfo);
            }
        }

        #endregion Handmade

        // These two are assigned locally whatever updatePlayer is.
        if (data.ContainsKey("max_mana"))
        {
            max_mana = data.GetInt("max_mana");
        }
        if (data.ContainsKey("max_follow"))
        {
            max_follow = data.GetInt("max_follow");
        }
        
		// Removing by tag first keeps a single listener; without it each SetData call would add
		// another, and the countdown would subtract several times per event.
		EventManager.removeEventListenerByTag("SecTimerUnScaled", "account_timer");
        EventManager.addEventListener("SecTimerUnScaled", (ZEvent e) =>
        {
            // Subtracts the event's integer from every wait and clamps at zero, e.g. a wait of 2
            // with event data 5 becomes -3 and then 0.
            int timerKind = (int)e._data;
            for (int i = 0; i < free_gachas.Count; i++)
            {
                free_gachas[i].next_free_sec -= timerKind;

                if (free_gachas[i].next_free_sec < 0)
                {
                    free_gachas[i].next_free_sec = 0;
                }
            }
        }, "account_timer");
    }

    /// <summary>
    /// Maps a gacha category and product to a ticket type: FourGrade selects the FourGrade ticket
    /// and any other product the Free ticket, e.g. Armor with a non-FourGrade product looks up
    /// FreeTicketArmor. Returns null for categories other than Weapon, Armor and Ally, or when no
    /// entry matches.
    /// </summary>
    public TicketGachaInfo GetTicketGachaInfo(string gacha_id, string product_id)
    {
        TicketGachaInfo result = null;

        if (gacha_id == "Weapon")
        {
            if (product_id == "FourGrade")
            {
                result = gachas.Find(im => im.gacha_type == "FourGradeTicketWeapon");
            }
            else
            {
                result = gachas.Find(im => im.gacha_type == "FreeTicketWeapon");
            }
        }
        else if (gacha_id == "Armor")
        {
            if (product_id == "FourGrade")
            {
                result = gachas.Find(im => im.gacha_type == "FourGradeTicketArmor");
            }
            else
            {
                result = gachas.Find(im => im.gacha_type == "FreeTicketArmor");
            }
        }
        else if (gacha_id == "Ally")
        {
            if (product_id == "FourGrade")
            {
                result = gachas.Find(im => im.gacha_type == "FourGradeTicketAlly");
            }
            else
            {
                result = gachas.Find(im => im.gacha_type == "FreeTicketAlly");
            }
        }

        return result;
    }

    /// <summary>
    /// Returns the first free gacha whose type equals the argument, or null when none matches.
    /// </summary>
    public FreeGacha GetFreeGachaInfo(string type)
    {
        FreeGacha result = null;

        result = FreeGachaList.Find(im => im.gacha_type == type);

        return result;
    }
	#endregion Functions
}
