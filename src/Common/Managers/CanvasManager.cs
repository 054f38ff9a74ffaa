using UnityEngine;

namespace Common.Managers
{
    /// <summary>
    /// Holds the main canvas.
    /// </summary>
    public class CanvasManager : Manager
    {
        public Canvas canvas;
    }
}
