/*
 * Drives the menu scene as a player would: each test resets saved scores and ownership with Start,
 * types host commands through Play, then checks checkmarks, highlights, bars and the captured log.
 * Bar and Percent read a topic's menu bar and results bar, rounded to whole percent.
 * ScoresLastBetweenRuns launches the host as a separate dotnet process to show that scores written
 * in one run are read by the next.
 */
using System;
using System.Diagnostics;
using System.IO;
using EduUtils.Events;
using EduUtils.Visual;
using Scripts.Asalt.Host;
using Scripts.Asalt.Interface;
using UnityEngine;
using Xunit;
using static Scripts.Asalt.Tests.Game;

namespace Scripts.Asalt.Tests
{
    /// <summary>
    /// The menu scene's jobs, driven as a player would.
    /// </summary>
    public class MenuTests
    {
        /// <summary>
        /// Without the game bought, natural_numbers flips its checkmark on each click, while a paid
        /// topic such as multiply opens the buy box and stays unchecked.
        /// </summary>
        [Fact]
        public void OnlyNaturalNumbersTogglesWhileTheGameIsNotBought()
        {
            Start();
            Play("click natural_numbers");
            Assert.True(Child("natural_numbers", "checkmark").activeSelf);
            Play("click natural_numbers");
            Assert.False(Child("natural_numbers", "checkmark").activeSelf);

            Assert.Contains("Buy box opened", Play("click multiply"));
            Assert.False(Child("multiply", "checkmark").activeSelf);
        }

        [Fact]
        public void BoughtGameTogglesEveryTopicAndHighlightsAllButNaturalNumbers()
        {
            Start(ownsGame: true);
            Assert.DoesNotContain("grayscale", Play("show"));
            Assert.DoesNotContain("Buy box", Play("click multiply"));
            Assert.True(Child("multiply", "checkmark").activeSelf);

            // Hovering raises OVER and leaving raises EXIT on each topic's MouseEventSystem;
            // natural_numbers keeps its normal look on hover while every other topic swaps to
            // highlight, and EXIT restores normal on all of them.
            foreach (var topic in Program.Topics)
            {
                var mouse = GameObject.Find(topic).GetComponent<MouseEventSystem>();
                mouse.Raise(MouseEventType.OVER);
                Assert.Equal(topic != "natural_numbers", Child(topic, "highlight").activeSelf);
                Assert.Equal(topic == "natural_numbers", Child(topic, "normal").activeSelf);
                mouse.Raise(MouseEventType.EXIT);
                Assert.False(Child(topic, "highlight").activeSelf);
                Assert.True(Child(topic, "normal").activeSelf);
            }
        }

        [Fact]
        public void TopicBarsFillToTwiceTheScoreHalfASecondAfterStart()
        {
            // Worked numbers: a saved 20 fills multiply to 40 and a saved 60 fills division to
            // 100, so bars show twice the score with 100 as the top, and natural_numbers, having
            // no key, stays at 0; at 0.4 seconds nothing has filled yet.
            Start(false, ("MULTIPLY", 20), ("DIVISION", 60));
            Play("wait 0.4");
            Assert.Equal(0, Bar("multiply"));
            Play("wait 2.6");
            Assert.Equal(40, Bar("multiply"));
            Assert.Equal(100, Bar("division"));
            Assert.Equal(0, Bar("natural_numbers"));
        }

        [Fact]
        public void GenerateWarnsWithoutTopicsAndLoadsTheTestWithThem()
        {
            Start(ownsGame: true);
            // Generate with no topic picked shows a toast that is gone three seconds later, and no
            // test loads, so no testsManager exists.
            Play("click generate", "wait 0.5");
            Assert.NotNull(GameObject.Find("toast"));
            Play("wait 3");
            Assert.Null(GameObject.Find("toast"));
            Assert.Null(Manager);

            // The log names picked topics by their score keys, and Filters receives 0 for
            // natural_numbers and 5 for fractions, in pick order.
            var log = Play("click natural_numbers", "click fractions", "click generate", "wait 0.1");
            Assert.Contains("Selected: NATURAL_NUMBERS_0_1M, FRACTIONS" + Environment.NewLine, log);
            Assert.Equal(new[] { 0, 5 }, AsaltInterface.Filters);
            Assert.NotNull(Manager);
        }

        [Fact]
        public void ResultsShowTwiceTheScoresAndResetDeletesThem()
        {
            // 37 shows as 74 and 60 as 100, the same doubling and top as the menu bars; a second
            // click on results followed by only 0.1 seconds still reads 74.
            Start(false, ("NATURAL_NUMBERS_0_1M", 37), ("FRACTIONS", 60));
            Play("click results", "wait 2.5");
            Assert.Equal(74, Percent("natural_numbers"));
            Assert.Equal(100, Percent("fractions"));
            Play("click results", "wait 0.1");
            Assert.Equal(74, Percent("natural_numbers"));

            Play("click close");
            Assert.Null(GameObject.Find("resultsRoot"));
            // Reset deletes the saved scores, so after reopening, FRACTIONS has no key and its bar
            // reads 0.
            Play("click results", "click reset", "wait 0.1", "click results", "wait 2.5");
            Assert.False(PlayerPrefs.HasKey("FRACTIONS"));
            Assert.Equal(0, Percent("fractions"));
        }

        [Fact]
        public void ScoresLastBetweenRuns()
        {
            // Start writes MULTIPLY as 15; the child inherits the working directory, so it reads
            // the same PlayerPrefs.txt and shows multiply at 30.
            Start(false, ("MULTIPLY", 15));
            var run = Process.Start(new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Host.dll"))
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true
            });
            // Closing standard input ends the command list, and the output is read to its end
            // before waiting, so the child cannot block on a full output pipe.
            run.StandardInput.Write("click results\nwait 2.5\nshow\n");
            run.StandardInput.Close();
            Assert.Contains("multiply_percent number=30", run.StandardOutput.ReadToEnd());
            run.WaitForExit();
        }

        /// <summary>
        /// precentage is the bar's fill as a float, so it is rounded before comparing with whole
        /// percents.
        /// </summary>
        private static int Bar(string topic)
        {
            return Mathf.RoundToInt(Child(topic, "progress").GetComponent<ScalingBar>().precentage);
        }

        /// <summary>
        /// Also asserts that the shown number and the rounded fill agree, so a test fails if the
        /// text and the bar drift apart.
        /// </summary>
        private static int Percent(string topic)
        {
            var bar = GameObject.Find(topic + "_result").GetComponent<StatsBar>();
            Assert.Equal(bar.PercentageNumber.currentNumber, Mathf.RoundToInt(bar.precentage));
            return bar.PercentageNumber.currentNumber;
        }
    }
}
