/*
 * Keeps the list of game events fetched from the web server and turns each event's JSON metadata
 * into typed records for purchase bonuses, gacha discounts, step-ups, rate-ups, boosts, attendance
 * and quest-clear rewards. ReqData replaces the shared static event list and clears every metadata
 * cache. It then rebuilds four of those caches at once and starts the banner image downloads. The
 * other getters rebuild their cache on the first call after each refresh. Every metadata getter
 * goes through an "Active" status filter, while the banner queries return only banners whose image
 * file already exists in the temporary cache folder.
 */
using System;
using System.Collections.Generic;
using System.IO;

using fastJSON;
using UnityEngine;

public class GameEventManager : MonoSingleton<GameEventManager>
{
    /// <summary>
    /// Events in the order the server sent them. Each ReqData response replaces the whole list, and
    /// every static query reads from it.
    /// </summary>
    static List<GameEventInfo> eventList = new List<GameEventInfo>();

    /// <summary>
    /// Each cache below is null until its getter builds it after a refresh. Null means the next
    /// call reparses. An empty collection means no matching active event was found, and the getter
    /// returns it without reparsing.
    /// </summary>
    static Dictionary<string, ProductBonusMeta> m_productBonusInfoCache = null;
    static Dictionary<string, ProductNewBonusMeta> m_productNewBonusInfoCache = null;
    static List<GachaDiscountMeta> m_productGachaDiscountInfoCache = null;
    static List<GachaStepUpMeta> m_productGachaStepUpInfoCache = null;
    static List<GachaRateUpMeta> m_productGachaRateUpInfoCache = null;
    static List<QuestRewards> m_QuestClearRewardsCache = null;

    /// <summary>
    /// Attendance id read from an event's metadata, together with the event it came from. A new one
    /// is built on every query and never cached.
    /// </summary>
    public class DailyAttendMeta
    {
        public string AttendId;
        public GameEventInfo parent;
    }
    /// <summary>
    /// Boost cache. If no Boost event is active it stays null, so each GetBoostMeta call repeats
    /// the lookup until one appears.
    /// </summary>
    static BoostMeta m_BoostMeta = null;

    /// <summary>
    /// Filled from the Boost event metadata by FillObject. Its parent is set afterwards to the
    /// source event.
    /// </summary>
    public class BoostMeta
    {
        public int Exp;
        public int Gold;
        public ItemInfo Item;
        public GameEventInfo parent;

        public class ItemInfo
        {
            public string Id;
            public int Multiple;
        }
    }

    /// <summary>
    /// One product entry of a NewBuyBonus event, stored in its cache under ProductId.
    /// </summary>
    public class ProductNewBonusMeta
    {
        public string ProductId;
        public int Bonus;
        public GameEventInfo parent;
    }

    /// <summary>
    /// One product entry of a BuyBonus event with its reward list, stored in its cache under
    /// ProductId.
    /// </summary>
    public class ProductBonusMeta
    {
        public string ProductId;
        public List<reward> Rewards = new List<reward>();
        public GameEventInfo parent;

        public class reward
        {
            public string Type;
            public string SubType;
            public string Id;
            public string Quality;
            public int Amount;
        }
    }

    /// <summary>
    /// One element of a GachaDiscount event's Gachas array. The cache is a list, so several entries
    /// can share a GachaId.
    /// </summary>
    public class GachaDiscountMeta
    {
        public string GachaId;
        public string ProductId;
        public int DiscountRate;

        public GameEventInfo parent;
    }

    /// <summary>
    /// One element of a GachaStepUp event's Gachas array, with its steps as given in the metadata.
    /// </summary>
    public class GachaStepUpMeta
    {
        public string GachaId;
        public string ProductId;
        public List<Step_> Steps = new List<Step_>();

        public class Step_
        {
            public int Step;
            public int DiscountRate;
            public int FixGrade;
            public string Desc;
        }

