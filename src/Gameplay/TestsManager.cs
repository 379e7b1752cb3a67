/*
 * Runs a multiple-choice quiz scene. At start it builds the question list from the active filters,
 * preferring items the player has not yet answered correctly, then shows one item at a time in one
 * of two templates. A correct click plays a sound, records the item as used under an encrypted
 * PlayerPrefs key, bumps a per-category counter and waits for a star effect; a wrong click reveals
 * the right answer. Either path ends in MoveNext, which opens the completion screen or advances
 * the index and starts a fade. The fade screen's events run the next Show at full cover and
 * re-enable clicks once it clears, so _canClick gates input between those points.
 */
using EduUtils.Common;
using EduUtils.Events;
using EduUtils.GameUtil;
using EduUtils.Interface.Navigation;
using EduUtils.Visual;
using EduUtils.Visual.FadeScreen;
using Scripts.Asalt.Interface;
using Scripts.Asalt.UI;
using Scripts.Asalt.Utils;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using EduUtils.Sound;
using EduUtils.Data;

namespace Scripts.Asalt.Gameplay {
    public class TestsManager : MonoBehaviour {
        [SerializeField]
        AudioClip _goodFXClip;
        [SerializeField]
        AudioClip _badFXClip;
        [SerializeField]
        ParticleSystemCleaner _starsFX;
        [SerializeField]
        ObjectSequenceNumberDisplay _questionNumber;
        [SerializeField]
        ObjectSequenceNumberDisplay _questionsCountNumber;
        [SerializeField]
        QuestionTemplate[] _questionTemplates;
        [SerializeField]
        QuestionsMap _questionsMap;
        [SerializeField]
        UITestCompletedScreen _testCompleteScreen;
        /// <summary>
        /// Set by Show and read by LoadImage, SetTemplate, HandleAnswerClick and SaveQuestion.
        /// </summary>
        [SerializeField, ReadOnly]
        TestsItem _currentQuestionItem;
        QuestionTemplate _questionTemplate;
        /// <summary>
        /// Text of the item's first answer, kept before the answers are shuffled; clicks are
        /// matched against it by string.
        /// </summary>
        [SerializeField, ReadOnly]
        string _correctAnswerString = "";
        Randomizer _testRandom;

        [SerializeField]
        TestsItem[] testsItems;
        FadeScreen _fadeScreen;
        public bool _isDebug;
        public bool _random;
        int _correctAnswers;
        /// <summary>
        /// Stays -1 until Start sets it to 0. It advances in both modes, so the shown question
        /// number stays right even when items are drawn at random.
        /// </summary>
        int _nextItemIndex = -1;

        /// <summary>
        /// Total the selection aims for. It is split across filters with integer division, so the
        /// per-filter quotas can sum to less than this.
        /// </summary>
        [SerializeField]
        int _questionsToAsk = 20;
        /// <summary>
        /// Cleared on every accepted click and set again only in Start or when the fade screen
        /// finishes clearing.
        /// </summary>
        [SerializeField]
        bool _canClick = false;
        /// <summary>
        /// When set, LoadTestByFilters tops up a short selection from leftover items of any filter.
        /// </summary>
        [SerializeField]
        bool _refillQuestionsCount = false;

        SoundManager _soundManager;
        SoundClip _goodFXSoundClip;
        SoundClip _badFXSoundClip;

        void Start() {
            SoundManager.reset();
            _soundManager = SoundManager.getInstance();
            _goodFXSoundClip = _soundManager.addSound(_goodFXClip, "SFX");
            _badFXSoundClip = _soundManager.addSound(_badFXClip, "SFX");

            _nextItemIndex = 0;
            _fadeScreen = FadeScreen.CreateFadeScreen(FadeState.INVISIBLE, "foreground9");
            // OnFade is what calls Show for every question after the first, so it must be
            // subscribed before any fade runs.
            _fadeScreen.FadeEvent += OnFade;
            testsItems = LoadTestByFilters();
            _questionsCountNumber.setNumber(testsItems.Length);
            _canClick = true;
            // The first question is shown directly, without a fade.
            Show();
        }

