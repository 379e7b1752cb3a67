using System;
using System.Collections.Generic;

namespace Scripts.Asalt.Utils
{
    /// <summary>
    /// A list of questions, as the questions file holds them.
    /// </summary>
    [Serializable]
    public class TestQuestion
    {
        public List<TestsItem> TestsItems = new List<TestsItem>();
    }
}
