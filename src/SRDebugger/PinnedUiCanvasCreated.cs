using UnityEngine;

namespace SRDebugger
{
    /// <summary>
    /// Called when the pinned UI canvas is created.
    /// </summary>
    public delegate void PinnedUiCanvasCreated(RectTransform canvasTransform);
}
