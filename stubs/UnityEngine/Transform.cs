// Stand-in for the Unity engine: Transform hierarchy and RectTransform (UI objects, screen pixels).
using System.Collections.Generic;

namespace UnityEngine
{
    public enum Space { World, Self }

    public class Transform : Component
    {
        internal Transform _parent;
        internal readonly List<Transform> children = new List<Transform>();
        internal Vector3 lp;
        internal Quaternion lr = Quaternion.identity;
        internal Vector3 ls = Vector3.one;

        public Vector3 localPosition { get => lp; set => lp = value; }
        public Quaternion localRotation { get => lr; set => lr = value.normalized; }
        public Vector3 localScale { get => ls; set => ls = value; }

        public Vector3 position
        {
            get => (object)_parent == null ? lp : _parent.TransformPoint(lp);
            set => lp = (object)_parent == null ? value : _parent.InverseTransformPoint(value);
        }
        public Quaternion rotation
        {
            get => (object)_parent == null ? lr : _parent.rotation * lr;
            set => lr = ((object)_parent == null ? value : Quaternion.Inverse(_parent.rotation) * value).normalized;
        }
        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 lossyScale => (object)_parent == null ? ls : Vector3.Scale(_parent.lossyScale, ls);
        public Vector3 forward { get => rotation * Vector3.forward; set => rotation = Quaternion.LookRotation(value); }
        public Vector3 right => rotation * Vector3.right;
        public Vector3 up => rotation * Vector3.up;

        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 v = lp + lr * Vector3.Scale(ls, p);
            return (object)_parent == null ? v : _parent.TransformPoint(v);
        }
        public Vector3 InverseTransformPoint(Vector3 w)
        {
            Vector3 v = (object)_parent == null ? w : _parent.InverseTransformPoint(w);
            return Div(Quaternion.Inverse(lr) * (v - lp), ls);
        }
        static Vector3 Div(Vector3 a, Vector3 s) => new Vector3(s.x != 0 ? a.x / s.x : 0, s.y != 0 ? a.y / s.y : 0, s.z != 0 ? a.z / s.z : 0);

        public Transform parent { get => _parent; set => SetParent(value, true); }
        public Transform root { get { var t = this; while ((object)t._parent != null) t = t._parent; return t; } }
        public int childCount => children.Count;
        public Transform GetChild(int index)
        {
            if (index < 0 || index >= children.Count) throw new UnityException("Transform child out of bounds");
            return children[index];
        }
        public bool IsChildOf(Transform p) { for (var t = this; (object)t != null; t = t._parent) if (ReferenceEquals(t, p)) return true; return false; }

        public void SetParent(Transform p) => SetParent(p, true);
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (ReferenceEquals(p, _parent)) return;
            if ((object)p != null && p.IsChildOf(this)) { Debug.LogError("Cannot parent a transform under itself."); return; }
            bool was = gameObject.activeInHierarchy;
            Vector3 wp = position, ws = lossyScale; Quaternion wr = rotation;
            var sd = Engine.SceneOf(gameObject);
            if ((object)_parent != null) _parent.children.Remove(this);
            _parent = p;
            if ((object)p != null) p.children.Add(this); else gameObject.sceneData = sd;
            if (worldPositionStays)
            {
                position = wp; rotation = wr;
                ls = (object)p == null ? ws : Div(ws, p.lossyScale);
            }
            if (was != gameObject.activeInHierarchy) Engine.Refresh(gameObject);
        }
        internal void Attach(Transform p) { _parent = p; p.children.Add(this); }

        public void Rotate(Vector3 axis, float angle) => Rotate(axis, angle, Space.Self);
        public void Rotate(Vector3 axis, float angle, Space relativeTo) => Turn(Quaternion.AngleAxis(angle, axis), relativeTo);
        void Turn(Quaternion q, Space s) { if (s == Space.Self) localRotation = lr * q; else rotation = q * rotation; }
        public void LookAt(Vector3 worldPosition) => LookAt(worldPosition, Vector3.up);
        public void LookAt(Vector3 worldPosition, Vector3 worldUp)
        {
            Vector3 d = worldPosition - position;
            if (d.sqrMagnitude > 1e-12f) rotation = Quaternion.LookRotation(d, worldUp);
        }

        internal static RectTransform MakeRect(GameObject go)
        {
            var old = go._transform;
            var r = new RectTransform { lp = old.lp, lr = old.lr, ls = old.ls, _parent = old._parent };
            r.gameObject = go;
            if ((object)old._parent != null) old._parent.children[old._parent.children.IndexOf(old)] = r;
            foreach (var c in old.children) { c._parent = r; r.children.Add(c); }
            go.components[go.components.IndexOf(old)] = r;
            go._transform = r;
            old.destroyed = true;
            return r;
        }
    }

    /// <summary>
    /// A UI object's transform. The pivot is the centre unless set; position is in screen pixels
    /// (screen-space overlay); the size is sizeDelta.
    /// </summary>
    public class RectTransform : Transform
    {
        public Vector2 sizeDelta { get; set; } = new Vector2(100, 100);
        public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
        /// <summary>
        /// The rectangle comes from sizeDelta and pivot alone; in Unity, anchors that differ
        /// (anchorMin not equal to anchorMax) also add the parent's size times the anchor span,
        /// which this stub ignores.
        /// </summary>
        public Rect rect => new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y);

        // Offset of the anchor reference point from the parent's pivot, in the parent's units.
        Vector2 AnchorRef()
        {
            if (!(_parent is RectTransform p)) return Vector2.zero;
            float ax = anchorMin.x + (anchorMax.x - anchorMin.x) * pivot.x, ay = anchorMin.y + (anchorMax.y - anchorMin.y) * pivot.y;
            // The parent's sizeDelta stands in for the parent's size, so this offset matches Unity
            // only while the parent's own anchors are not stretched.
            return new Vector2((ax - p.pivot.x) * p.sizeDelta.x, (ay - p.pivot.y) * p.sizeDelta.y);
        }
        public Vector2 anchoredPosition
        {
            get { var r = AnchorRef(); return new Vector2(lp.x - r.x, lp.y - r.y); }
            set { var r = AnchorRef(); lp = new Vector3(value.x + r.x, value.y + r.y, lp.z); }
        }

        /// <summary>Bottom-left, top-left, top-right, bottom-right in world (screen) space.</summary>
        public void GetWorldCorners(Vector3[] fourCornersArray)
        {
            Rect r = rect;
            fourCornersArray[0] = TransformPoint(new Vector3(r.xMin, r.yMin, 0));
            fourCornersArray[1] = TransformPoint(new Vector3(r.xMin, r.yMax, 0));
            fourCornersArray[2] = TransformPoint(new Vector3(r.xMax, r.yMax, 0));
            fourCornersArray[3] = TransformPoint(new Vector3(r.xMax, r.yMin, 0));
        }
    }
}
