// The start: plays Unity's part. It builds the scenes "Interface" and "TestScene" as Unity's scene
// loader would, runs the frames, and takes the player's clicks as commands on standard input.
using System;
using System.Globalization;
using System.Reflection;
using System.Text;
using EduUtils.Common;
using EduUtils.Events;
using EduUtils.Visual;
using Scripts.Asalt.Gameplay;
using Scripts.Asalt.Interface;
using Scripts.Asalt.UI;
using Scripts.Asalt.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Scripts.Asalt.Host
{
    /// <summary>
    /// Reads `click NAME`, `wait SECONDS` and `show`, one a line, until the input ends.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Object names of the topics, in Category order.
        /// </summary>
        public static readonly string[] Topics =
        {
            "natural_numbers", "addition_substraction", "multiply", "division", "operations_order", "fractions",
            "geometry_elements", "measurement_units"
        };

        /// <summary>
        /// Field names of UIResultsScreen, kept in the same order as Topics: BuildInterface gives
        /// the field at index i the StatsBar of topic i, so the two arrays must stay the same
        /// length and order.
        /// </summary>
        private static readonly string[] ResultBars =
        {
            "_naturalNumbersBar", "_additionAndSubstractionBar", "_multiplyBar", "_divisionBar",
            "_operationsOrderBar", "_fractionsBar", "_geometryElementBar", "_measurementUnitsBar"
        };

        /// <summary>
        /// Start runs first, then each input line is handled in turn until ReadLine returns null at
        /// the end of the input.
        /// </summary>
        public static void Main()
        {
            // Every command depends on this: it registers the builders and runs the first frame,
            // which builds the menu.
            Start();
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                Execute(line);
            }
        }

        /// <summary>
        /// Registers the scene builders and loads the menu.
        /// </summary>
        public static void Start()
        {
            // LoadPending looks up builders by the exact scene name, so a LoadScene call with a
            // name not registered here throws KeyNotFoundException.
            Engine.Builders["Interface"] = BuildInterface;
            Engine.Builders["TestScene"] = BuildTestScene;
            // LoadScene only records the name. The next line runs one frame (Run turns 0 seconds
            // into one frame), and in that frame LoadPending builds the scene and the Start
            // methods of its active behaviours run.
            SceneManager.LoadScene("Interface");
            Engine.Run(0);
        }

        public static void Execute(string line)
        {
            // The limit of 2 keeps everything after the first space as one argument. For example,
            // "click answer1" gives ["click", "answer1"], and a blank line gives [""], which the
            // empty case ignores.
            var words = line.Trim().Split(' ', 2);
            switch (words[0])
            {
                case "click":
                    Click(words.Length > 1 ? words[1] : "");
                    break;
                case "wait":
                    // The invariant culture reads "0.5" the same way in any locale; 0.5 s at 30
                    // frames per second rounds to 15 frames.
                    Engine.Run(float.Parse(words[1], CultureInfo.InvariantCulture));
                    break;
                case "show":
                    // Works on a copy of the scene list. Only active root objects are printed,
                    // each with its active subtree.
                    foreach (var gameObject in Engine.Scene.ToArray())
                    {
                        if (gameObject.transform.parent == null && gameObject.activeSelf)
                            Show(gameObject.transform, 0);
                    }

                    break;
                case "":
                    break;
                default:
                    Console.WriteLine("Unknown command: " + line + " (click NAME, wait SECONDS, show)");
                    break;
            }
        }

        private static void Click(string name)
        {
            // As in Unity, Find returns null when no active object has this name, so inactive
            // screens cannot be clicked.
            var target = GameObject.Find(name);
            if (target == null)
            {
                Console.WriteLine("No active object named " + name + ".");
                return;
            }

            Input.Press(target.transform.position);
            // An interactable Button gets its onClick. A disabled Button, or an object without
            // one, falls through to a MouseEventSystem CLICK, which is how handlers added at
            // runtime (such as the yes and no buttons) hear clicks. With neither component,
            // nothing happens.
            var button = target.GetComponent<Button>();
            if (button != null && button.interactable)
                button.onClick.Invoke();
            else
                target.GetComponent<MouseEventSystem>()?.Raise(MouseEventType.CLICK);
            // One frame lets the click's results (a pending scene load, new coroutines, Start
            // calls) take effect before the next command.
            Engine.Run(0);
        }

        private static void Show(Transform transform, int depth)
        {
            var gameObject = transform.gameObject;
            // Indents two spaces per depth, so a child of a root object prints as "  normal".
            var line = new StringBuilder(new string(' ', depth * 2) + gameObject.name);
            var text = gameObject.GetComponent<TMP_Text>();
            if (text != null)
                line.Append(" \"" + text.text.Replace("\n", "\\n") + "\"");
            var image = gameObject.GetComponent<Image>();
            if (image != null && image.sprite != null)
                line.Append(" sprite=" + image.sprite.name);
            var bar = gameObject.GetComponent<ScalingBar>();
            if (bar != null)
                line.Append(" bar=" + Mathf.RoundToInt(bar.precentage) + "%");
            var number = gameObject.GetComponent<ObjectSequenceNumberDisplay>();
            if (number != null)
                line.Append(" number=" + number.currentNumber);
            // Comparing with false matches only a Button that exists and is disabled; without a
            // Button the result is null, which is not false.
            if (gameObject.GetComponent<Button>()?.interactable == false)
                line.Append(" disabled");
            if (gameObject.GetComponent<EDUGrayscale>() != null)
                line.Append(" grayscale");
            Console.WriteLine(line);
            foreach (Transform child in transform)
            {
                // Inactive children and everything below them are skipped, matching what the
                // player could see.
                if (child.gameObject.activeSelf)
                    Show(child, depth + 1);
            }
        }

        private static void BuildInterface()
        {
            var menu = Add<AsaltInterface>("interface");
            var categories = new ClickableCategory[Topics.Length];
            for (int i = 0; i < Topics.Length; i++)
            {
                // The index is cast to Category, so Topics must list the topics in the enum's
                // order.
                var category = categories[i] = Add<ClickableCategory>(Topics[i]);
                Set(category, "_normalState", Make("normal", category.transform));
                Set(category, "_highlightState", Make("highlight", category.transform, false));
                Set(category, "_progressBar", Add<ScalingBar>("progress", category.transform));
                Set(category, "_checkmark", Make("checkmark", category.transform, false));
                Set(category, "_category", (Category)i);
            }

            // Set looks up fields by exact name, so these spellings must match the receiving
            // classes.
            Set(menu, "_clickableCategoryes", categories);
            Set(menu, "_resultsButton", Make("results"));
            Set(menu, "_testGenerateButton", Make("generate"));
            // The toast starts inactive.
            Set(menu, "_toastr", Make("toast", null, false).transform);
            var results = Add<UIResultsScreen>("resultsScreen");
            // The root starts inactive, which keeps the results screen hidden until something
            // activates it.
            var root = Make("resultsRoot", results.transform, false).transform;
            Set(results, "_root", root);
            Set(results, "_closeButton", Make("close", root));
            Set(results, "_resetButton", Make("reset", root));
            for (int i = 0; i < Topics.Length; i++)
            {
                var bar = Add<StatsBar>(Topics[i] + "_result", root);
                bar.PercentageNumber = Add<ObjectSequenceNumberDisplay>(Topics[i] + "_percent", bar.transform);
                Set(results, ResultBars[i], bar);
            }

            Set(menu, "_resultsScreen", results);
        }

        private static void BuildTestScene()
        {
            var manager = Add<TestsManager>("testsManager");
            Set(manager, "_questionsMap", Add<QuestionsMap>("questionsMap"));
            Set(manager, "_questionNumber", Add<ObjectSequenceNumberDisplay>("questionNumber"));
            Set(manager, "_questionsCountNumber", Add<ObjectSequenceNumberDisplay>("questionsCount"));
            // Two templates, with three and four answer buttons.
            Set(manager, "_questionTemplates", new[] { Template("template1", 3), Template("template2", 4) });
            var stars = Add<ParticleSystemCleaner>("stars");
            // Step only starts behaviours whose objects are in Engine.Scene, so the effect's Start
            // (wait, then destroy) never runs here; the object is held only as the _starsFX
            // reference.
            Engine.Scene.Remove(stars.gameObject);
            Set(manager, "_starsFX", stars);
            Set(manager, "_goodFXClip", new AudioClip { name = "good" });
            Set(manager, "_badFXClip", new AudioClip { name = "bad" });
            // With refill, the randomizer starts over once every question has been drawn.
            Set(manager, "_refillQuestionsCount", true);

            var gameplay = Add<GameplayController>("gameplay");
            Set(gameplay, "_exitButton", Make("exit"));
            var confirm = Add<UIConfirmExitScreen>("confirmExitScreen");
            var confirmRoot = Make("confirmRoot", confirm.transform, false).transform;
            Set(confirm, "_root", confirmRoot);
            Set(confirm, "_yesButton", Make("yes", confirmRoot));
            Set(confirm, "_noButton", Make("no", confirmRoot));
            Set(gameplay, "_confirmExitScreen", confirm);

            var completed = Add<UITestCompletedScreen>("testCompletedScreen");
            var completedRoot = Make("completedRoot", completed.transform, false).transform;
            Set(completed, "_root", completedRoot);
            Set(completed, "_msgText", Add<TextMeshProUGUI>("message", completedRoot));
            // These fields are public, so they are assigned directly instead of through Set.
            completed.continueButton = Add<Button>("continue", completedRoot);
            completed.buttonImage = completed.continueButton.gameObject.AddComponent<Image>();
            completed._fireworks = Make("fireworks", completedRoot, false);
            Set(manager, "_testCompleteScreen", completed);
            // The Camera is added in the same build, before EDUCam's Start runs in that frame, so
            // Start's GetComponent finds it.
            Add<EDUCam>("camera").gameObject.AddComponent<Camera>();
        }

        private static QuestionTemplate Template(string name, int answers)
        {
            // Templates start inactive, so none shows until the game activates one.
            var template = Add<QuestionTemplate>(name, null, false);
            Set(template, "questionText", Add<TextMeshProUGUI>("question", template.transform));
            var layout = Make("layout", template.transform).transform;
            Set(template, "_verticalLayout", layout);
            Set(template, "questionImage", Add<Image>("questionImage", layout, false));
            var buttons = new Button[answers];
            for (int i = 0; i < answers; i++)
            {
                // The buttons are named answer1, answer2 and so on, which are the names that
                // "click" commands use.
                buttons[i] = Add<Button>("answer" + (i + 1), layout);
                buttons[i].gameObject.AddComponent<Image>();
                Add<TextMeshProUGUI>("text", buttons[i].transform);
                Add<Image>("answerImage", buttons[i].transform, false);
            }

            Set(template, "answersButton", buttons);
            // The sprite names appear in "show" output as sprite=default, sprite=correct or
            // sprite=wrong.
            Set(template, "_defaultAnswerSprite", new Sprite { name = "default" });
            Set(template, "_correctAnswerLayerSprite", new Sprite { name = "correct" });
            Set(template, "_wrongAnswerLayerSprite", new Sprite { name = "wrong" });
            return template;
        }

        private static GameObject Make(string name, Transform parent = null, bool active = true)
        {
            var gameObject = new GameObject(name);
            // A null parent leaves the object at the root.
            gameObject.transform.SetParent(parent);
            gameObject.SetActive(active);
            return gameObject;
        }

        private static T Add<T>(string name, Transform parent = null, bool active = true) where T : Component, new()
        {
            // The new() constraint matches AddComponent's requirement.
            return Make(name, parent, active).AddComponent<T>();
        }

        /// <summary>
        /// Sets a serialized field, private ones too, as Unity's scene loader does.
        /// </summary>
        private static void Set(object target, string field, object value)
        {
            // GetField returns null for a misspelled name, and SetValue then throws
            // NullReferenceException; a value of the wrong type makes SetValue throw
            // ArgumentException.
            target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .SetValue(target, value);
        }
    }
}
