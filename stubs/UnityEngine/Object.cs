// Stand-in for Unity's Object (UnityEngine): names, identity, Instantiate (a copy of the tree), Destroy, Find.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		static int s_NextId;
		int m_InstanceID = ++s_NextId;
		internal bool m_Destroyed;
		string m_Name = string.Empty;

		public virtual string name { get { return m_Name; } set { m_Name = value; } }
		public HideFlags hideFlags { get; set; }
		public override string ToString() { return IsNull(this) ? "null" : name + " (" + GetType().FullName + ")"; }

		internal static bool IsNull(Object o) { return (object)o == null || o.m_Destroyed; }
		public static implicit operator bool(Object o) { return !IsNull(o); }
		public static bool operator ==(Object a, Object b)
		{
			bool an = IsNull(a), bn = IsNull(b);
			if (an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public override bool Equals(object other) { return other is Object o ? this == o : (other == null && IsNull(this)); }
		public override int GetHashCode() { return m_InstanceID; }

		// ---- Instantiate ----
		public static T Instantiate<T>(T original) where T : Object { return (T)Clone(original, null, false, null, null); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Clone(original, null, false, position, rotation); }

		static Object Clone(Object original, Transform parent, bool worldStays, Vector3? position, Quaternion? rotation)
		{
			if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject srcGo = original as GameObject ?? (original as Component)?.gameObject;
			if (srcGo == null)
			{
				// A copy that is not a GameObject is shallow here, so arrays and a material's
				// property table stay shared with the original, while Unity copies the serialized
				// data.
				Object copy = (Object)original.MemberwiseClone();
				copy.m_InstanceID = ++s_NextId;
				copy.name = original.name + "(Clone)";
				return copy;
			}
			var map = new Dictionary<Object, Object>();
			GameObject root = CloneTree(srcGo, map);
			root.name = srcGo.name + "(Clone)";
			Transform st = srcGo.transform, rt = root.transform;
			if (parent != null && !worldStays)
			{
				rt.SetParent(parent, false);
			}
			else
			{
				rt.localPosition = st.position; rt.localRotation = st.rotation;
				if (parent != null) rt.SetParent(parent, true);
			}
			if (position.HasValue) rt.position = position.Value;
			if (rotation.HasValue) rt.rotation = rotation.Value;
			foreach (var pair in map)
				if (pair.Key is Component sc && !(sc is Transform)) CopyFields(sc, (Component)pair.Value, map);
			UnityHost.AwakeTree(root);
			return original is GameObject ? root : map[original];
		}

		static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
		{
			var dst = new GameObject(src.name, true);
			map[src] = dst;
			dst.tag = src.tag; dst.layer = src.layer; dst.m_ActiveSelf = src.m_ActiveSelf; dst.m_Blank = src.m_Blank; dst.m_Wired = src.m_Wired; dst.m_Script = src.m_Script;
			Transform st = src.transform, dt = dst.transform;
			map[st] = dt;
			dt.localPosition = st.localPosition; dt.localRotation = st.localRotation; dt.localScale = st.localScale;
			foreach (Component c in src.m_Components)
			{
				if (c is Transform) continue;
				Component n = dst.AttachComponent(c.GetType());
				map[c] = n;
				if (c is Behaviour b) ((Behaviour)n).m_Enabled = b.m_Enabled;
				if (c is Animation a) foreach (AnimationState st2 in a) ((Animation)n).AddClip(st2.clip, st2.name);	// named clips stay
			}
			for (int i = 0; i < st.childCount; i++)
			{
				GameObject child = CloneTree(st.GetChild(i).gameObject, map);
				child.transform.AttachTo(dt);
			}
			return dst;
		}

		// Copies what Unity would keep of a component: public fields and [SerializeField] ones.
		static void CopyFields(object src, object dst, Dictionary<Object, Object> map)
		{
			for (Type t = src.GetType(); t != null && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (!IsSerialized(f)) continue;
					object v = f.GetValue(src);
					if (TryCopyValue(v, f.FieldType, map, 0, out object nv)) f.SetValue(dst, nv);
				}
			}
		}

		static bool IsSerialized(FieldInfo f)
		{
			if (f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false)) return false;
			return f.IsPublic || f.IsDefined(typeof(SerializeField), true);
		}

		static bool TryCopyValue(object v, Type type, Dictionary<Object, Object> map, int depth, out object result)
		{
			result = v;
			if (v == null || type.IsPrimitive || type.IsEnum || v is string || type.IsValueType) return true;
			if (v is Object o) { if (map.TryGetValue(o, out Object m)) result = m; return true; }
			// The same delegate is kept on the copy here, while Unity, which does not serialize
			// delegates, leaves such a field as the new component's initializer set it.
			if (v is Delegate) return true;
			// Nesting deeper than this is not copied here: an array slot keeps its default, a list
			// item becomes null and a field keeps its initial value, while Unity's serializer goes
			// down ten levels.
			if (depth > 6) return false;
			if (v is Array arr)
			{
				Type et = type.GetElementType() ?? typeof(object);
				Array na = Array.CreateInstance(et, arr.Length);
				for (int i = 0; i < arr.Length; i++)
					if (TryCopyValue(arr.GetValue(i), et, map, depth + 1, out object e)) na.SetValue(e, i);
				result = na; return true;
			}
			Type vt = v.GetType();
			if (vt.IsGenericType && vt.GetGenericTypeDefinition() == typeof(List<>))
			{
				Type et = vt.GetGenericArguments()[0];
				var nl = (IList)Activator.CreateInstance(vt);
				foreach (object item in (IList)v)
					nl.Add(TryCopyValue(item, et, map, depth + 1, out object e) ? e : null);
				result = nl; return true;
			}
			if (vt.IsClass && vt.IsDefined(typeof(SerializableAttribute), false))
			{
				object n = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(vt);
				ConstructorInfo ctor = vt.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
				if (ctor != null) ctor.Invoke(n, null);
				for (Type t = vt; t != null && t != typeof(object); t = t.BaseType)
					foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if (IsSerialized(f) && TryCopyValue(f.GetValue(v), f.FieldType, map, depth + 1, out object e)) f.SetValue(n, e);
				result = n; return true;
			}
			return false;
		}

		// ---- Destroy ----
		public static void Destroy(Object obj) { Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t) { if (!IsNull(obj)) UnityHost.QueueDestroy(obj, t); }
		public static void DestroyImmediate(Object obj) { if (!IsNull(obj)) UnityHost.DestroyNow(obj); }
		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			if (go != null) go.transform.root.gameObject.m_Kept = true;
		}

		// ---- Find ----
		public static Object FindObjectOfType(Type type)
		{
			foreach (Object o in UnityHost.AllOfType(type, false)) return o;
			return null;
		}
		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
		public static T[] FindObjectsOfType<T>() where T : Object
		{
			var list = new List<T>();
			foreach (Object o in UnityHost.AllOfType(typeof(T), false)) list.Add((T)o);
			return list.ToArray();
		}
	}
}
