// Stand-in for InkPainter's InkCanvas: the paintable object; Paint records each stroke (brush texture and hit) until ResetPaint clears them.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Es.InkPainter
{
    public class InkCanvas : MonoBehaviour
    {
        public sealed class Stroke
        {
            public Texture BrushTexture;
            public Vector3 Point;
            public Vector2 UV;
        }

        [NonSerialized] readonly List<Stroke> strokes = new List<Stroke>();
        public IReadOnlyList<Stroke> Strokes => strokes;

        public bool Paint(Brush brush, RaycastHit hit)
        {
            if (brush == null || hit.collider == null || hit.collider.gameObject != gameObject) return false;
            strokes.Add(new Stroke { BrushTexture = brush.BrushTexture, Point = hit.point, UV = hit.textureCoord });
            return true;
        }

        public void ResetPaint() => strokes.Clear();
    }
}