        public GameEventInfo parent;
    }

    /// <summary>
    /// One element of a "GachaUp" event's Gachas array, holding per-grade and per-item
    /// probabilities as given in the metadata.
    /// </summary>
    public class GachaRateUpMeta
    {
        public string GachaId;
        public string ProductId;
        public List<GradeProbability> GradeProbabilitys = new List<GradeProbability>();
        public List<Item> Items = new List<Item>();
        public GameEventInfo parent;

        public class GradeProbability
        {
            public int Grade;
            public int Probability;
        }

        public class Item
        {
            public string ItemId;
            public int Probability;
        }
    }

    /// <summary>
    /// One element of a QuestClear event's ClearRewards array. GetQuestClearReward looks these up
    /// by QuestId.
    /// </summary>
    public class QuestRewards
    {
        public string QuestId;
        public List<QRewards> Rewards = new List<QRewards>();
        public GameEventInfo parent;

        public class QRewards
        {
            public string Type;
            public string SubType;
            public string Id;
            public string Quality;
            public int Amount;
        }
    }


    /// <summary>
    /// Requests the event list and rebuilds all event state when the result code is zero. A
    /// non-zero code returns early, keeps the previous list and caches, and never invokes onRecv.
    /// The callback runs after the eager cache rebuilds and after the image downloads have started,
    /// not after they finish.
    /// </summary>
    public void ReqData(Action onRecv = null)
    {
        ClientNet.webServer.REQ_EventList((rcode, data) =>
        {
            if (rcode != 0) return;

            // The old list and every cache are dropped before parsing, including caches not
            // rebuilt below. This makes the next getter call reparse from the new events instead
            // of returning entries tied to old ones.
            JsonData data_list = data;
            //받아온 json 파일을 data_list에 저장합니다.
            eventList.Clear();

            //cache
            m_productBonusInfoCache = null;
            m_productNewBonusInfoCache = null;
            m_productGachaDiscountInfoCache = null;
            m_productGachaStepUpInfoCache = null;
            m_productGachaRateUpInfoCache = null;
            m_QuestClearRewardsCache = null;
            m_BoostMeta = null;

            for (int i = 0; i < data_list.Count; i++)
            {
                GameEventInfo ef = new GameEventInfo();

                JsonData o = (JsonData)data_list[i];
                // FillObject copies the event's top-level fields. Metadata is kept as raw JSON
                // because its shape depends on the event type, and the typed getters parse it.
                o.FillObject(ef);
                ef.MetaData = o.GetObject("metadata");
                ef.Prepare();

                eventList.Add(ef);
            }

            // These four caches are rebuilt only after the list is complete, since each getter
            // reads eventList. Rate-up, quest-clear and boost data stay null until first
            // requested.
            GetProductNewBuyBonusInfos();
            GetProductBuyBonusInfos();
            GetGachaDiscountEvent();
            GetGachaStepUpInfo();
            PrepareImg();

            if (onRecv != null) onRecv();
        });
    }

    public static string UrlToLocalPath(string url)
    {
        if (url == null) return string.Empty;

        string[] temp = url.Split('/');
        string filename = temp[temp.Length - 1];
        string localPath = Application.temporaryCachePath + "/" + filename;
        return localPath;
    }

    /// <summary>
    /// True only if PrepareImg recorded the file in this session, either found on disk or saved
    /// after download. It does not check the disk itself.
    /// </summary>
    public static bool IsImgDownloaded(string url)
    {
        string localPath = UrlToLocalPath(url);
        return m_downLoadedEventTxtr.Contains(localPath);
    }

    public static void GetEventTexture(int index, string url, Action<int, Texture2D> onLoad)
    {
        string localPath = UrlToLocalPath(url);
        string path = "file://" + localPath;
        UI_Utill.Get().DownLoadImage(index, path, (isSucc, returnIndex, texture) =>
        {
            if(isSucc == false)
            {
                A2X.LogError("Error : " + path);
                onLoad(returnIndex, null);
                return;
            }
            onLoad(returnIndex, texture);
        });
    }
    /// <summary>
    /// Local paths of banner images known to be on disk. PrepareImg only appends to it.
    /// </summary>
    static List<string> m_downLoadedEventTxtr = new List<string>();

