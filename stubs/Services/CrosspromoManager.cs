// Stands in for the maker's cross-promotion: the icon is a blank object placed on the canvas.
using Common.Managers;
using QuaroVio.Crosspromo;
using UnityEngine;

namespace Common.Crosspromo
{
    public class CrosspromoManager : Manager
    {
        public GameObject _Icon;

        public void TryToShowIconAt(Canvas canvas, CrosspromoShowCallback onShow, Vector2 anchor)
        {
            DisposeRunningInstance();
            _Icon = new GameObject("CrosspromoIcon", typeof(RectTransform));
            var rect = (RectTransform)_Icon.transform;
            // This stub's parent setter keeps the local position, unlike Unity's, which keeps the
            // world position.
            rect.parent = canvas.transform;
            rect.anchorMin = anchor;
            rect.anchorMax = anchor;
            onShow?.Invoke();
        }

        public void DisposeRunningInstance()
        {
            if (_Icon)
            {
                Destroy(_Icon);
            }
            _Icon = null;
        }
    }
}
