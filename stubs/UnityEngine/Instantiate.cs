// Stands in for Object.Instantiate: deep copy of a hierarchy with serialized fields, remapping references into the copy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	static class Cloner
	{
		static readonly Assembly engine = typeof(Object).Assembly;
		static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

		/// <summary>
		/// Nested containers such as jagged arrays or List&lt;List&lt;T&gt;&gt; pass this check and
		/// get copied in this stub, whereas Unity does not serialize nested containers, so its
		/// clone leaves them unset.
		/// </summary>
		internal static Object Clone(Object original, Transform parent, bool world, Vector3 pos, Quaternion rot)
		{
			if ((object)original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject src = original as GameObject ?? ((Component)original).gameObject;
			var map = new Dictionary<Object, Object>();
			GameObject root = Tree(src, map);
			root.name = src.name + "(Clone)";
			foreach (var kv in map)
				if (kv.Key is Component c && !(c is Transform))
				{
					if (c is Behaviour b) ((Behaviour)kv.Value).enabledFlag = b.enabledFlag;
					CopyFields(c, kv.Value, map, 0);
				}
			Transform t = root.transform;
			if (parent != null) { t._parent = parent; parent.children.Add(t); }
			if (world) { t.position = pos; t.rotation = rot; }
			if (!ConsoleEngine.building && root.activeInHierarchy) ConsoleEngine.Activate(root);
			return map[original];
		}

		static GameObject Tree(GameObject src, Dictionary<Object, Object> map)
		{
			var g = new GameObject(src.name) { tag = src.tag };
			g.activeSelfFlag = src.activeSelfFlag;
			map[src] = g;
			Transform st = src.transform, gt = g.transform;
			map[st] = gt;
			gt.lp = st.lp; gt.lr = st.lr; gt.ls = st.ls;
			if (st is RectTransform sr && gt is RectTransform gr) { gr.sizeDelta = sr.sizeDelta; gr.offsetMin = sr.offsetMin; gr.offsetMax = sr.offsetMax; gr.anchoredPosition = sr.anchoredPosition; }
			foreach (Component c in src.components)
				if (!(c is Transform))
				{
					Component n = (Component)Activator.CreateInstance(c.GetType(), true);
					g.Attach(n);
					map[c] = n;
				}
			foreach (Transform ch in st.children)
			{
				GameObject cg = Tree(ch.go, map);
				cg.transform._parent = gt;
				gt.children.Add(cg.transform);
			}
			return g;
		}

		static bool Stop(Type t) { return t == null || t == typeof(object) || t == typeof(MonoBehaviour) || t == typeof(Behaviour) || t == typeof(Component) || t == typeof(Object); }

		// Engine types keep all their state; script types keep what Unity serializes.
		static FieldInfo[] Fields(Type type)
		{
			if (fieldCache.TryGetValue(type, out var fs)) return fs;
			var l = new List<FieldInfo>();
			for (Type t = type; !Stop(t); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (t.Assembly == engine ? !Has(f)
						: (f.IsDefined(typeof(SerializeField)) || (f.IsPublic && !Has(f))) && !f.IsInitOnly && Serializable(f.FieldType))
						l.Add(f);
			return fieldCache[type] = l.ToArray();
		}

		static bool Has(FieldInfo f) { return f.IsDefined(typeof(NonSerializedAttribute), false); }
		static bool Serializable(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
			if (t.IsArray) return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
			if (t.Assembly == engine) return !t.IsInterface;
			return t.IsDefined(typeof(SerializableAttribute), false) && t.Assembly != typeof(object).Assembly && !t.IsAbstract && !t.IsGenericType;
		}

		static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth)
		{
			foreach (FieldInfo f in Fields(src.GetType())) f.SetValue(dst, Copy(f.GetValue(src), map, depth));
		}

		static object Copy(object v, Dictionary<Object, Object> map, int depth)
		{
			// A null field of a serializable class type stays null in the copy here; Unity's clone
			// gives such a field a fresh instance.
			if (v == null || v is string) return v;
			if (v is Object o) return map.TryGetValue(o, out Object n) ? n : o;
			if (v is Delegate d) return Remap(d, map);
			Type t = v.GetType();
			if (t.IsValueType || depth > 10) return v;
			if (v is Array a)
			{
				Array r = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) r.SetValue(Copy(a.GetValue(i), map, depth + 1), i);
				return r;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList r = (IList)Activator.CreateInstance(t);
				foreach (object e in (IList)v) r.Add(Copy(e, map, depth + 1));
				return r;
			}
			if (t.Assembly != engine && v is ICollection) { try { return Activator.CreateInstance(t, v); } catch (Exception) { return v; } }
			if (t.Assembly != engine && !(t.IsDefined(typeof(SerializableAttribute), false) && t.Assembly != typeof(object).Assembly)) return v;
			object c = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
				? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
			CopyFields(v, c, map, depth + 1);
			return c;
		}

		static Delegate Remap(Delegate d, Dictionary<Object, Object> map)
		{
			Delegate[] parts = d.GetInvocationList();
			if (parts.Length > 1) { Delegate r = null; foreach (Delegate p in parts) r = Delegate.Combine(r, Remap(p, map)); return r; }
			object target = Target(d.Target, map, 0);
			return target == d.Target ? d : Delegate.CreateDelegate(d.GetType(), target, d.Method);
		}

		// A lambda's captured objects from the copied hierarchy are swapped for their copies.
		static object Target(object t, Dictionary<Object, Object> map, int depth)
		{
			if (t is Object o) return map.TryGetValue(o, out Object n) ? n : o;
			if (t == null || depth > 3 || !t.GetType().IsDefined(typeof(CompilerGeneratedAttribute), false)) return t;
			object c = RuntimeHelpers.GetUninitializedObject(t.GetType());
			bool changed = false;
			foreach (FieldInfo f in t.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
			{
				object v = f.GetValue(t), nv = v is Delegate d ? Remap(d, map) : Target(v, map, depth + 1);
				f.SetValue(c, nv);
				changed |= nv != v;
			}
			return changed ? c : t;
		}
	}
}
