/*
 * Queues incoming battle-help and party-invite requests built from JSON. A listener is notified
 * only when a request arrives into an empty queue. Consumers read the front with GetFirstRequest
 * and drop it with RemoveFirstRequest, and ArrangeList removes front requests older than 60
 * seconds.
 */
using System;
using System.Collections.Generic;
using fastJSON;

public abstract class RequestClass
{
    public enum RequestTypes
    {
        HelpBattle,
        InviteParty,
    }

    public RequestTypes TYPE;
    public float recvTime;

    /// <summary>
    /// Unscaled time keeps passTime counting even when Time.timeScale slows or pauses the game.
    /// </summary>
    public RequestClass()
    {
        recvTime = UnityEngine.Time.unscaledTime;
    }

    public float passTime
    {
        get
        {
            return UnityEngine.Time.unscaledTime - recvTime;
        }
    }


}

public class BattleHelpRequest : RequestClass
{
    public string server_key;
    public int field_id;
    public string map_id;
    public string help_usn;
    public string help_name;
    public string help_gender;
    public string help_jobid;

    public BattleHelpRequest()
    {
        TYPE = RequestTypes.HelpBattle;
    }
}

public class PartyGameInviteRequst : RequestClass
{
    public string usn;
    public string name;
    public int    party_id;
    public string party_field_id;
    public int    difficulty;
    public PartyGameInviteRequst()
    {
        TYPE = RequestTypes.InviteParty;
    }
}

public class RequestManager
{
    public static Queue<RequestClass> ms_RequstLists = new Queue<RequestClass>();

    public static Action<RequestClass> On_RecvRequst = null;

    public static int HelpCount
    {
        get;
        set;
    }

    public static int MaxHelpCount
    {
        // Fixed at 10; HelpCount is not bounded against it here.
        get { return 10; }
    }

    public static void AddHelp(JsonData data)
    {
        BattleHelpRequest request = FillObject<BattleHelpRequest>(data);
        AddRequest(request);
    }

    public static void AddPartyInvite(JsonData data)
    {
        PartyGameInviteRequst request = FillObject<PartyGameInviteRequst>(data);
        AddRequest(request);
    }

    static void AddRequest(RequestClass request)
    {
        // The listener runs before the enqueue and only when the queue was empty, so it hears
        // about one request at a time. Example: help arrives into an empty queue, the listener
        // fires and count becomes 1; an invite arriving next is only queued.
        if (GetRequestCount() <= 0 && On_RecvRequst != null)
        {
            On_RecvRequst(request);
        }
        ms_RequstLists.Enqueue(request);
    }


    public static RequestClass GetFirstRequest()
    {
        if (ms_RequstLists.Count <= 0)
            return null;

        return ms_RequstLists.Peek();
    }

    public static void RemoveFirstRequest()
    {
        if (ms_RequstLists.Count <= 0)
            return;

        ms_RequstLists.Dequeue();
    }

    public static void Clear()
    {
        ms_RequstLists.Clear();
    }

    public static int GetRequestCount()
    {
        return ms_RequstLists.Count;
    }

    public static void ArrangeList()
    {
        // The front request is always the oldest, since recvTime is set at construction just
        // before enqueueing. The loop can therefore stop at the first request younger than 60
        // seconds.
        while (true)
        {
            if (ms_RequstLists.Count <= 0)
                break;

            RequestClass request = ms_RequstLists.Peek();
            if (request.passTime >= 60f)
                ms_RequstLists.Dequeue();
            else
                break;
        }
    }


    public static T FillObject<T>(JsonData data) where T : RequestClass, new()
    {
        // Construction sets TYPE and recvTime before the JSON fields are copied in.
        T retRequest = new T();

        data.FillObject(retRequest);

        return retRequest;
    }
}
