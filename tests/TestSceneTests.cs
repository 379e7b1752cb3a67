/*
 * Checks the test scene once topics are picked in the menu: which questions a test takes, how they
 * are shown, how answers score and save, and how the test ends or is left. Natural holds the
 * natural-numbers questions in QuestionsMap order for filter 0. MarkAnswered saves a question's
 * Crypto key so the game finds it already asked. Items reads the manager's private question list,
 * Number reads the shown counter and Labels reads the answer texts or picture names sorted.
 */
using System.Linq;
using System.Text.RegularExpressions;
using EduUtils.Data;
using Scripts.Asalt.Gameplay;
using Scripts.Asalt.UI;
using Scripts.Asalt.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Scripts.Asalt.Tests.Game;

namespace Scripts.Asalt.Tests
{
    /// <summary>
    /// The test scene's jobs, after topics are picked in the menu.
    /// </summary>
    public class TestSceneTests
    {
        /// <summary>
        /// Built once for the class, and tests compare against its order, so they rely on
        /// QuestionsMap giving the same order each time.
        /// </summary>
        private static readonly TestsItem[] Natural = new QuestionsMap().GetQuestionsByFilter(0).TestsItems.ToArray();

        [Fact]
        public void ATopicTakesNewQuestionsFirstThenAnsweredOnesOnce()
        {
            // Marks every question after the fifth as answered. The test then holds the five new
            // ones first, followed by fifteen answered ones in map order, which together equal the
            // first twenty. The log has one " was asked!" line for every marked question, taken or
            // not.
            Start();
            foreach (var item in Natural.Skip(5))
            {
                MarkAnswered(item);
            }

            var log = Play("click natural_numbers", "click generate", "wait 0.1");
            Assert.Equal(Natural.Take(20).Select(item => item.Question), Items());
            Assert.Equal(Natural.Length - 5, Count(log, " was asked!"));
        }

        [Fact]
        public void RefillTopsUpFromThePickedTopicsNewQuestionsFirst()
        {
            // Worked case: natural questions 10 to 17 are marked and multiply is picked too. The
            // test holds 20 distinct items: natural 0 to 9 first, exactly two multiply questions
            // starting "Cât este 8 x 7" or "Cât este 125 x 4", and every natural question from the
            // nineteenth onward. The log counts 8 asked, 4 unused additions and 4 used ones.
            Start(ownsGame: true);
            foreach (var item in Natural.Skip(10).Take(8))
            {
                MarkAnswered(item);
            }

            var log = Play("click natural_numbers", "click multiply", "click generate", "wait 0.1");
            var items = Items();
            Assert.Equal(20, items.Distinct().Count());
            Assert.Equal(Natural.Take(10).Select(item => item.Question), items.Take(10));
            Assert.Equal(2, items.Count(question => question.StartsWith("Cât este 8 x 7") || question.StartsWith("Cât este 125 x 4")));
            Assert.Subset(items.ToHashSet(), Natural.Skip(18).Select(item => item.Question).ToHashSet());
            Assert.Equal(8, Count(log, " was asked!"));
            Assert.Equal(4, Count(log, "Adding unnused question"));
            Assert.Equal(4, Count(log, "Adding used question"));
        }

        [Fact]
        public void RandomModeAsksEachQuestionOnceThenEnds()
        {
            Start();
            // Engine.Builders maps a scene name to its build action; wrapping it sets the
            // manager's _random flag as soon as the test scene is built.
            var build = Engine.Builders["TestScene"];
            Engine.Builders["TestScene"] = () =>
            {
                build();
                Manager._random = true;
            };
            Play("click natural_numbers", "click generate", "wait 0.1");
            // Each round waits 3 seconds for the question, records its text and answers right; 20
            // distinct texts followed by the completed screen show that random mode repeats none
            // and then ends.
            var asked = Enumerable.Range(0, 20).Select(i =>
            {
                Play("wait 3");
                var question = GameObject.Find("question").GetComponent<TMP_Text>().text;
                Answer(true);
                return question;
            }).ToList();
            Play("wait 1.1");
            Assert.Equal(20, asked.Distinct().Count());
            Assert.NotNull(GameObject.Find("completedRoot"));
        }

