namespace Core
{
    /// <summary>
    /// Immutable snapshot of a node's display flags, as returned by Partition.GetNodeState.
    /// </summary>
    public struct NodeState
    {
        private readonly bool _expanded;
        private readonly bool _selected;
        private readonly bool _visible;

        /// <summary>
        /// Инициализирует структуру.
        /// </summary>
        public NodeState(bool expanded, bool selected, bool visible)
        {
            _expanded = expanded;
            _selected = selected;
            _visible = visible;
        }

        /// <summary>
        /// Возвращает признак раскрытия элемента.
        /// </summary>
        public bool Expanded
        {
            get { return _expanded; }
        }

        /// <summary>
        /// Возвращает признак выбора элемента.
        /// </summary>
        public bool Selected
        {
            get { return _selected; }
        }

        /// <summary>
        /// Возвращает признак видимости элемента.
        /// </summary>
        public bool Visible
        {
            get { return _visible; }
        }

        /// <summary>
        /// Неявно приводит структуру к логическому значению,
        /// равному признаку раскрытия элемента.
        /// </summary>
        public static implicit operator bool(NodeState s)
        {
            return s._expanded;
        }
    }
}
