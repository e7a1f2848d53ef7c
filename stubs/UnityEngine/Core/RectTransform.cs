// Stand-in for Unity's RectTransform: anchors, pivot and size; anchoredPosition and rect computed from the parent's rect.
using StandIn;

namespace UnityEngine
{
    public sealed class RectTransform : Transform
    {
        public enum Axis { Horizontal = 0, Vertical = 1 }
        public enum Edge { Left = 0, Right = 1, Top = 2, Bottom = 3 }

        Vector2 anchorMinField = new Vector2(0.5f, 0.5f), anchorMaxField = new Vector2(0.5f, 0.5f), pivotField = new Vector2(0.5f, 0.5f);
        Vector2 sizeDeltaField = new Vector2(100f, 100f);

        internal RectTransform() { }

        Vector2 ParentSize => parent is RectTransform p ? p.rect.size : Vector2.zero;
        Vector2 ParentMin => parent is RectTransform p ? p.rect.min : Vector2.zero;

        // Where the pivot sits in the parent's space when anchoredPosition is zero.
        Vector2 AnchorReference
        {
            get
            {
                Vector2 size = ParentSize, min = ParentMin;
                float ax = anchorMinField.x + (anchorMaxField.x - anchorMinField.x) * pivotField.x;
                float ay = anchorMinField.y + (anchorMaxField.y - anchorMinField.y) * pivotField.y;
                return new Vector2(min.x + size.x * ax, min.y + size.y * ay);
            }
        }

        public Vector2 anchoredPosition
        {
            get { var r = AnchorReference; var p = localPosition; return new Vector2(p.x - r.x, p.y - r.y); }
            set { var r = AnchorReference; localPosition = new Vector3(value.x + r.x, value.y + r.y, localPosition.z); }
        }
        public Vector3 anchoredPosition3D
        {
            get { var a = anchoredPosition; return new Vector3(a.x, a.y, localPosition.z); }
            set { anchoredPosition = new Vector2(value.x, value.y); var p = localPosition; localPosition = new Vector3(p.x, p.y, value.z); }
        }
        public Vector2 sizeDelta { get => sizeDeltaField; set { sizeDeltaField = value; hasChanged = true; } }
        public Vector2 anchorMin { get => anchorMinField; set { var a = anchoredPosition; anchorMinField = value; anchoredPosition = a; } }
        public Vector2 anchorMax { get => anchorMaxField; set { var a = anchoredPosition; anchorMaxField = value; anchoredPosition = a; } }
        public Vector2 pivot { get => pivotField; set { var a = anchoredPosition; pivotField = value; anchoredPosition = a; } }

        public Rect rect
        {
            get
            {
                var ps = ParentSize;
                float w = sizeDeltaField.x + (anchorMaxField.x - anchorMinField.x) * ps.x;
                float h = sizeDeltaField.y + (anchorMaxField.y - anchorMinField.y) * ps.y;
                return new Rect(-pivotField.x * w, -pivotField.y * h, w, h);
            }
        }

        public Vector2 offsetMin
        {
            get { var a = anchoredPosition; return new Vector2(a.x - sizeDeltaField.x * pivotField.x, a.y - sizeDeltaField.y * pivotField.y); }
            set
            {
                var cur = offsetMin;
                var d = new Vector2(value.x - cur.x, value.y - cur.y);
                var a = anchoredPosition;
                sizeDelta = new Vector2(sizeDeltaField.x - d.x, sizeDeltaField.y - d.y);
                anchoredPosition = new Vector2(a.x + d.x * (1f - pivotField.x), a.y + d.y * (1f - pivotField.y));
            }
        }
        public Vector2 offsetMax
        {
            get { var a = anchoredPosition; return new Vector2(a.x + sizeDeltaField.x * (1f - pivotField.x), a.y + sizeDeltaField.y * (1f - pivotField.y)); }
            set
            {
                var cur = offsetMax;
                var d = new Vector2(value.x - cur.x, value.y - cur.y);
                var a = anchoredPosition;
                sizeDelta = new Vector2(sizeDeltaField.x + d.x, sizeDeltaField.y + d.y);
                anchoredPosition = new Vector2(a.x + d.x * pivotField.x, a.y + d.y * pivotField.y);
            }
        }

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            var ps = ParentSize;
            var s = sizeDeltaField;
            if (axis == Axis.Horizontal) s.x = size - ps.x * (anchorMaxField.x - anchorMinField.x);
            else s.y = size - ps.y * (anchorMaxField.y - anchorMinField.y);
            sizeDelta = s;
        }

        public void GetLocalCorners(Vector3[] fourCornersArray)
        {
            var r = rect;
            fourCornersArray[0] = new Vector3(r.xMin, r.yMin, 0f);
            fourCornersArray[1] = new Vector3(r.xMin, r.yMax, 0f);
            fourCornersArray[2] = new Vector3(r.xMax, r.yMax, 0f);
            fourCornersArray[3] = new Vector3(r.xMax, r.yMin, 0f);
        }
        public void GetWorldCorners(Vector3[] fourCornersArray)
        {
            GetLocalCorners(fourCornersArray);
            for (int i = 0; i < 4; i++) fourCornersArray[i] = TransformPoint(fourCornersArray[i]);
        }

        internal override void CopyLocalFrom(Transform other)
        {
            base.CopyLocalFrom(other);
            if (other is RectTransform r) { anchorMinField = r.anchorMinField; anchorMaxField = r.anchorMaxField; pivotField = r.pivotField; sizeDeltaField = r.sizeDeltaField; }
        }
    }
}
