// Stands in for UnityEngine.Transform and RectTransform (hierarchy and pose; scale is treated per axis).
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component
	{
		internal Transform _parent;
		internal readonly List<Transform> children = new List<Transform>();
		internal Vector3 lp, ls = Vector3.one;
		internal Quaternion lr = Quaternion.identity;

		public Vector3 localPosition { get { return lp; } set { lp = value; } }
		public Quaternion localRotation { get { return lr; } set { lr = value; } }
		public Vector3 localScale { get { return ls; } set { ls = value; } }
		public Transform parent { get { return _parent; } set { SetParent(value); } }
		public Transform root { get { Transform t = this; while (t._parent != null) t = t._parent; return t; } }
		public int childCount { get { return children.Count; } }
		public Transform GetChild(int index) { return children[index]; }

		public Vector3 position
		{
			get { return _parent == null ? lp : _parent.TransformPoint(lp); }
			set { lp = _parent == null ? value : _parent.InverseTransformPoint(value); }
		}
		public Quaternion rotation
		{
			get { return _parent == null ? lr : _parent.rotation * lr; }
			set { lr = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value; }
		}
		public Vector3 lossyScale { get { return _parent == null ? ls : Vector3.Scale(_parent.lossyScale, ls); } }
		public Vector3 up { get { return rotation * Vector3.up; } }
		public Vector3 right { get { return rotation * Vector3.right; } }
		public Vector3 forward { get { return rotation * Vector3.forward; } }

		public Vector3 TransformPoint(Vector3 p) { return position + rotation * Vector3.Scale(lossyScale, p); }
		public Vector3 InverseTransformPoint(Vector3 p) { return Div(Quaternion.Inverse(rotation) * (p - position), lossyScale); }
		static Vector3 Div(Vector3 a, Vector3 b) { return new Vector3(b.x == 0 ? 0 : a.x / b.x, b.y == 0 ? 0 : a.y / b.y, b.z == 0 ? 0 : a.z / b.z); }

		public void SetParent(Transform parent) { SetParent(parent, true); }
		public void SetParent(Transform p, bool worldPositionStays)
		{
			if ((object)p == _parent) return;
			Vector3 wp = position, wl = lossyScale;
			Quaternion wr = rotation;
			bool was = go.activeInHierarchy;
			_parent?.children.Remove(this);
			_parent = p;
			p?.children.Add(this);
			if (worldPositionStays)
			{
				position = wp; rotation = wr;
				ls = p == null ? wl : Div(wl, p.lossyScale);
			}
			if (ConsoleEngine.building || go.destroyed) return;
			bool now = go.activeInHierarchy;
			if (now && !was) ConsoleEngine.Activate(go);
			else if (was && !now) ConsoleEngine.Deactivate(go);
		}
	}

	public sealed class RectTransform : Transform
	{
		/// <summary>
		/// These are plain stored values with no effect on position or layout, unlike Unity, where
		/// anchoredPosition and the offsets move the rectangle.
		/// </summary>
		public Vector2 sizeDelta { get; set; }
		public Vector2 offsetMin { get; set; }
		public Vector2 offsetMax { get; set; }
		public Vector2 anchoredPosition { get; set; }

		/// <summary>
		/// Corners are placed around the position by sizeDelta alone, ignoring pivot and anchors,
		/// which Unity's rect takes into account.
		/// </summary>
		public void GetWorldCorners(Vector3[] fourCornersArray)
		{
			Vector3 s = lossyScale, p = position;
			Quaternion r = rotation;
			float hx = sizeDelta.x * s.x / 2, hy = sizeDelta.y * s.y / 2;
			fourCornersArray[0] = p + r * new Vector3(-hx, -hy, 0);
			fourCornersArray[1] = p + r * new Vector3(-hx, hy, 0);
			fourCornersArray[2] = p + r * new Vector3(hx, hy, 0);
			fourCornersArray[3] = p + r * new Vector3(hx, -hy, 0);
		}
	}
}