    /// <summary>
    /// Collects the non-empty ribbon and UI banner image URLs of all events and makes sure each one
    /// is on disk. Files already present count as loaded at once; the others are downloaded,
    /// encoded to PNG and written to their local path. loadCount is shared by the loop and all
    /// callbacks. The lobby banner refreshes when a download callback brings loadCount to
    /// urls.Count. If every file was already present, no callback runs and no refresh happens here.
    /// </summary>
    public void PrepareImg()
    {
        List<string> localPaths = new List<string>();
        List<string> urls = new List<string>();

        //이미지 url 긁어서 url List에 모읍니다.
        for (int i = 0; i < eventList.Count; i++)
        {
            if (!eventList[i].ribbon_banner.bg_img.IsNullOrEmpty()) urls.Add(eventList[i].ribbon_banner.bg_img);
            if (!eventList[i].ui_banner.bg_img.IsNullOrEmpty()) urls.Add(eventList[i].ui_banner.bg_img);
        }

        int loadCount = 0;
        for(int i = 0; i < urls.Count; i++)
        {
            string url = urls[i];
            string localPath = UrlToLocalPath(url);
            localPaths.Add(localPath);

            if(File.Exists(localPath))
            {
                A2X.Log("Already downloaded : " + localPath);
                m_downLoadedEventTxtr.Add(localPath);
                ++loadCount;
                continue;
            }

            // The loop index is passed as the request index so the callback can find its URL and
            // local path by returnIndex. A failed download still increments loadCount, so the
            // final refresh is not held back.
            UI_Utill.Get().DownLoadImage(i, url, (isSucc, returnIndex, texture) =>
            {
                if (isSucc == false)
                {
                    A2X.LogError("Error : " + urls[returnIndex]);
                }
                else
                {

                    // Writing the PNG lets later sessions skip the download. The texture is
                    // destroyed because only the file is used afterwards.
                    byte[] val = texture.EncodeToPNG();
                    A2X.Log(val);
                    File.WriteAllBytes(localPath, val);
                    Destroy(texture);

                    m_downLoadedEventTxtr.Add(localPaths[returnIndex]);
                }
                ++loadCount;

                if(loadCount == urls.Count && LobbyUIPanel.instance != null)
                {
                    LobbyUIPanel.instance.m_banner.SetData();
                }
            });
        }
    }

    /// <summary>
    /// Returns UI banners whose target equals type and that are marked for display, in event order.
    /// Event status is not checked. A banner is skipped while its image file is absent, so the
    /// result can grow once PrepareImg's downloads finish.
    /// </summary>
    public static List<GameBannerBase> GetBannerList(string type)
    {
        List<GameBannerBase> banner = new List<GameBannerBase>();

        for (int i = 0; i < eventList.Count; i++)
        {
            if (eventList[i].ui_banner.target == type && eventList[i].ui_banner.is_display == true)
            {
                string localPath = UrlToLocalPath(eventList[i].ui_banner.bg_img);
                if (!File.Exists(localPath))
                    continue;

                banner.Add(eventList[i].ui_banner);
            }
        }
        return banner;
    }

    /// <summary>
    /// Same filtering as GetBannerList but for ribbon banners, with no target filter.
    /// </summary>
    public static List<GameBannerBase> GetLobbyBannerList()
    {
        List<GameBannerBase> banner = new List<GameBannerBase>();

        for (int i = 0; i < eventList.Count; i++)
        {
            if (eventList[i].ribbon_banner.is_display == true)
            {
                string localPath = UrlToLocalPath(eventList[i].ribbon_banner.bg_img);
                if (!File.Exists(localPath))
                    continue;

                banner.Add(eventList[i].ribbon_banner);
            }
        }
        return banner;
    }

