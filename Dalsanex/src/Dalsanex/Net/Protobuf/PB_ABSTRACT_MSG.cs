namespace Dalsanex.Net.Protobuf
{
    using ProtoBuf;
    using System.Linq;
    using System.Reflection;

    /// <summary>
    /// Base of the real-time messages carried as protobuf. Each message names its subclasses here
    /// and in its own ProtoInclude list, so a derived reply (ZSP_x) keeps the fields of its request
    /// (ZP_x).
    /// </summary>
    [ProtoContract]
    [ProtoInclude(100, typeof(PB_REQ_MOVE))]
    [ProtoInclude(102, typeof(ZP_BASIC_ATTACK))]
    [ProtoInclude(103, typeof(ZP_CAST_SKILL))]
    [ProtoInclude(104, typeof(ZP_CAST_TEAM_SKILL))]
    [ProtoInclude(105, typeof(ZP_CHAT_EVENT))]
    [ProtoInclude(106, typeof(ZP_QUEST_NPC_HELLO))]
    [ProtoInclude(107, typeof(ZSP_UPDATE_FIELDS))]
    public abstract class PB_ABSTRACT_MSG
    {
        /// <summary>
        /// Readable form for the packet log: the type name and each public property.
        /// </summary>
        public override string ToString()
        {
            var props = GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Select(p => p.Name + "=" + Format(p.GetValue(this, null)));
            return GetType().Name + " { " + string.Join(", ", props) + " }";
        }

        static string Format(object value)
        {
            var list = value as System.Collections.IEnumerable;
            if (list != null && !(value is string))
                return "[" + string.Join(", ", list.Cast<object>().Select(Format)) + "]";
            return value == null ? "null" : value.ToString();
        }
    }
}
