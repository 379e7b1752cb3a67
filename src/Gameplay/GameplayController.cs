/*
 * Scene controller for the test screen's exit flow. Start attaches a mouse handler to the exit
 * button and subscribes to the confirm screen's result. A click opens the confirmation. Confirming
 * loads the "Interface" level, and declining hides the confirmation again.
 */
using DG.Tweening;
using EduUtils.Events;
using EduUtils.Interface.Navigation;
using Scripts.Asalt.Interface;
using Scripts.Asalt.UI;
using Scripts.Asalt.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Scripts.Asalt.Gameplay
{
    public class GameplayController : MonoBehaviour
    {
        [SerializeField] private GameObject _exitButton;
        [SerializeField] private UIConfirmExitScreen _confirmExitScreen;

        /// <summary>
        /// Both subscriptions happen here, so the exit button and confirm screen must already be
        /// assigned in the inspector when the object starts.
        /// </summary>
        private void Start()
        {
            _exitButton.AddComponent<MouseEventSystem>()
                .MouseEvent += HandleExitButtonClick;

            _confirmExitScreen.ConfirmExitAction += HandleExitAction;
        }

        /// <summary>
        /// The confirm screen raises this with true to leave the test and false to stay.
        /// </summary>
        private void HandleExitAction(bool exit)
        {
            if (exit)
            {
                Navigator.getInstance().LoadLevel("Interface");
            }
            else
            {
                _confirmExitScreen.Hide();
            }
        }

        private void HandleExitButtonClick(GameObject target, MouseEventType type)
        {
            switch (type)
            {
                case MouseEventType.CLICK:
                    // The click is ignored while a level load is running, when no confirm screen
                    // is assigned, or when the confirmation is already showing. This stops
                    // repeated clicks from reopening it.
                    if (Navigator.getInstance().isLoading || _confirmExitScreen == null ||
                        !_confirmExitScreen.IsHidden)
                        return;

                    _confirmExitScreen.Show();
                    break;
            }
        }
    }
}
