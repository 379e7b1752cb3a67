/*
 * Base for overlay screens. Show and Hide toggle the _root object, keep IsHidden in sync, and then
 * raise OnShown or OnClose with the screen itself.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Scripts.Asalt.UI.Base
{
    public abstract class UIAbstractScreen : MonoBehaviour
    {
        [SerializeField] protected Transform _root;

        /// <summary>
        /// Starts true, so callers checking IsHidden treat a screen as closed until Show runs.
        /// </summary>
        public bool IsHidden = true;

        public event UnityAction<UIAbstractScreen> OnClose;

        public event UnityAction<UIAbstractScreen> OnShown;

        /// <summary>
        /// The base ignores args. Subclasses decide whether to use them.
        /// </summary>
        public virtual void Show(object args = null)
        {
            IsHidden = false;
            _root.gameObject.SetActive(true);
            OnShown?.Invoke(this);
        }

        public virtual void Hide()
        {
            IsHidden = true;
            _root.gameObject.SetActive(false);
            OnClose?.Invoke(this);
        }
    }
}
