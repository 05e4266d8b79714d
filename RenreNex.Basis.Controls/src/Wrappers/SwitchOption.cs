/*
 * Adds a settable Enabled flag, true until it is set, to NameChangedArgs. The provider and the two
 * names are passed to the base constructor unchanged.
 */
using Core;
using Nodes;

namespace Wrappers
{
    public class SwitchOption : NameChangedArgs
    {
        /// <summary>
        /// Возвращает или задаёт признак включения.
        /// </summary>
        public bool Enabled
        {
            get
            {
                return _enabled;
            }
            set
            {
                _enabled = value;
            }
        }

        private bool _enabled = true;

        /// <summary>
        /// Инициализирует экземпляр класса.
        /// </summary>
        public SwitchOption(IStorageProvider context, VersionedName text, VersionedName title)
            : base(context, text, title)
        {
        }
    }
}
