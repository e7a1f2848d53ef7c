// Stand-in for InkPainter's Brush: the brush settings InkCanvas.Paint uses (its texture).
using System;
using UnityEngine;

namespace Es.InkPainter
{
    [Serializable]
    public class Brush
    {
        public Texture BrushTexture;
    }
}
