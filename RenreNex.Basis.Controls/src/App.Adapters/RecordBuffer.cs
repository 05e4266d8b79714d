using System.Collections;
using System.Collections.Generic;

namespace App.Adapters
{
    /// <summary>
    /// The format-template pairs a record holds, in the order they were added.
    /// </summary>
    public class RecordBuffer : IEnumerable
    {
        private readonly List<TemplateKey> pairs = new List<TemplateKey>();

        public int Count
        {
            get { return this.pairs.Count; }
        }

        public void Add(TemplateKey pair)
        {
            this.pairs.Add(pair);
        }

        public IEnumerator GetEnumerator()
        {
            return this.pairs.GetEnumerator();
        }
    }
}
