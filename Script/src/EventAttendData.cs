/*
 * Row types of the attendance event table: an event has a title, an NPC and cards, and each card
 * has a Step and its rewards. EventAttendData is the table built from these rows.
 */
using System ;
using System.Collections.Generic ;

//
//	Attendance events: cards of daily rewards
//
public class EventAttendInfo : GameInfo
{
	public class Card
	{
		public class Reward
		{
			public int		Daily ;
			public string	Type ;
			public string	SubType ;
			public string	Id ;
			public int		Amount ;
			public string	DisplayName ;
		}

		public int		Step ;
		public List<Reward> Rewards = new List<Reward> () ;
	}

	public string	Title ;
	public string	Desc ;
	public string	NPCId ;
	public List<Card> Cards = new List<Card> () ;
}

public class EventAttendData : GameData_EX<EventAttendData, EventAttendInfo>
{
}
