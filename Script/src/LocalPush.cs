/*
 * Schedules and cancels Android local notifications through a static Java class. SetPush builds
 * the reminder set from account state: production refills, daily card rewards and free draws. Each
 * kind uses its own id range: 0 to 3 for production, 100 and up and 130 and up for cards, and 201
 * to 203 for draws. Delays are handled in seconds on the C# side. Reminders that would fire at
 * night are dropped unless the night option is on.
 */
using UnityEngine;

class LocalPush
{
    static string fullClassName = "com.dorvovo.localpush.UnityNotificationManager";
    static string mainActivityClassName = "com.unity3d.player.UnityPlayerActivity";

    public static void SendNotification(int id, System.TimeSpan delay, string title, string message)
    {
        // The cast drops fractional seconds; for example, 90.7 s becomes 90.
        SendNotification(id, (long)delay.TotalSeconds, title, message);
    }
    public static void SendNotification(int id, long delay, string title, string message)
    {
        AndroidJavaClass jc = new AndroidJavaClass(fullClassName);

        if( jc != null )
        {
            Debug.Log("Call Local push android");
            // The delay is passed multiplied by 1000, so it goes across in milliseconds.
            jc.CallStatic("SetNotification", id, delay * 1000, title, message);
        }
    }

	public static void ClearAllPush()
	{
		AndroidJavaClass jc = new AndroidJavaClass(fullClassName);

		if( jc != null )
		{
			jc.CallStatic("CancelAll");
		}
	}