        private void OnFade(FadeScreen target, FadeState state) {
            // The screen has cleared and the new question is visible, so input is accepted again.
            if (state == FadeState.INVISIBLE) {
                _canClick = true;
                return;
            }

            // The screen is fully covered, so the next question is swapped in while hidden.
            if (state == FadeState.VISIBLE) {
                Show();
            }
        }

        /// <summary>
        /// Builds the question set in up to three passes: per filter, unused items up to an equal
        /// quota; then per filter, used items for any shortfall; then, if refill is on, leftover
        /// items from all filters in shuffled order, unused before used. Example: 20 questions over
        /// 3 filters gives a quota of 6, so the first two passes yield at most 18 and the refill
        /// supplies the last 2.
        /// </summary>
        TestsItem[] LoadTestByFilters() {
            List<TestQuestion> testQuestions = new List<TestQuestion>();
            foreach (int categ in AsaltInterface.Filters) {
                testQuestions.Add(_questionsMap.GetQuestionsByFilter(categ));
            }

            // determine number of items for each category
            int itemCountRef = _questionsToAsk / AsaltInterface.Filters.Length;


            // prepare list of test items
            List<TestsItem> selectQuestions = new List<TestsItem>();
            // choose questions
            foreach (TestQuestion buffer in testQuestions) {

                // get all items
                TestsItem[] currentCategoryItems = buffer.TestsItems.ToArray();
                // Per-topic tally shared by both passes, so the quota holds across them.
                int categoryCount = 0;

                foreach (TestsItem item in currentCategoryItems) {
                    // Only items answered before are logged as asked.
                    if (IsItemUsed(item) == false && categoryCount < itemCountRef) {
                        selectQuestions.Add(item);
                        categoryCount++;
                    } else if (IsItemUsed(item)) {
                        Debug.Log("Question " + item.Question + " was asked!");
                    }
                }

                // handle the case when we do not have enough new questions
                if (categoryCount < itemCountRef) {
                    CheckBuffer(buffer);

                    // Second pass over the same topic tops up the quota with items already
                    // answered; the new ones were all taken by the first pass.
                    foreach (TestsItem item in currentCategoryItems) {
                        if (IsItemUsed(item) && categoryCount < itemCountRef) {
                            selectQuestions.Add(item);
                            categoryCount++;
                        }
                    }
                }
            }

            // handle the case where we do not have enough questions, 
            // most probably due to the lack of fresh ones so let's fill the gap
            // with old ones
            if (_refillQuestionsCount && selectQuestions.Count < _questionsToAsk) {
                // build a list of remaining questions
                List<TestsItem> remainingQuestions = new List<TestsItem>();
                // Items already selected are kept out of the leftover pool.
                foreach (TestQuestion question in testQuestions) {
                    foreach (TestsItem item in question.TestsItems) {
                        if (!selectQuestions.Contains(item)) {
                            remainingQuestions.Add(item);
                        }
                    }
                }

                // randomize list of questions
                ArrayUtils.randomizeList(ref remainingQuestions);

                // pick only unused ones
                foreach (var item in remainingQuestions) {
                    // The Contains check is repeated because the pool can hold an item more than
                    // once when it is listed under more than one filter.
                    if (!IsItemUsed(item) && !selectQuestions.Contains(item)) {
                        selectQuestions.Add(item);
                        Debug.Log("Adding unnused question: " + item.Question);

                        if (selectQuestions.Count >= _questionsToAsk) {
                            break;
                        }
                    }
                }

                if (selectQuestions.Count < _questionsToAsk) {
                    // no more unused questions left, start picking used ones
                    foreach (var item in remainingQuestions) {
                        if (IsItemUsed(item) && !selectQuestions.Contains(item)) {
                            selectQuestions.Add(item);
                            Debug.Log("Adding used question: " + item.Question);

                            if (selectQuestions.Count >= _questionsToAsk) {
                                break;
                            }
                        }
                    }
                }
            }

            // The result can be shorter than _questionsToAsk when refill is off or the filters
            // hold too few items; without refill, items keep their per-filter order.
            return selectQuestions.ToArray();
        }


