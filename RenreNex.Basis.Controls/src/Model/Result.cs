/*
 * Holds a named output with a kind and lower and upper Status bounds. It lazily caches a canonical
 * copy whose upper bound is Status.Value1, and can copy itself with a different kind.
 */
using ModelGraph;

namespace Model
{
    public class Result
    {
        private string name;
        private Marker kind;
        private Status lowerBound;
        private Status upperBound;
        private Result canonical;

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

        public Result(string name, Marker kind, Status lowerBound, Status upperBound)
        {
            this.name = name;
            this.kind = kind;
            this.lowerBound = lowerBound;
            this.upperBound = upperBound;
            this.canonical = null;
        }

        public Result(string name, Marker kind, Status bound)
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
        /// Creates the copy once and points the copy's canonical field at itself, so the copy is
        /// IsCanonical and returns itself. This object keeps its link to the copy and stays
        /// non-canonical.
        /// </summary>
        public Result GetCanonical
        {
            get
            {
                if (canonical == null)
                {
                    canonical = new Result(name, kind, lowerBound, Status.Value1);
                    canonical.canonical = canonical;
                }
                return canonical;
            }
        }

        /// <summary>
        /// Keeps the name and both bounds. If a canonical copy is cached, a matching canonical with
        /// newKind and that copy's upper bound is built and linked. Called on a canonical result,
        /// it returns the canonical with the new kind.
        /// </summary>
        public Result WithKind(Marker newKind)
        {
            Result newCanonical = null;
            if (canonical != null)
            {
                newCanonical = new Result(name, newKind, lowerBound, canonical.UpperBound);
                newCanonical.canonical = newCanonical;
            }
            Result result = new Result(name, newKind, lowerBound, upperBound);
            result.canonical = newCanonical;
            if (!IsCanonical)
            {
                return result;
            }
            return result.GetCanonical;
        }
    }
}
