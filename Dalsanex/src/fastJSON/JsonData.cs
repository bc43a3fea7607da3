using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

namespace fastJSON
{
    /// <summary>
    /// A parsed JSON object (Data) or array (ListData). Values are string, bool, int (long when it
    /// does not fit), double, null, or a nested JsonData. A new instance is an empty object; Add
    /// without a key turns an empty one into an array.
    /// </summary>
    public class JsonData : IEnumerable
    {
        private Dictionary<string, object> m_Data;
        public List<object> m_ListData;

        public JsonData()
        {
            m_Data = new Dictionary<string, object>();
        }

        public JsonData(List<object> list)
        {
            m_ListData = list;
        }

        /// <summary>
        /// A fresh empty array each time, so adding to it changes no other value.
        /// </summary>
        public static JsonData Empty
        {
            get { return new JsonData(new List<object>()); }
        }

        public Dictionary<string, object> Data
        {
            get { return m_Data; }
        }

        public List<object> ListData
        {
            get { return m_ListData; }
        }

        public int Count
        {
            get { return m_ListData != null ? m_ListData.Count : m_Data.Count; }
        }

        public object this[string key]
        {
            get
            {
                object v = null;
                if (m_Data != null)
                    m_Data.TryGetValue(key, out v);
                return v;
            }
            set { m_Data[key] = value; }
        }

        public object this[int index]
        {
            get { return m_ListData[index]; }
            set { m_ListData[index] = value; }
        }

        /// <summary>
        /// Sets the key, replacing an earlier value.
        /// </summary>
        public void Add(string key, object value)
        {
            m_Data[key] = value;
        }

        public void Add(object value)
        {
            if (m_ListData == null)
            {
                if (m_Data.Count > 0)
                    throw new InvalidOperationException("JsonData is an object, not an array");
                m_ListData = new List<object>();
                m_Data = null;
            }
            m_ListData.Add(value);
        }

        public bool ContainsKey(string key)
        {
            return m_Data != null && m_Data.ContainsKey(key);
        }

        public object GetValue(string key)
        {
            return this[key];
        }

        /// <summary>
        /// The Get methods convert the value; a missing key gives 0, false or null, and a value of
        /// the wrong kind throws (FormatException, InvalidCastException).
        /// </summary>
        public string GetString(string key)
        {
            return (string)JSON.ChangeType(this[key], typeof(string));
        }

        public int GetInt(string key)
        {
            return Convert.ToInt32(this[key], CultureInfo.InvariantCulture);
        }

        public long GetLong(string key)
        {
            return Convert.ToInt64(this[key], CultureInfo.InvariantCulture);
        }

        public float GetFloat(string key)
        {
            return Convert.ToSingle(this[key], CultureInfo.InvariantCulture);
        }

        public bool GetBool(string key)
        {
            return Convert.ToBoolean(this[key], CultureInfo.InvariantCulture);
        }

        public JsonData GetJson(string key)
        {
            return JSON.ToJsonData(this[key]);
        }

        public JsonData GetObject(string key)
        {
            return GetJson(key);
        }

        public JsonData GetArray(string key)
        {
            return GetJson(key);
        }

        /// <summary>
        /// A new T with its public fields and properties set from the keys of this object.
        /// </summary>
        public T ToObject<T>()
        {
            return (T)JSON.ChangeType(this, typeof(T));
        }

        /// <summary>
        /// Sets the public fields and properties of obj whose names match keys (any letter case).
        /// </summary>
        public object FillObject(object obj)
        {
            return JSON.Fill(obj, obj.GetType(), this, false);
        }

        /// <summary>
        /// Sets the public static fields and properties of T.
        /// </summary>
        public void FillObject<T>()
        {
            JSON.Fill(null, typeof(T), this, true);
        }

        /// <summary>
        /// The items of an array, or the values of an object.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            return m_ListData != null ? (IEnumerator)m_ListData.GetEnumerator() : m_Data.Values.GetEnumerator();
        }

        /// <summary>
        /// Compact JSON, non-ASCII characters escaped as \uXXXX.
        /// </summary>
        public override string ToString()
        {
            return JSON.ToJSON(this, true);
        }
    }
}