        int CheckBuffer(TestQuestion buffer) {
            int remainingBuffer = 99;
            foreach (TestsItem item in buffer.TestsItems) {
                if (IsItemUsed(item)) {
                    remainingBuffer--;
                }
            }

            return remainingBuffer;
        }

        /// <summary>
        /// An item counts as used if PlayerPrefs holds the encrypted concatenation of its question
        /// and its answers in stored order. This key must be built exactly as in SaveQuestion, or
        /// earlier progress stops matching.
        /// </summary>
        bool IsItemUsed(TestsItem item) {
            var encryption = new Crypto();
            System.Text.StringBuilder keyText = new System.Text.StringBuilder();
            keyText.Append(item.Question);
            foreach (string answer in item.Answers) {
                keyText.Append(answer);
            }

            return PlayerPrefs.HasKey(encryption.Encrypt(keyText.ToString()));
        }

        /// <summary>
        /// Replaces the visible template with the current item. The number shown is the index plus
        /// one, and the template text picks layout 0 or 1. The graphic variants share the plain
        /// layouts because the image is passed separately.
        /// </summary>
        void Show() {
            HideCurrentTemplate();
            _questionNumber.setNumber(_nextItemIndex + 1);
            _currentQuestionItem = _random ? GetRandomTestItem() : GetNextItem();

            // Template strings not listed below fall back to layout 0.
            int questionTemplateIndex = 0;
            switch (_currentQuestionItem.Template) {
                case "varianta 1":
                    questionTemplateIndex = 0;
                    break;

                case "varianta 2":
                    questionTemplateIndex = 1;
                    break;

                case "varianta 1 cu grafică":
                    questionTemplateIndex = 0;
                    break;

                case "varianta 2 cu grafică":
                    questionTemplateIndex = 1;
                    break;
            }

            SetTemplate(questionTemplateIndex, LoadImage());
            _questionTemplate.ResetAnswerButtons();
        }

        void Home() {
            // Skipped while the navigator is already loading, so repeated clicks do not start a
            // second load.
            if (!Navigator.getInstance().isLoading) {
                Navigator.getInstance().LoadLevel("Interface");
            }
        }

        /// <summary>
        /// The randomizer is created once, on first use, over the selected items, so later draws
        /// come from the same pool. IsTestComplete relies on it existing in random mode.
        /// </summary>
        TestsItem GetRandomTestItem() {
            if (_testRandom == null) {
                _testRandom = new Randomizer(testsItems, false);
            }
            int randomIndex = _testRandom.getRandom(false);
            return testsItems[randomIndex];
        }

        TestsItem GetNextItem() {
            return testsItems[_nextItemIndex];
        }

        void HideCurrentTemplate() {
            if (_questionTemplate != null) {
                _questionTemplate.gameObject.SetActive(false);
            }
        }

        Sprite LoadImage() {
            // An empty image name means no picture. A name that is not found is logged and also
            // yields null.
            if (_currentQuestionItem.Image != "") {
                Sprite loadedSprite = Resources.Load<Sprite>("Images/" + _currentQuestionItem.Image.Trim());
                if (loadedSprite == null) {
                    Debug.LogError("Could not find the sprite named " + _currentQuestionItem.Image + " in the Resources/Images folder");
                }

                return loadedSprite;
            }

            return null;
        }

