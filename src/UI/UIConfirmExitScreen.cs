using EduUtils.Events;
using Scripts.Asalt.UI.Base;
using UnityEngine;
using UnityEngine.Events;

namespace Scripts.Asalt.UI
{
    /// <summary>
    /// Asks whether to leave the test: a click on yes raises true, a click on no raises false.
    /// </summary>
    public class UIConfirmExitScreen : UIAbstractScreen
    {
        [SerializeField] private GameObject _yesButton;
        [SerializeField] private GameObject _noButton;

        public event UnityAction<bool> ConfirmExitAction;

        private void Start()
        {
            _yesButton.AddComponent<MouseEventSystem>().MouseEvent += HandleButtonClick;
            _noButton.AddComponent<MouseEventSystem>().MouseEvent += HandleButtonClick;
        }

        private void HandleButtonClick(GameObject target, MouseEventType type)
        {
            switch (type)
            {
                case MouseEventType.CLICK:
                    ConfirmExitAction?.Invoke(target == _yesButton);
                    break;
            }
        }
    }
}
