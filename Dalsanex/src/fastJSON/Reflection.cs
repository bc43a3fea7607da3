/*
 * Builds and caches per-type tables of member accessors, used to fill objects from JSON and to
 * write objects out. Getproperties maps lower-case member names to myPropInfo entries holding
 * setter and getter delegates plus type facts, while GetGetters lists readable members for output.
 * Both caches live on the single Instance and are guarded by locks, so each table is built once
 * even with concurrent callers. The returned dictionaries and arrays are shared, so a change made
 * by one caller is seen by all later ones.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace fastJSON
{
    /// <summary>
    /// Member access for FillObject and ToJSON: getter/setter delegates per public field or property,
    /// cached per type.
    /// </summary>
    public sealed class Reflection
    {
        /// <summary>
        /// Returns the target, which for a boxed struct is the box that was changed.
        /// </summary>
        public delegate object GenericSetter(object target, object value);
        public delegate object GenericGetter(object obj);

        public static readonly Reflection Instance = new Reflection();

        /// <summary>
        /// Keyed by full type name, with "#s" appended for static tables, so one type's instance
        /// and static members get separate entries.
        /// </summary>
        private readonly Dictionary<string, Dictionary<string, myPropInfo>> m_PropCache = new Dictionary<string, Dictionary<string, myPropInfo>>();
        private readonly Dictionary<Type, Getters[]> m_GetterCache = new Dictionary<Type, Getters[]>();

        private Reflection()
        {
        }

        /// <summary>
        /// Writable members keyed by lower-case name; with statics, the static members instead of the
        /// instance ones.
        /// </summary>
        internal Dictionary<string, myPropInfo> Getproperties(Type type, bool statics)
        {
            string key = type.FullName + (statics ? "#s" : "");
            lock (m_PropCache)
            {
                Dictionary<string, myPropInfo> sd;
                if (m_PropCache.TryGetValue(key, out sd))
                    return sd;
                sd = new Dictionary<string, myPropInfo>();
                BindingFlags bf = BindingFlags.Public | (statics ? BindingFlags.Static : BindingFlags.Instance);
                foreach (PropertyInfo p in type.GetProperties(bf))
                {
                    // Indexers, read-only properties and properties without a public setter are
                    // skipped, because FillObject could not assign them.
                    if (p.GetIndexParameters().Length > 0 || !p.CanWrite || p.GetSetMethod() == null)
                        continue;
                    // Copied into a local so that each lambda captures its own member rather than
                    // the shared loop variable.
                    PropertyInfo pi = p;
                    myPropInfo d = CreateMyProp(p.PropertyType, p.Name);
                    d.setter = (t, v) => { pi.SetValue(t, v, null); return t; };
                    d.getter = t => pi.GetValue(t, null);
                    // Lower-case keys make lookup case-insensitive. Fields are added after
                    // properties, so a field whose lower-case name matches a property's replaces
                    // it.
                    sd[p.Name.ToLowerInvariant()] = d;
                }
                foreach (FieldInfo f in type.GetFields(bf))
                {
                    // readonly and const fields cannot be assigned, so they are left out.
                    if (f.IsInitOnly || f.IsLiteral)
                        continue;
                    FieldInfo fi = f;
                    myPropInfo d = CreateMyProp(f.FieldType, f.Name);
                    d.setter = (t, v) => { fi.SetValue(t, v); return t; };
                    d.getter = t => fi.GetValue(t);
                    sd[f.Name.ToLowerInvariant()] = d;
                }
                m_PropCache[key] = sd;
                return sd;
            }
        }

        private static myPropInfo CreateMyProp(Type t, string name)
        {
            myPropInfo d = new myPropInfo();
            d.pt = t;
            d.Name = name;
            // Always true, since only settable members reach this point.
            d.CanWrite = true;
            d.IsClass = t.IsClass;
            d.IsValueType = t.IsValueType;
            d.IsGenericType = t.IsGenericType;
            d.GenericTypes = t.IsGenericType ? t.GetGenericArguments() : null;
            d.bt = t.IsArray ? t.GetElementType() : null;
            // True for value types other than primitives, enums and decimal, such as DateTime or a
            // user struct.
            d.IsStruct = t.IsValueType && !t.IsPrimitive && !t.IsEnum && t != typeof(decimal);
            d.Type = t.IsEnum ? myPropInfoType.Enum : t == typeof(string) ? myPropInfoType.String : myPropInfoType.Unknown;
            return d;
        }

        /// <summary>
        /// Readable public instance fields and properties, in declaration order, for writing JSON.
        /// </summary>
        internal Getters[] GetGetters(Type type)
        {
            // Unlike m_PropCache, this cache is keyed by the Type itself and holds only public
            // instance members.
            lock (m_GetterCache)
            {
                Getters[] g;
                if (m_GetterCache.TryGetValue(type, out g))
                    return g;
                List<Getters> list = new List<Getters>();
                foreach (PropertyInfo p in type.GetProperties(BindingFlags.Public | BindingFlags.Instance))
                {
                    if (p.GetIndexParameters().Length > 0 || p.GetGetMethod() == null)
                        continue;
                    PropertyInfo pi = p;
                    list.Add(new Getters { Name = p.Name, lcName = p.Name.ToLowerInvariant(), Getter = o => pi.GetValue(o, null) });
                }
                // Fields come after properties, so written JSON lists properties first.
                foreach (FieldInfo f in type.GetFields(BindingFlags.Public | BindingFlags.Instance))
                {
                    FieldInfo fi = f;
                    list.Add(new Getters { Name = f.Name, lcName = f.Name.ToLowerInvariant(), Getter = o => fi.GetValue(o) });
                }
                g = list.ToArray();
                m_GetterCache[type] = g;
                return g;
            }
        }
    }
}