        void SetTemplate(int templateIndex, Sprite questionSprite) {
            _questionTemplate = _questionTemplates[templateIndex];
            _questionTemplate.gameObject.SetActive(true);
            // The first stored answer is the correct one, and a shuffled copy is shown so its
            // position varies. Matching is by text, so an answer with the same text as the first
            // also counts as correct.
            _correctAnswerString = _currentQuestionItem.Answers[0];
            string[] answers = _currentQuestionItem.Answers.ToArray();
            ArrayUtils.randomize(ref answers);
            _questionTemplate.TemplateInit(_currentQuestionItem.Question, answers, questionSprite, _currentQuestionItem);
            _questionTemplate.OnAnswer += HandleAnswerClick;
        }

        void HandleAnswerClick(UnityEngine.UI.Button target, string answerString) {
            if (!_canClick) {
                return;
            }

            Debug.Log("Clicked answer: " + answerString);
            bool correct = answerString == _correctAnswerString;
            // Blocks further clicks until the fade that follows this question clears.
            _canClick = false;

            if (correct) {
                _correctAnswers++;
                _goodFXSoundClip.Play();
                // Only correct answers mark the item as used, so a missed question stays fresh for
                // later tests.
                SaveQuestion();

                // ItemFilter counts from 1 and the enum from 0, so filter 1 maps to the first
                // Category, whose name is the PlayerPrefs key. A stored 100 stays 100 after the
                // clamp.
                var selectedCategory = (Category)(_currentQuestionItem.ItemFilter - 1);
                string key = selectedCategory.ToString();
                int val = PlayerPrefs.HasKey(key) ? PlayerPrefs.GetInt(key) : 0;
                val = Mathf.Clamp(val + 1, 0, 100);

                _canClick = false;
                PlayerPrefs.SetInt(key, val);
                // The star effect is spawned at the world origin, and the move to the next
                // question waits for it to finish.
                ParticleSystemCleaner particle = Instantiate(_starsFX, Vector3.zero, transform.rotation);
                particle.ParticleSystemDone += MoveNext;
            } else {
                // audio
                _badFXSoundClip.Play();

                // disable button
                target.interactable = false;

                // show correct answer
                _questionTemplate.ShowCorrectAnswer(_correctAnswerString, MoveNext);
            }
            // Runs on both paths, marking the clicked button as right or wrong.
            _questionTemplate.SetButtonState(target, correct, false);
        }

        /// <summary>
        /// Stores the encrypted key as its own value, since IsItemUsed checks only that the key
        /// exists.
        /// </summary>
        void SaveQuestion() {
            var encryption = new Crypto();
            System.Text.StringBuilder keyText = new System.Text.StringBuilder();
            keyText.Append(_currentQuestionItem.Question);
            foreach (string answer in _currentQuestionItem.Answers) {
                keyText.Append(answer);
            }
            string encryptedKey = encryption.Encrypt(keyText.ToString());
            PlayerPrefs.SetString(encryptedKey, encryptedKey);
            Debug.Log("Saved question: " + _currentQuestionItem.Question);
        }

        void MoveNext(ParticleSystemEvent target) {
            if (IsTestComplete()) {
                ShowTestCompletion();
                return;
            }

            MoveToNextQuestion();
        }

        /// <summary>
        /// In order mode the test ends once the last item has been shown: with 18 items, index 17
        /// satisfies 17 &gt;= 17.
        /// </summary>
        bool IsTestComplete() {
            if (_random) {
                return _testRandom.randomRule.hasNumbersLeft() == false;
            }

            return _nextItemIndex >= testsItems.Count() - 1;
        }

        void ShowTestCompletion() {
            // The total shown is the number of items actually picked, which can fall short of the
            // configured question count.
            _testCompleteScreen.Show(_correctAnswers.ToString() + "-" + testsItems.Length.ToString());
            // Continue returns to the Interface level through Home.
            _testCompleteScreen.OnContinueClick += Home;
            Debug.Log("Test completed!");
        }

        void MoveToNextQuestion() {
            // The index moves before the fade, so Show, run by OnFade when the screen is covered,
            // reads the new item.
            _nextItemIndex++;
            _fadeScreen.FadeInOut(0.7f, 0.5f);
        }
    }
}
