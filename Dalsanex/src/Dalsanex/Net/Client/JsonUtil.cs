/*
 * Reads typed values from a fastJSON object without throwing, and provides the string conversions
 * that LoopbackSendMsg uses. Each TryGet first sets its out value to a default: 0, 0f, an empty
 * string, null or false. It returns false and keeps that default when json is null, the key is
 * missing or the getter throws a SystemException; other exceptions still propagate.
 */
using System;
using System.Text;

namespace Dalsanex.Net.Client
{
    public static class JsonUtil
    {
        /// <summary>
        /// E.g. json without key "n" gives false and val 0; with "n" present and GetInt succeeding,
        /// it gives true and that value.
        /// </summary>
        public static bool TryGetInt(fastJSON.JsonData json, String key, out int val)
        {
            val = 0;

            if (json == null)
                return false;

            if (!json.ContainsKey(key))
                return false;

            try
            {
                val = json.GetInt(key);
                return true;
            }
            catch (System.SystemException )
            {
                // The assignment above did not complete, so val still holds the default set on
                // entry.
                return false;
            }
        }

        public static bool TryGetLong(fastJSON.JsonData json, String key, out long val)
        {
            val = 0;

            if (json == null)
                return false;

            if (!json.ContainsKey(key))
                return false;

            try
            {
                val = json.GetLong(key);
                return true;
            }
            catch (System.SystemException )
            {
                return false;
            }
        }

        public static bool TryGetFloat(fastJSON.JsonData json, String key, out float val)
        {
            val = 0.0f;

            if (json == null)
                return false;

            if (!json.ContainsKey(key))
                return false;

            try
            {
                val = json.GetFloat(key);
                return true;
            }
            catch (System.SystemException )
            {
                return false;
            }
        }

        public static bool TryGetString(fastJSON.JsonData json, String key, out String val)
        {
            val = "";

            if (json == null)
                return false;

            if (!json.ContainsKey(key))
                return false;

            try
            {
                val = json.GetString(key);
                return true;
            }
            catch (System.SystemException )
            {
                return false;
            }
        }

        public static bool TryGetJson(fastJSON.JsonData json, String key, out fastJSON.JsonData val)
        {
            val = null;

            if (json == null)
                return false;

            if (!json.ContainsKey(key))
                return false;

            try
            {
                val = json.GetJson(key);
                return true;
            }
            catch (System.SystemException )
            {
                return false;
            }
        }

        public static bool TryGetBool(fastJSON.JsonData json, String key, out bool val)
        {
            val = false;

            if (json == null)
                return false;

            if (!json.ContainsKey(key))
                return false;

            try
            {
                val = json.GetBool(key);
                return true;
            }
            catch (System.SystemException )
            {
                return false;
            }
        }

        /// <summary>
        /// Plain JsonData.ToString; LoopbackSendMsg builds its payload from this string.
        /// </summary>
        public static string DalsanexNetSerialize(fastJSON.JsonData json)
        {
            var str = json.ToString();
            return str;
        }

        /// <summary>
        /// Plain JSON.Parse; whatever it throws on bad input passes to the caller.
        /// </summary>
        public static fastJSON.JsonData DalsanexNetDeserialize(string ar)
        {
            var json = fastJSON.JSON.Parse(ar);
            return json;
        }
    }
}
