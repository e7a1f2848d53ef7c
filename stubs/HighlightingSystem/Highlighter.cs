// Stand-in for Highlighting System's Highlighter: the per-object highlight component (src names the type only).
using UnityEngine;

namespace HighlightingSystem
{
    public class Highlighter : MonoBehaviour
    {
    }
}