	public static void SetPush()
    {
		// With the event push option off, nothing is scheduled; earlier notifications are not
		// cancelled here.
		if( PopGameOptionLobby.enableEventPush == false )
		{
			A2X.Log( "Local push 꺼짐!!!!ㅁ!#@#" );
			return;
		}

        string msgTitle = "Elchronica";
        string msgContent = string.Empty;

        for( int i = 0; i < PlayerHeros.Account.item_produces.Count; ++i )
        {
            ItemProduceInfo produceData = ItemProduceData.GetData(PlayerHeros.Account.item_produces[i].produce_id);
            int val = RedDotMgr.getProduceCount(produceData, PlayerHeros.Account.item_produces[i].last_at);

			int pushIndex = -1;
            // Only producers below their maximum get a reminder. The rest time is the full-fill
            // duration minus the time since last_at. For example, AmountMax 5 and GenMinute 30
            // give 150 minutes; with last_at 40 minutes ago, the rest time is 110 minutes.
            if (val < produceData.AmountMax)
            {
                System.TimeSpan diffTime = System.DateTime.Now - System.DateTime.Parse(PlayerHeros.Account.item_produces[i].last_at);
                System.TimeSpan genMinute = System.TimeSpan.FromMinutes(produceData.AmountMax * produceData.GenMinute);

                System.TimeSpan restTime = genMinute - diffTime;

				// Only bread, rune and crystal producers map to a notification id; all others are
				// skipped.
				if( produceData.MaterialId == "rye_bread" )
				{
					pushIndex = 0;
					msgContent = LM.Tr("KEY_BreadPush");
				}
				else if( produceData.MaterialId == "event_rune" )
				{
					pushIndex = 1;
					msgContent = LM.Tr("KEY_RunePush");
				}
				else if( produceData.BuildType == "Crystal" )
				{
					pushIndex = 3;
					msgContent = LM.Tr("KEY_CrystalPush");
				}
				else
				{
					continue;
				}

                System.DateTime fireTime = (System.DateTime.Now + restTime);
                // The check uses the hour at which the reminder would fire.
                if( isNightPush(fireTime) == true )
                {
                    A2X.Log( "밤 Local push 꺼짐!!!!ㅁ!#@#" );
                    continue;
                }


                A2X.Log(pushIndex + " : after minutes " + restTime.TotalMinutes);
                LocalPush.SendNotification(pushIndex, restTime, msgTitle, msgContent);
            }
        }

		int monthSize = 0;
		if( PlayerHeros.Account.month_card != null )
			monthSize = PlayerHeros.Account.month_card.daily_count;

		if( monthSize > 0 )
		{
			System.DateTime time = System.DateTime.Now;
			// The time starts at 22:00 today and moves forward one day before each send, so the
			// first reminder comes tomorrow at 22:00. For example, at 21:00 with daily_count 2,
			// the delays are 25 h and 49 h.
			System.DateTime fireTime = new System.DateTime(time.Year, time.Month, time.Day, 22, 0, 0);
			
			msgContent = LM.Tr("KEY_MothlyPush");

			for( int i = 0; i < monthSize; ++i )
			{
				fireTime = fireTime.AddDays(1);
				LocalPush.SendNotification(100 + i, fireTime - time, msgTitle, msgContent);
			}
		}

		int newbieSize = 0;
		if( PlayerHeros.Account.newbie_card != null )
			newbieSize = PlayerHeros.Account.newbie_card.daily_count;

		if( newbieSize > 0 )
		{
			System.DateTime time = System.DateTime.Now;
			// Same schedule as the monthly card, using ids from 130.
			System.DateTime fireTime = new System.DateTime(time.Year, time.Month, time.Day, 22, 0, 0);
			
			msgContent = LM.Tr("KEY_MothlyPush");

			for( int i = 0; i < newbieSize; ++i )
			{
				fireTime = fireTime.AddDays(1);
				LocalPush.SendNotification(130 + i, fireTime - time, msgTitle, msgContent);
			}
		}

        // Added to next_free_sec in the three draw reminders below; the night check uses
        // next_free_sec with it.
        int secondPay = 18000;

		AccountInfo.FreeGacha gachaInfo = null;

        // Gacha
        gachaInfo = PlayerHeros.Account.GetFreeGachaInfo("Ally");
        // Each draw reminder is sent only when next_free_sec is positive and the delayed time does
        // not fall at night.
        if (gachaInfo != null && gachaInfo.next_free_sec > 0 && isNightPush(gachaInfo.next_free_sec + secondPay) == false)
        {
            LocalPush.SendNotification(201, gachaInfo.next_free_sec + secondPay, msgTitle, LM.Tr("KEY_FreeGachaMsgAlly"));
        }
        gachaInfo = PlayerHeros.Account.GetFreeGachaInfo("Weapon");
        if (gachaInfo != null && gachaInfo.next_free_sec > 0 && isNightPush(gachaInfo.next_free_sec + secondPay) == false)
        {
            LocalPush.SendNotification(202, gachaInfo.next_free_sec + secondPay, msgTitle, LM.Tr("KEY_FreeGachaMsgWeapon"));
        }
        gachaInfo = PlayerHeros.Account.GetFreeGachaInfo("Armor");
        if (gachaInfo != null && gachaInfo.next_free_sec > 0 && isNightPush(gachaInfo.next_free_sec + secondPay) == false)
        {
            LocalPush.SendNotification(203, gachaInfo.next_free_sec + secondPay, msgTitle, LM.Tr("KEY_FreeGachaMsgArmor"));
        }
    }
    
    static bool isNightPush(int nSec)
    {
        if (PopGameOptionLobby.enableNightPush == true)
        {
            return false;
        }

        // Turns the second count into an absolute fire time and reuses the hour check.
        System.TimeSpan restTime = new System.TimeSpan(0, 0, (int)nSec);
        System.DateTime fireTime = (System.DateTime.Now + restTime);

        return isNightPush(fireTime);
    }

    static bool isNightPush(System.DateTime atTime)
    {
        if (PopGameOptionLobby.enableNightPush == true)
        {
            return false;
        }

        // Hours 1 through 5 count as night; the 00:xx hour and 06:00 onward do not.
        if (atTime.Hour > 0 && atTime.Hour <= 5)
        {
            return true;
        }

        return false;
    }
}