    /// <summary>
    /// Returns all events of the given type in server order. With checkActive, only events whose
    /// status is exactly "Active" (case-sensitive) are included. Returns an empty list, never null.
    /// </summary>
    public static List<GameEventInfo> GetEventInfos(string type, bool checkActive = true)
    {
        List<GameEventInfo> infos = new List<GameEventInfo>();

        for (int i = 0; i < eventList.Count; i++)
        {
            if (checkActive == true)
            {
                if (eventList[i].status != "Active")
                    continue;
            }

            if (eventList[i].type == type)
            {
                infos.Add(eventList[i]);
            }
        }

        return infos;
    }

    /// <summary>
    /// Returns the first event that passes the same filter as GetEventInfos, or null.
    /// </summary>
    public static GameEventInfo GetEventInfo(string type, bool checkActive = true)
    {
        for (int i = 0; i < eventList.Count; i++)
        {
            if (checkActive == true)
            {
                if (eventList[i].status != "Active")
                    continue;
            }

            if (eventList[i].type == type)
            {
                return eventList[i];
            }
        }
        return null;
    }
    
    /// <summary>
    /// Uses only the first active DailyAttend event even if several exist. Returns null when there
    /// is none.
    /// </summary>
    public static DailyAttendMeta GetDailyAttendInfo()
    {
        DailyAttendMeta meta = null;
        List<GameEventInfo> infos = GetEventInfos("DailyAttend", true);
        if (infos.Count == 0)
        {
            return null;
        }
        meta = new DailyAttendMeta();

        GameEventInfo i = infos[0];

        JsonData data = i.MetaData;

        meta.AttendId = data.GetString("AttendId");

        meta.parent = i;

        return meta;
    }


    public static BoostMeta GetBoostMeta()
    {
        if(m_BoostMeta!= null)
            return m_BoostMeta;

        GameEventInfo i = GetEventInfo("Boost", true);

        if(i == null)
        {
            return null;
        }

        m_BoostMeta = new BoostMeta();

        // Only the first active Boost event is used.
        i.MetaData.FillObject(m_BoostMeta);

        m_BoostMeta.parent = i;

        return m_BoostMeta;
    }
    

    /// <summary>
    /// Returns null rather than an empty list when no EventAttend event is active, so callers must
    /// check for null. Each active event yields one entry.
    /// </summary>
    public static List<DailyAttendMeta> GetEventAttendInfo()
    {
        List<DailyAttendMeta> metas = new List<DailyAttendMeta>();
        List<GameEventInfo> infos = GetEventInfos("EventAttend", true);
        if (infos.Count == 0)
        {
            return null;
        }
        for (int inf = 0; inf < infos.Count; ++inf)
        {
            GameEventInfo i = infos[inf];

            JsonData data = i.MetaData;

            DailyAttendMeta meta = new DailyAttendMeta();

            meta.AttendId = data.GetString("AttendId");

            meta.parent = i;

            metas.Add(meta);
        }


        return metas;

    }

    /// <summary>
    /// Builds a ProductId-to-bonus map from the Products array of every active NewBuyBonus event.
    /// ProductId must be unique across all those entries, because Dictionary.Add throws on a
    /// repeated key.
    /// </summary>
    public static Dictionary<string, ProductNewBonusMeta> GetProductNewBuyBonusInfos()
    {
        if (m_productNewBonusInfoCache != null)
            return m_productNewBonusInfoCache;

        m_productNewBonusInfoCache = new Dictionary<string, ProductNewBonusMeta>();

        List<GameEventInfo> infos = GetEventInfos("NewBuyBonus", true);

        for (int inf = 0; inf < infos.Count; ++inf)
        {
            GameEventInfo i = infos[inf];

            JsonData data = i.MetaData;

            JsonData productList = data.GetObject("Products");

            for (int t = 0; t < productList.Count; ++t)
            {
                JsonData productInfo = (JsonData)productList[t];

                ProductNewBonusMeta bonus = new ProductNewBonusMeta();

                productInfo.FillObject(bonus);

                bonus.parent = i;

                m_productNewBonusInfoCache.Add(bonus.ProductId, bonus);
            }
        }

        return m_productNewBonusInfoCache;
    }

