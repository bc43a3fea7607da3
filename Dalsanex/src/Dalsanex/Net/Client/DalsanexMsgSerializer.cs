using System;
using System.IO;

namespace Dalsanex.Net.Client
{
	/// <summary>
	/// Protobuf encoding of the Dalsanex.Net.Protobuf messages, through protobuf-net's runtime model.
	/// </summary>
	public class DalsanexMsgSerializer
	{
		public void Serialize(Stream dest, object value)
		{
			ProtoBuf.Meta.RuntimeTypeModel.Default.Serialize(dest, value);
		}

		/// <summary>
		/// Reads into value when given (merging), else into a new instance of type; returns it.
		/// </summary>
		public object Deserialize(Stream source, object value, Type type)
		{
			return ProtoBuf.Meta.RuntimeTypeModel.Default.Deserialize(source, value, type);
		}
	}
}
