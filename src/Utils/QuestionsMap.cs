using UnityEngine;

namespace Scripts.Asalt.Utils
{
    /// <summary>
    /// Reads the questions file once and hands out the questions of one topic.
    /// </summary>
    public class QuestionsMap : MonoBehaviour
    {
        private TestQuestion _questions;

        /// <summary>
        /// The filter is the 0-based Category, while the items number their topic from 1.
        /// </summary>
        public TestQuestion GetQuestionsByFilter(int filter)
        {
            if (_questions == null)
            {
                _questions = JsonUtility.FromJson<TestQuestion>(Resources.Load<TextAsset>("Questions").text);
            }

            return new TestQuestion { TestsItems = _questions.TestsItems.FindAll(item => item.ItemFilter == filter + 1) };
        }
    }
}
