/*
 * Declares a record of reflected data for one member (its types, setter and getter delegates, name
 * and flags) and the enum that tags its kind of value.
 */
using System.Collections.Generic;
using System;

namespace fastJSON
{
    internal struct myPropInfo
    {
        public Type pt;
        public Type bt;
        public Reflection.GenericSetter setter;
        public Reflection.GenericGetter getter;
        /// <summary>
        /// Holds one myPropInfoType category for this member.
        /// </summary>
        public myPropInfoType Type;
        public string Name;
        public bool CanWrite;
        public bool IsClass;
        public bool IsValueType;
        public bool IsGenericType;
        public Type[] GenericTypes;
        public Type changeType;
        public bool IsStruct;
    }

    /// <summary>
    /// Value kinds, from primitives through collections and data tables, ending with Custom and
    /// Unknown.
    /// </summary>
    internal enum myPropInfoType
    {
        Int,
        Long,
        Float,
        String,
        Bool,
        DateTime,
        Enum,
        Guid,
        Array,
        ByteArray,
        Dictionary,
        StringKeyDictionary,
        NameValue,
        StringDictionary,
        Hashtable,
        DataSet,
        DataTable,
        Custom,
        Unknown,
    }
}