        [Fact]
        public void QuestionsShowInTheirTemplateWithPicturesAndShuffledAnswers()
        {
            // geometry_elements starts with a picture question in template1 with three text
            // answers; Labels sorts them because the buttons are shuffled.
            StartTest("geometry_elements");
            Assert.Equal("Ce fel de unghi este cel din imagine?", Child("template1", "question").GetComponent<TMP_Text>().text);
            Assert.Equal("unghi", GameObject.Find("questionImage").GetComponent<Image>().sprite.name);
            Assert.Equal(new[] { "ascuțit", "drept", "obtuz" }, Labels(3, button => button.GetComponentInChildren<TMP_Text>(true).text));

            Answer(true);
            Play("wait 3");
            // The second question has picture answers, so no template1, question image or text
            // object remains, and the four buttons show sprites named by shape.
            Assert.Null(GameObject.Find("template1"));
            Assert.Null(GameObject.Find("questionImage"));
            Assert.Null(GameObject.Find("text"));
            Assert.Equal(new[] { "cerc", "dreptunghi", "patrat", "triunghi" },
                Labels(4, button => Child(button, "answerImage").GetComponent<Image>().sprite.name));
            Assert.Equal(2, Number());
            Assert.Contains("questionsCount number=2\n", Play("show"));

            Answer(true);
            Play("wait 3.1");
            // After the second and last answer plus 3.1 seconds, the end message reports 2 of 2.
            Assert.Contains("la 2 din 2 de", GameObject.Find("message").GetComponent<TMP_Text>().text);
        }

        [Fact]
        public void ARightAnswerScoresSavesAndMovesOnAfterTheFade()
        {
            // A right answer plays the good sound, disables the clicked button showing the correct
            // sprite, adds 1 to NATURAL_NUMBERS_0_1M, saves the question's Crypto key and spawns a
            // stars clone.
            StartTest("natural_numbers");
            var log = Answer(true);
            Assert.Contains("Sound SFX: good", log);
            Assert.Contains("answer", Play("show").Split('\n').Single(line => line.Contains("sprite=correct disabled")));
            Assert.Equal(1, PlayerPrefs.GetInt("NATURAL_NUMBERS_0_1M"));
            Assert.True(PlayerPrefs.HasKey(Key(Natural[0])));
            Assert.NotNull(GameObject.Find("stars(Clone)"));

            // Two seconds later the next question shows, but a click is ignored, with no "Clicked
            // answer" in the log, until one more second has passed.
            Play("wait 2");
            Assert.Equal(Natural[1].Question, GameObject.Find("question").GetComponent<TMP_Text>().text);
            Assert.DoesNotContain("Clicked answer", Answer(true));
            Play("wait 1");
            Assert.Contains("Clicked answer", Answer(true));
        }

        [Fact]
        public void AWrongAnswerBlinksTheRightOneThenMovesOn()
        {
            // Worked timing: 0.1 seconds after a wrong click, both the wrong and the correct
            // sprite show disabled; at 0.6 seconds the correct sprite is off and at 1.1 seconds it
            // is back, a blink. By 3.8 seconds the second question is up and the score is still 0.
            StartTest("natural_numbers");
            Assert.Contains("Sound SFX: bad", Answer(false));
            var shown = Play("wait 0.1", "show");
            Assert.Contains("sprite=wrong disabled", shown);
            Assert.Contains("sprite=correct disabled", shown);
            Assert.DoesNotContain("sprite=correct", Play("wait 0.5", "show"));
            Assert.Contains("sprite=correct", Play("wait 0.5", "show"));
            Play("wait 2.7");
            Assert.Equal(2, Number());
            Assert.Equal(0, PlayerPrefs.GetInt("NATURAL_NUMBERS_0_1M"));
        }

