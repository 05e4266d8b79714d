/*
 * Holds a named input with a kind and lower and upper Status bounds, and lazily builds one cached
 * canonical copy whose upper bound is Status.Value1.
 */
using ModelGraph;

namespace Model
{
    public class Argument
    {
        private string name;
        private Marker kind;
        private Status lowerBound;
        private Status upperBound;
        private Argument canonical;

        public string Name
        {
            get { return name; }
        }

        public Marker Kind
        {
            get { return kind; }
        }

        public Status LowerBound
        {
            get { return lowerBound; }
        }

        public Status UpperBound
        {
            get { return upperBound; }
        }

        private Argument(string name, Marker kind, Status lowerBound, Status upperBound)
        {
            this.name = name;
            this.kind = kind;
            this.lowerBound = lowerBound;
            this.upperBound = upperBound;
            this.canonical = null;
        }

        /// <summary>
        /// Both bounds take the one given value; distinct bounds come only through the private
        /// constructor, which the canonical copy uses.
        /// </summary>
        public Argument(string name, Marker kind, Status bound)
        {
            this.name = name;
            this.kind = kind;
            this.lowerBound = bound;
            this.upperBound = bound;
            this.canonical = null;
        }

        public bool IsCanonical
        {
            get { return canonical == this; }
        }

        /// <summary>
        /// The first call creates the copy with the same name, kind and lower bound, and points the
        /// copy's canonical field at itself. The copy therefore reports IsCanonical and returns
        /// itself, while this object stays non-canonical. Later calls return the same instance.
        /// </summary>
        public Argument GetCanonical
        {
            get
            {
                if (canonical == null)
                {
                    canonical = new Argument(name, kind, lowerBound, Status.Value1);
                    canonical.canonical = canonical;
                }
                return canonical;
            }
        }
    }
}