    /// <summary>
    /// Same construction as the new-buy map, using BuyBonus events. The same uniqueness rule on
    /// ProductId applies.
    /// </summary>
    public static Dictionary<string, ProductBonusMeta> GetProductBuyBonusInfos()
    {
        if (m_productBonusInfoCache != null)
            return m_productBonusInfoCache;

        m_productBonusInfoCache = new Dictionary<string, ProductBonusMeta>();

        List<GameEventInfo> infos = GetEventInfos("BuyBonus", true);

        for (int inf = 0; inf < infos.Count; ++inf)
        {
            GameEventInfo i = infos[inf];

            JsonData data = i.MetaData;

            JsonData productList = data.GetObject("Products");

            for (int t = 0; t < productList.Count; ++t)
            {
                JsonData productInfo = (JsonData)productList[t];

                ProductBonusMeta bonus = new ProductBonusMeta();

                productInfo.FillObject(bonus);

                bonus.parent = i;

                m_productBonusInfoCache.Add(bonus.ProductId, bonus);
            }
        }

        return m_productBonusInfoCache;
    }

    /// <summary>
    /// Flattens the Gachas arrays of all active GachaDiscount events into one list, keeping
    /// duplicates and event order.
    /// </summary>
    public static List<GachaDiscountMeta> GetGachaDiscountEvent()
    {
        if (m_productGachaDiscountInfoCache != null)
            return m_productGachaDiscountInfoCache;

        m_productGachaDiscountInfoCache = new List<GachaDiscountMeta>();

        List<GameEventInfo> infos = GetEventInfos("GachaDiscount", true);

        for (int inf = 0; inf < infos.Count; ++inf)
        {
            GameEventInfo i = infos[inf];

            JsonData data = i.MetaData;

            JsonData gachaList = data.GetObject("Gachas");

            for (int t = 0; t < gachaList.Count; ++t)
            {
                JsonData gachaInfo = (JsonData)gachaList[t];

                GachaDiscountMeta discountInfo = new GachaDiscountMeta();

                gachaInfo.FillObject(discountInfo);

                discountInfo.parent = i;

                m_productGachaDiscountInfoCache.Add(discountInfo);
            }
        }

        return m_productGachaDiscountInfoCache;
    }

    /// <summary>
    /// The cache always holds every step-up entry. A non-empty GachaId filters the returned list.
    /// </summary>
    public static List<GachaStepUpMeta> GetGachaStepUpInfo(string GachaId = null)
    {
        if (m_productGachaStepUpInfoCache != null)
            return FilterStepUp(m_productGachaStepUpInfoCache, GachaId);

        m_productGachaStepUpInfoCache = new List<GachaStepUpMeta>();

        List<GameEventInfo> infos = GetEventInfos("GachaStepUp", true);

        for (int inf = 0; inf < infos.Count; ++inf)
        {
            GameEventInfo i = infos[inf];

            JsonData data = i.MetaData;

            JsonData gachaList = data.GetObject("Gachas");

            for (int t = 0; t < gachaList.Count; ++t)
            {
                JsonData gachaInfo = (JsonData)gachaList[t];

                GachaStepUpMeta stepUpInfo = new GachaStepUpMeta();

                gachaInfo.FillObject(stepUpInfo);

                stepUpInfo.parent = i;

                m_productGachaStepUpInfoCache.Add(stepUpInfo);
            }
        }

        return FilterStepUp(m_productGachaStepUpInfoCache, GachaId);
    }

