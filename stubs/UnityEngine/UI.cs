// Stand-in for UnityEngine.Events and UnityEngine.UI: callbacks, buttons and images (nothing is drawn).
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    /// <summary>
    /// A list of callbacks raised together.
    /// </summary>
    public class UnityEvent
    {
        private readonly List<UnityAction> _listeners = new List<UnityAction>();

        public void AddListener(UnityAction listener)
        {
            _listeners.Add(listener);
        }

        public void RemoveAllListeners()
        {
            _listeners.Clear();
        }

        public void Invoke()
        {
            foreach (var listener in _listeners.ToArray())
            {
                listener();
            }
        }
    }
}

namespace UnityEngine.UI
{
    /// <summary>
    /// A clickable button; the host raises onClick while it is interactable.
    /// </summary>
    public class Button : MonoBehaviour
    {
        public bool interactable = true;
        public Events.UnityEvent onClick = new Events.UnityEvent();
    }

    /// <summary>
    /// Shows a sprite.
    /// </summary>
    public class Image : MonoBehaviour
    {
        public Sprite sprite;

        public void SetNativeSize()
        {
        }
    }

    /// <summary>
    /// Layout is the renderer's work, so a rebuild does nothing here.
    /// </summary>
    public static class LayoutRebuilder
    {
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot)
        {
        }
    }
}
