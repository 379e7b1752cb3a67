/*
 * Fills one question view from a question string, an answer array and an optional sprite, and
 * colours answer buttons as right or wrong. Each answer is shown either as text or as an image
 * loaded from Resources/Images, depending on the current item's IsImageAnswers flag. A button
 * click raises OnAnswer with the button and its answer string, taken from the label text or the
 * image's sprite name. ShowCorrectAnswer finds the matching button by that same string, blinks it,
 * and then reports completion through a callback.
 */
using System;
using System.Collections;
using EduUtils;
using EduUtils.Events;
using Scripts.Asalt.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Scripts.Asalt.Gameplay
{
    public class QuestionTemplate : MonoBehaviour
    {
        [SerializeField] private TMP_Text questionText;
        [SerializeField] private Image questionImage;
        [SerializeField] private Button[] answersButton;

        [SerializeField] private RectTransform _verticalLayout;

        [SerializeField] private Sprite _correctAnswerLayerSprite;
        [SerializeField] private Sprite _wrongAnswerLayerSprite;
        [SerializeField] private Sprite _defaultAnswerSprite;

        /// <summary>
        /// The string argument is the label text in text mode and the sprite name in image mode.
        /// </summary>
        public event UnityAction<Button, string> OnAnswer;

        /// <summary>
        /// Set on each TemplateInit. HandleAnswerClick and ShowCorrectAnswer read it to choose
        /// between comparing text and comparing sprite names.
        /// </summary>
        private bool isImageAnswers = false;

        /// <summary>
        /// TemplateInit treats a null item as a text-answer question.
        /// </summary>
        public void TemplateInit(string question, string[] answers, Sprite questionSprite = null,
            TestsItem curentItem = null)
        {
            SetQuestionText(question);
            SetAnswerButtons(answers, curentItem != null && curentItem.IsImageAnswers);
            SetQuestionImage(questionSprite);
        }

        /// <summary>
        /// With reset true, isCorrect is ignored and the button returns to the default sprite and
        /// becomes clickable. Otherwise it shows the correct or wrong sprite and is locked against
        /// further clicks.
        /// </summary>
        public void SetButtonState(Button target, bool isCorrect, bool reset = false)
        {
            Image buttonImage = target.GetComponent<Image>();

            if (reset)
            {
                buttonImage.sprite = _defaultAnswerSprite;
                target.interactable = true;
                return;
            }

            buttonImage.sprite = isCorrect ? _correctAnswerLayerSprite : _wrongAnswerLayerSprite;
            target.interactable = false;
        }

        /// <summary>
        /// Only the first matching button blinks. If no button matches, no coroutine starts and
        /// onComplete is never invoked.
        /// </summary>
        public void ShowCorrectAnswer(string answerString, UnityAction<ParticleSystemEvent> onComplete)
        {
            foreach (var btn in answersButton)
            {
                if (!isImageAnswers)
                {
                    if (btn.GetComponentInChildren<TextMeshProUGUI>(true).text == answerString)
                    {
                        StartCoroutine(BlinkButton(btn, 3, .5f, onComplete));
                        break;
                    }
                }
                else
                {
                    if (GetButtonAnswerImage(btn.transform).sprite.name == answerString)
                    {
                        StartCoroutine(BlinkButton(btn, 3, .5f, onComplete));
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Strips one pair of surrounding double quotes, so the input "\"Why?\"" becomes Why?. A
        /// lone quote character is left as is because of the length check.
        /// </summary>
        private string RemoveQuotes(string input)
        {
            if (input.Length >= 2 && input.StartsWith("\"") && input.EndsWith("\""))
            {
                return input.Substring(1, input.Length - 2);
            }
            return input;
        }

        /// <summary>
        /// With the values ShowCorrectAnswer passes (3 blinks at 0.5 s), each cycle shows the
        /// correct sprite for 0.5 s and then the default for 0.5 s. The callback runs after about 3
        /// s, once the button has been reset to its default, clickable state.
        /// </summary>
        private IEnumerator BlinkButton(Button button, int blinkCount, float blinkDuration,
            UnityAction<ParticleSystemEvent> done)
        {
            for (int i = 0; i < blinkCount; i++)
            {
                SetButtonState(button, true);
               
                yield return new WaitForSeconds(blinkDuration);
                SetButtonState(button, false, true);
                yield return new WaitForSeconds(blinkDuration);
            }
            
            SetButtonState(button, false, true);
            done?.Invoke(null);
        }

        public void ResetAnswerButtons()
        {
            foreach (var btn in answersButton)
            {
                SetButtonState(btn, false, true);
            }
        }

        private void SetQuestionText(string question)
        {
            questionText.SetText(RemoveQuotes(question));
        }

        /// <summary>
        /// Answers are read by button index, so the answers array needs at least one entry per
        /// button. In image mode, every button also needs an answerImage child, because btnImage is
        /// used without a null check.
        /// </summary>
        private void SetAnswerButtons(string[] answers, bool isImageAnswers)
        {
            this.isImageAnswers = isImageAnswers;

            for (int i = 0; i < answersButton.Length; i++)
            {
                Button btn = answersButton[i];
                Image btnImage = null;
                // The label is looked up including inactive children, because image mode
                // deactivates it.
                TMP_Text txtMesh = btn.GetComponentInChildren<TMP_Text>(true);
                txtMesh.gameObject.SetActive(!isImageAnswers);

                if (GetButtonAnswerImage(btn.transform) != null)
                {
                    btnImage = GetButtonAnswerImage(btn.transform);
                }

                if (isImageAnswers)
                {
                    btnImage.gameObject.SetActive(true);
                    btnImage.sprite = LoadAnswerImage(answers[i]);
                    btnImage.SetNativeSize();
                }
                else
                {
                    if (btnImage != null)
                    {
                        btnImage.gameObject.SetActive(false);
                    }

                    txtMesh.SetText(answers[i]);
                }

                // The lambda captures this iteration's btn. A click therefore reports the button
                // that was pressed.
                btn.onClick.AddListener(() => { HandleAnswerClick(btn); });
            }
        }

        private void HandleAnswerClick(Button btn)
        {
            TMP_Text text = btn.GetComponentInChildren<TMP_Text>(true);
            var answerString = isImageAnswers
                ? GetButtonAnswerImage(btn.transform).sprite.name
                : text.text;

            OnAnswer?.Invoke(btn, answerString);
        }

        /// <summary>
        /// Iterating a Transform visits only its direct children, so the answer image must sit
        /// directly under the button. The first child whose name starts with "answerImage" wins.
        /// </summary>
        private Image GetButtonAnswerImage(Transform btnParent)
        {
            foreach (Transform child in btnParent)
            {
                if (child == btnParent) continue;
                if (child.name.StartsWith("answerImage"))
                {
                    return child.GetComponent<Image>();
                }
            }

            return null;
        }

        private Sprite LoadAnswerImage(string name)
        {
            // The path is relative to a Resources folder. A missing sprite logs an error and
            // returns null, which is then assigned to the button image.
            Sprite sprite = Resources.Load<Sprite>("Images/" + name);
            if (sprite == null)
            {
                Debug.LogError("Could not find the sprite named " + name + " in the Resources/Images folder");
            }

            return sprite;
        }

        /// <summary>
        /// A null sprite hides the question image entirely.
        /// </summary>
        private void SetQuestionImage(Sprite questionSprite)
        {
            if (questionSprite == null)
            {
                questionImage.gameObject.SetActive(false);
                return;
            }

            questionImage.gameObject.SetActive(true);
            questionImage.sprite = questionSprite;
            questionImage.SetNativeSize();

            // Forces the layout to rebuild immediately so the vertical layout reflects the new
            // native image size in this frame and not the next.
            LayoutRebuilder.ForceRebuildLayoutImmediate(_verticalLayout);
        }
    }
}
