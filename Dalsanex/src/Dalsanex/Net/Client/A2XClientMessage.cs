using System;

using Dalsanex.Net.Constants;

using Lidgren.Network;
using fastJSON;

namespace Dalsanex.Net.Client
{
	/// <summary>
	/// 서버로 송수신되는 패킷의 바디에는 JSON 객체 또는 ProtoBuf 객체가 들어갈 수 있음.
	/// JSON 객체로 들어갈 때는 자유로운 데이터 형식을 가질 수 있어 객체를 자동화 하지 않고 
	/// Send, Receive 시점에 Encoding 형식과 Encoding 대상이 될 객체를 전달해 주어야 함.
	/// </summary>
	public class A2XClientMessage
	{
		private JsonData m_JsonData;

		private static int s_SequenceNumber = 1; // Sequence number 0 은 사용하지 않음. 초기값은 1. 

		public PacketIds PacketId
		{
			get; set;
		}

		public int ReturnCode {
			get; set;
		}

		public JsonData Data
		{
			get { return m_JsonData; }
		}

		public object Body
		{
			get; set;
		}

		public PacketEncoding Encoding
		{
			get; private set;
		}

		public int SequenceNumber
		{
			get; private set;
		}

		public bool IsEncodingJson()
		{
			return this.Encoding == PacketEncoding.Json;
		}


		public bool IsEncodingProtobuf()
		{
			return this.Encoding == PacketEncoding.Protobuf;
		}

		/// <summary>
		/// Returns the current value, then increments it. Numbers are only handed out in Parse, so
		/// only messages built by FromPacket get one.
		/// </summary>
		private static int NextSequenceNumber()
		{
			return s_SequenceNumber++;
		}

		/// <summary>
		/// Encoding stays None and SequenceNumber stays 0 until Parse runs.
		/// </summary>
		public A2XClientMessage(PacketIds id, object obj)
		{
			PacketId = id;
			Body = obj;
			Encoding = PacketEncoding.None;
			ReturnCode = 1; // send 패킷시에는 무조건 1 입니다. (자바/자바스크립트는 0 이 들어와서 스트림으로 처음 파싱하는 여기서 파싱 후 할당해주는 것입니다.)
		}

		private void Parse()
		{
			// Matches on the simple type name only. A null Body throws here.
			if (Body.GetType().Name == typeof(JsonData).Name)  // JSON 인코딩
			{
				this.Encoding = PacketEncoding.Json;
				m_JsonData = Body as JsonData;
				// ReturnCode 를 JSON 에서 파싱해서 저장함.
				if (m_JsonData.ContainsKey("rcode"))
				{
					// rcode replaces the default of 1 only when the key is present.
					ReturnCode = m_JsonData.GetInt("rcode");
				}
			}
			else // Protobuf 인코딩 : 패킷타입에 따라 typeof 명령을 통하여 체크 필요
			{
				// Anything that is not JsonData is marked Protobuf, including the raw byte array
				// FromPacket passes in.
				this.Encoding = PacketEncoding.Protobuf;
			}

			SequenceNumber = NextSequenceNumber();
		}

		public bool HasKey(string key)
		{
			// These getters use m_JsonData, which is set only on the JSON path. On Protobuf
			// messages they throw NullReferenceException.
			return m_JsonData.ContainsKey(key);
		}

		public object GetValue(string key)
		{
			return m_JsonData.GetValue(key);
		}

		public string GetString(string key)
		{
			return m_JsonData.GetString(key);
		}

		public int GetInt(string key)
		{
			return m_JsonData.GetInt(key);
		}

		public float GetFloat(string key)
		{
			return m_JsonData.GetFloat(key);
		}

		public JsonData GetArray(string key)
		{
			return m_JsonData.GetArray(key);
		}

		public JsonData GetObject(string key)
		{
			return m_JsonData.GetJson(key);
		}

		public JsonData GetJson(string key)
		{
			return m_JsonData.GetJson(key);
		}

		public override string ToString()
		{
			if (this.Encoding == PacketEncoding.Protobuf)
			{
				return this.Encoding.ToString();
			}
			else if (this.Encoding == PacketEncoding.Json)
			{
				return JSON.Beautify(m_JsonData.ToString());
			}
			else
			{
				return "Unknown";
			}
		}

		public static A2XClientMessage FromPacket(DalsanexPacket pkt)
		{
			// Unknown packet ids yield null instead of throwing, so callers must check for null.
			if (!Enum.IsDefined(typeof(PacketIds), pkt.PacketId))
			{
				return null;
			}

			A2XClientMessage payload = null;
			PacketIds type = (PacketIds)pkt.PacketId;

			// The Protobuf flag is tested first, so it wins if both bits are set. A packet with
			// neither bit set returns null.
			if (pkt.IsEncodingProtobuf())
			{
				// The Protobuf payload is kept as raw bytes; no typed decoding happens here.
				payload = new A2XClientMessage(type, pkt.PacketData.PeekBytes(pkt.PacketHeader.PayloadNumBytes));
			}
			else if (pkt.IsEncodingJson())
			{

				string rjsonstr = System.Text.Encoding.UTF8.GetString(pkt.PacketData.PeekBytes(pkt.PacketHeader.PayloadNumBytes));
				JsonData jdata = JsonUtil.DalsanexNetDeserialize(rjsonstr);
				payload = new A2XClientMessage(type, jdata);
			}
			else
			{
				return null;
			}

			payload.Parse();
			return payload;
		}

	}
}
