/*
 * Maps enum values to other forms: body parts to lowercase name strings, and client message types
 * to service types.
 */
using System;

namespace Dalsanex.Net.Constants
{
    public static class EnumExtensions
    {
        public static string ToBodyPart(this BodyParts parts)
        {
            switch (parts)
            {
                // The five armor slots get a prefix, so Helmet gives "armor_helmet"; any other
                // part gives only its lowercase name.
                case BodyParts.Foot:
                case BodyParts.Hand:
                case BodyParts.Pants:
                case BodyParts.Body:
                case BodyParts.Helmet:
                    return string.Format("armor_{0}", parts.ToString().ToLower());
                default:
                    return parts.ToString().ToLower();
            }
        }

        public static ServiceTypes ToServiceType(this Dalsanex.Net.Client.DALSANEX_MESSAGE_TYPES type)
        {
            switch (type)
            {
                case Dalsanex.Net.Client.DALSANEX_MESSAGE_TYPES.CHANNEL_PACKET: return ServiceTypes.SERVICE_TYPE_CHANNEL;
                case Dalsanex.Net.Client.DALSANEX_MESSAGE_TYPES.BATTLE_PACKET: return ServiceTypes.SERVICE_TYPE_BATTLE;
                case Dalsanex.Net.Client.DALSANEX_MESSAGE_TYPES.PARTY_PACKET: return ServiceTypes.SERVICE_TYPE_PARTY;
                // Any other message type, including undefined values, maps to SERVICE_TYPE_NONE.
                default: return ServiceTypes.SERVICE_TYPE_NONE;
            }
        }
    }
}
