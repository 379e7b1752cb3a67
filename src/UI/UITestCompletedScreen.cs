/*
 * Completion overlay shown at the end of a test. Show expects a string of the form
 * "correct-total", writes a formatted score message, starts the fireworks, and pops in the
 * continue button. Until that 0.25 s pop finishes, input is locked. Afterwards, either the button
 * or a left click at a world y of 4 or lower raises OnContinueClick and hides the screen.
 */
using DG.Tweening;
using EduUtils.Common;
using Scripts.Asalt.UI.Base;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Scripts.Asalt.UI
{
    public class UITestCompletedScreen : UIAbstractScreen
    {
        [SerializeField] private TMP_Text _msgText;
        public GameObject _fireworks;
        public Sprite roButtonSprite;
        public Sprite mateButtonSprite;
        public Image buttonImage;
        public Button continueButton;
        public event UnityAction OnContinueClick;

        /// <summary>
        /// True while the continue button animates in, and again once a continue has been
        /// triggered. Update ignores clicks while it is set.
        /// </summary>
        private bool _lockEvents;

        public override void Hide()
        {
            base.Hide();
        }

        public override void Show(object args)
        {
            base.Show();
            _lockEvents = true;
            ResetPanel();
            StartCoroutine(ShowCoroutine());
            _fireworks.SetActive(true);

            // For "7-10", the two parts parse to 7 correct and 10 total. Any parts after the
            // second are ignored. On a parse failure only a warning is logged, and the previous
            // message text stays.
            if (args is string msg)
            {
                var messageParts = msg.Split('-');

                if (messageParts.Length >= 2 &&
                    int.TryParse(messageParts[0], out var correctAnswers) &&
                    int.TryParse(messageParts[1], out var totalQuestions))
                {
                    string msgR = "<u>Ai finalizat testul.</u>\n";
                    msgR += $"<b>Ai răspuns corect la {correctAnswers} din {totalQuestions} de întrebări.</b>";

                    _msgText.text = msgR;
                }
                else
                {
                    Debug.LogWarning("Invalid arguments format.");
                }
            }
            else
            {
                Debug.LogWarning("Arguments are null or not in the expected format.");
            }
        }

        /// <summary>
        /// Removing all listeners first means repeated Shows never stack several Continue handlers
        /// on the button.
        /// </summary>
        private System.Collections.IEnumerator ShowCoroutine()
        {
            continueButton.interactable = false;
            continueButton.onClick.RemoveAllListeners();
            yield return continueButton.transform.DOScale(1f, 0.25f).From(0).SetEase(Ease.OutBack)
                .WaitForCompletion();
            continueButton.interactable = true;
            continueButton.onClick.AddListener(Continue);
            _lockEvents = false;
        }

        private void ResetPanel()
        {
            // Starting at zero scale ensures the pop-in tween begins from nothing, even if a
            // previous Show left the button full size.
            continueButton.transform.localScale = Vector3.zero;
        }

        private void Continue()
        {
            OnContinueClick?.Invoke();
            Hide();
        }

        private void Update()
        {
            if (IsHidden || _lockEvents)
            {
                return;
            }

            // The screen-space mouse position is converted through the shared camera. Only clicks
            // at or below world y = 4 count.
            if (EDUCam.Instance.attachedCamera.ScreenToWorldPoint(Input.mousePosition).y <= 4 &&
                Input.GetMouseButtonDown(0))
            {
                // The lock is set before Continue so no further click is handled before Hide marks
                // the screen hidden.
                _lockEvents = true;
                Continue();
            }
        }
    }
}
