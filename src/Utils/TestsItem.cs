using System;
using System.Collections.Generic;

namespace Scripts.Asalt.Utils
{
    /// <summary>
    /// One question of the questions file. The first answer is the correct one; ItemFilter is the
    /// topic numbered from 1.
    /// </summary>
    [Serializable]
    public class TestsItem
    {
        public string Question = "";
        public List<string> Answers = new List<string>();
        public string Template = "";
        public string Image = "";
        public int ItemFilter;
        public bool IsImageAnswers;
    }
}
