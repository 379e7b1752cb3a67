using System;
using System.IO;
using System.Linq;
using System.Reflection;
using EduUtils.Interface;
using Scripts.Asalt.Gameplay;
using Scripts.Asalt.Host;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Scripts.Asalt.Tests
{
    /// <summary>
    /// Drives the game through the host's scenes and commands, as a player types them.
    /// </summary>
    internal static class Game
    {
        /// <summary>
        /// Starts the menu on the given saved scores, bought or not.
        /// </summary>
        public static void Start(bool ownsGame = false, params (string Key, int Value)[] scores)
        {
            PlayerPrefs.DeleteAll();
            foreach (var score in scores)
            {
                PlayerPrefs.SetInt(score.Key, score.Value);
            }

            MainInterface.ownsGame = ownsGame;
            Program.Start();
        }

        /// <summary>
        /// Picks the topics in the menu (others than natural_numbers need the game bought) and
        /// generates a test; returns what was logged.
        /// </summary>
        public static string StartTest(params string[] topics)
        {
            Start(topics.Any(topic => topic != "natural_numbers"));
            return Play(topics.Select(topic => "click " + topic).Append("click generate").Append("wait 0.1").ToArray());
        }

        /// <summary>
        /// Runs host commands and returns what they printed.
        /// </summary>
        public static string Play(params string[] commands)
        {
            return Capture(() => Array.ForEach(commands, Program.Execute));
        }

        /// <summary>
        /// Returns what the game printed while the action ran.
        /// </summary>
        public static string Capture(Action action)
        {
            var output = new StringWriter();
            var console = Console.Out;
            Console.SetOut(output);
            try
            {
                action();
            }
            finally
            {
                Console.SetOut(console);
            }

            return output.ToString();
        }

        /// <summary>
        /// Clicks an answer of the shown question: the right one or a wrong one.
        /// </summary>
        public static string Answer(bool right)
        {
            var correct = Field<string>(Manager, "_correctAnswerString");
            for (int i = 1; ; i++)
            {
                var button = GameObject.Find("answer" + i);
                var image = Child(button, "answerImage");
                var label = image.activeSelf
                    ? image.GetComponent<Image>().sprite.name
                    : button.GetComponentInChildren<TMP_Text>(true).text;
                if ((label == correct) == right)
                    return Play("click answer" + i);
            }
        }

        public static TestsManager Manager => GameObject.Find("testsManager")?.GetComponent<TestsManager>();

        public static GameObject Child(GameObject parent, string name)
        {
            return parent.transform.Cast<Transform>().Single(child => child.name == name).gameObject;
        }

        public static GameObject Child(string parent, string name)
        {
            return Child(GameObject.Find(parent), name);
        }

        public static T Field<T>(object target, string name)
        {
            return (T)target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);
        }
    }
}
