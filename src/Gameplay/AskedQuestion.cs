/*
 * Serializable record that pairs a test name with a question index, set once through the
 * constructor.
 */
using System;

namespace Scripts.Asalt.Gameplay
{
    [Serializable] public class AskedQuestion
    {
        public string TestName;
        public int QuestionIndex;

        public AskedQuestion(string testName, int questionIndex)
        {
            TestName = testName;
            QuestionIndex = questionIndex;
        }
    }
}
