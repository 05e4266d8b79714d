using System;
using System.Collections;

namespace Core
{
    /// <summary>
    /// Содержит состояние об изменении структуры разбиения.
    /// </summary>
    public class CollectionEventArgs : EventArgs
    {
        /// <summary>
        /// Состояние нового разбиения.
        /// </summary>
        private readonly ICollection _items;

        /// <summary>
        /// Вовращает состояние нового разбиения.
        /// </summary>
        public ICollection Items
        {
            get
            {
                return _items;
            }
        }

        /// <summary>
        /// Инициализирует экземпляр класса.
        /// </summary>
        public CollectionEventArgs(ICollection items)
        {
            _items = items;
        }
    }
}