        [Fact]
        public void TheEndShowsTheScoreAndContinuesToTheMenuOnceItPoppedIn()
        {
            // Nineteen right answers and one wrong give "19 din 20" and fireworks. Clicking the
            // message alone leaves the test loaded; continue works 0.3 seconds later, once the
            // screen has popped in. The menu then shows natural numbers at 38%, twice the saved
            // 19.
            StartTest("natural_numbers");
            for (int i = 0; i < 20; i++)
            {
                Play("wait 3");
                Answer(i != 19);
            }

            Play("wait 3.1");
            Assert.Contains("Ai răspuns corect la 19 din 20 de întrebări.", GameObject.Find("message").GetComponent<TMP_Text>().text);
            Assert.NotNull(GameObject.Find("fireworks"));
            Play("click message", "wait 0.1");
            Assert.NotNull(Manager);
            Play("wait 0.3", "click continue", "wait 3");
            Assert.Null(Manager);
            Assert.Contains("  progress bar=38%", Play("show"));
        }

        [Fact]
        public void ExitAsksFirstAndNoStaysInTheTest()
        {
            // A second exit click leaves the confirm box open rather than closing it; no closes it
            // and stays in the test, while yes returns to the menu, whose interface object exists.
            StartTest("natural_numbers");
            Play("click exit", "click exit");
            Assert.NotNull(GameObject.Find("confirmRoot"));
            Play("click no");
            Assert.Null(GameObject.Find("confirmRoot"));
            Play("click exit", "click yes", "wait 0.1");
            Assert.Null(Manager);
            Assert.NotNull(GameObject.Find("interface"));
        }

        [Fact]
        public void TheEndScreenKeepsItsTextOnABadArgument()
        {
            // Show takes "right-total": "7-10" shows 7 of 10, "7" logs an invalid format and null
            // logs that arguments are null, and both bad calls leave the earlier text in place.
            StartTest("natural_numbers");
            var screen = GameObject.Find("testCompletedScreen").GetComponent<UITestCompletedScreen>();
            var message = Child(Child("testCompletedScreen", "completedRoot"), "message").GetComponent<TMP_Text>();
            screen.Show("7-10");
            Assert.Contains("la 7 din 10 de", message.text);
            Assert.Contains("Invalid arguments format.", Capture(() => screen.Show("7")));
            Assert.Contains("Arguments are null", Capture(() => screen.Show(null)));
            Assert.Contains("la 7 din 10 de", message.text);
        }

        private static string[] Items()
        {
            // testsItems is private on TestsManager, so it is read by reflection; renaming the
            // field breaks these tests.
            return Field<TestsItem[]>(Manager, "testsItems").Select(item => item.Question).ToArray();
        }

        private static int Number()
        {
            return GameObject.Find("questionNumber").GetComponent<EduUtils.Visual.ObjectSequenceNumberDisplay>().currentNumber;
        }

        /// <summary>
        /// Sorting makes the check independent of the shuffled order of the answer buttons.
        /// </summary>
        private static string[] Labels(int count, System.Func<GameObject, string> label)
        {
            return Enumerable.Range(1, count).Select(i => label(GameObject.Find("answer" + i))).OrderBy(text => text).ToArray();
        }

        private static int Count(string log, string text)
        {
            // Regex.Escape makes the text match literally, so characters such as "!" or "." need
            // no care.
            return Regex.Matches(log, Regex.Escape(text)).Count;
        }

        private static string Key(TestsItem item)
        {
            // The key the game saves for an answered question, as the right-answer test confirms:
            // the Crypto encryption of the question followed by all its answers joined.
            return new Crypto().Encrypt(item.Question + string.Concat(item.Answers));
        }

        private static void MarkAnswered(TestsItem item)
        {
            // Stores the key as both name and value, so the game treats the item as already asked.
            PlayerPrefs.SetString(Key(item), Key(item));
        }
    }
}