    /// <summary>
    /// With no id, the cached list itself is returned, so any change a caller makes to it alters
    /// the cache. With an id, FindAll returns a new list; for example, "G1" over entries G1, G2, G1
    /// gives two entries.
    /// </summary>
    private static List<GachaStepUpMeta> FilterStepUp(List<GachaStepUpMeta> list, string GachaId)
    {
        if (GachaId.IsNullOrEmpty())
            return list;
        return list.FindAll(m => m.GachaId == GachaId);
    }

    /// <summary>
    /// Reads events of type "GachaUp". ReqData does not rebuild this cache; it is built here on
    /// demand.
    /// </summary>
    public static List<GachaRateUpMeta> GetGachaRateUpInfo()
    {
        if (m_productGachaRateUpInfoCache != null)
            return m_productGachaRateUpInfoCache;

        m_productGachaRateUpInfoCache = new List<GachaRateUpMeta>();

        List<GameEventInfo> infos = GetEventInfos("GachaUp", true);

        for (int inf = 0; inf < infos.Count; ++inf)
        {
            GameEventInfo i = infos[inf];

            JsonData data = i.MetaData;

            JsonData gachaList = data.GetObject("Gachas");

            for (int t = 0; t < gachaList.Count; ++t)
            {
                JsonData gachaInfo = (JsonData)gachaList[t];

                GachaRateUpMeta rateUpInfo = new GachaRateUpMeta();

                gachaInfo.FillObject(rateUpInfo);

                rateUpInfo.parent = i;

                m_productGachaRateUpInfoCache.Add(rateUpInfo);
            }
        }

        return m_productGachaRateUpInfoCache;
    }

    /// <summary>
    /// Flattens the ClearRewards arrays of all active QuestClear events. Never returns null.
    /// </summary>
    public static List<QuestRewards> GetQuestClearMeta()
    {
        if (m_QuestClearRewardsCache != null)
            return m_QuestClearRewardsCache;

        m_QuestClearRewardsCache = new List<QuestRewards>();

        List<GameEventInfo> infos = GetEventInfos("QuestClear", true);

        for (int inf = 0; inf < infos.Count; ++inf)
        {
            GameEventInfo i = infos[inf];

            JsonData data = i.MetaData;

            JsonData rewardList = data.GetObject("ClearRewards");

            for (int t = 0; t < rewardList.Count; ++t)
            {
                JsonData rewardInfo = (JsonData)rewardList[t];

                QuestRewards questRewards = new QuestRewards();

                rewardInfo.FillObject(questRewards);

                questRewards.parent = i;

                m_QuestClearRewardsCache.Add(questRewards);
            }
        }

        return m_QuestClearRewardsCache;
    }

    /// <summary>
    /// Linear search that returns the first entry whose QuestId matches, or null. If two active
    /// events reward the same quest, the earlier one in event order wins.
    /// </summary>
    public static QuestRewards GetQuestClearReward(string qid)
    {
        List<QuestRewards> questRewards = GetQuestClearMeta();

        if (questRewards == null)
            return null;

        for (int i = 0; i < questRewards.Count; ++i)
        {
            if (questRewards[i].QuestId == qid)
                return questRewards[i];
        }

        return null;
    }

    /// <summary>
    /// Reads produce_id from the first active CrystalGift event. More than one active event is
    /// logged as an error, but the first is still used. Returns an empty string when none is
    /// active.
    /// </summary>
    public static string GetCrystalGiftEventID()
    {
        List<GameEventInfo> gInfos = GameEventManager.GetEventInfos("CrystalGift", true);
        if (gInfos.Count == 0)
        {
            return string.Empty;
        }

        if (gInfos.Count > 1)
        {
            A2X.LogError("gInfos.Count > 1");
        }

        GameEventInfo info = gInfos[0];

        JsonData data = info.MetaData;

        string produceID = data.GetString("produce_id");

        return produceID;
    }
}
