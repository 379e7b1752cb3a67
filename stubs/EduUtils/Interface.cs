// Stand-in for the maker's EduUtils library (events, menu base, navigation, camera), written
// from the game's calls to it. The store is not here: the game counts as not bought.
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

namespace EduUtils.Events
{
    public enum MouseEventType
    {
        CLICK,
        OVER,
        EXIT
    }

    /// <summary>
    /// Reports the mouse events of its GameObject; the host raises CLICK when the object is clicked.
    /// </summary>
    public class MouseEventSystem : MonoBehaviour
    {
        public event UnityAction<GameObject, MouseEventType> MouseEvent;

        /// <summary>
        /// OVER and EXIT are raised only while mouse-move events are captured.
        /// </summary>
        public void Raise(MouseEventType type)
        {
            if (type == MouseEventType.CLICK || MouseEventProccessor.Instance.captureMouseMouveEvents)
                MouseEvent?.Invoke(gameObject, type);
        }
    }

    /// <summary>
    /// Settings of mouse event processing.
    /// </summary>
    public class MouseEventProccessor
    {
        public static readonly MouseEventProccessor Instance = new MouseEventProccessor();

        public bool captureMouseMouveEvents;
    }

    /// <summary>
    /// Sent when a particle effect is done.
    /// </summary>
    public class ParticleSystemEvent
    {
    }

    /// <summary>
    /// GameObject helpers.
    /// </summary>
    public static class GameObjectExtensions
    {
        public static T GetOrAddComponent<T>(this GameObject target) where T : Component, new()
        {
            return target.GetComponent<T>() ?? target.AddComponent<T>();
        }
    }
}

namespace EduUtils.Interface
{
    /// <summary>
    /// Base of the game's menu: whether the game is bought, and the buy box.
    /// </summary>
    public class MainInterface : MonoBehaviour
    {
        /// <summary>
        /// The store stand-in answers unpaid: false, unless a test sets it.
        /// </summary>
        public static bool ownsGame;

        protected void Start()
        {
        }

        public void showBuyBox(GameObject target, Events.MouseEventType type)
        {
            Debug.Log("Buy box opened: the game is not bought.");
        }
    }
}

namespace EduUtils.Interface.Navigation
{
    /// <summary>
    /// Loads scenes; isLoading is true from LoadLevel until the new scene is built.
    /// </summary>
    public class Navigator
    {
        private static Navigator _instance;

        public bool isLoading;

        private Navigator()
        {
            SceneManager.sceneLoaded += sceneName => isLoading = false;
        }

        public static Navigator getInstance()
        {
            return _instance ?? (_instance = new Navigator());
        }

        public void LoadLevel(string levelName)
        {
            isLoading = true;
            SceneManager.LoadScene(levelName);
        }
    }
}

namespace EduUtils.Common
{
    /// <summary>
    /// The scene's camera holder, reachable through Instance once it has started.
    /// </summary>
    public class EDUCam : MonoBehaviour
    {
        public static EDUCam Instance;

        public Camera attachedCamera;

        private void Start()
        {
            Instance = this;
            attachedCamera = GetComponent<Camera>();
        }
    }
}
