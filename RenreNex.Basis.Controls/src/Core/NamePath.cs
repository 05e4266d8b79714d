using System;

namespace Core
{
    /// <summary>
    /// The path of an element: the names of the elements from the outermost to the element
    /// itself. Its text is the names joined by dots.
    /// </summary>
    public sealed class NamePath : IEquatable<NamePath>
    {
        private readonly VersionedName[] names;

        public NamePath(VersionedName[] names)
        {
            this.names = names ?? new VersionedName[0];
        }

        /// <summary>
        /// The path of a named element inside the element with the given path; a null parent
        /// stands for the root.
        /// </summary>
        public static NamePath Create(NamePath parent, VersionedName name)
        {
            int count = parent == null ? 0 : parent.names.Length;
            VersionedName[] items = new VersionedName[count + 1];
            if (parent != null)
            {
                Array.Copy(parent.names, items, count);
            }
            items[count] = name;
            return new NamePath(items);
        }

        public int Count
        {
            get { return names.Length; }
        }

        public VersionedName GetItem(int index)
        {
            return names[index];
        }

        public static string ToText(NamePath path)
        {
            if (path == null)
            {
                return string.Empty;
            }
            string[] texts = new string[path.names.Length];
            for (int i = 0; i < texts.Length; i++)
            {
                texts[i] = VersionedName.SafeDisplay(path.names[i]);
            }
            return string.Join(".", texts);
        }

        public bool Equals(NamePath other)
        {
            if (other == null || other.names.Length != names.Length)
            {
                return false;
            }
            for (int i = 0; i < names.Length; i++)
            {
                if (names[i] != other.names[i])
                {
                    return false;
                }
            }
            return true;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as NamePath);
        }

        public override int GetHashCode()
        {
            int hash = names.Length;
            foreach (VersionedName name in names)
            {
                hash = hash * 31 + (name == null ? 0 : name.GetHashCode());
            }
            return hash;
        }

        public override string ToString()
        {
            return ToText(this);
        }
    }
}
