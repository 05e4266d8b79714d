using System.Collections.Generic;
using App.Bases;

namespace App.Contracts
{
    public partial class ObservableList<T0>
    {
        void IBatchCollection<T0>.AddRange(IEnumerable<T0> items)
        {
            foreach (T0 item in items)
            {
                ((ICollection<T0>)this).Add(item);
            }
        }

        /// <summary>
        /// Takes the given items out of the list; items it does not hold are passed over.
        /// </summary>
        void IBatchCollection<T0>.ReplaceAll(IEnumerable<T0> items)
        {
            foreach (T0 item in new List<T0>(items))
            {
                ((ICollection<T0>)this).Remove(item);
            }
        }

        /// <summary>
        /// Takes the item at index out of the list and stops listening to it.
        /// </summary>
        internal void B(int index)
        {
            T0 item = this.Items[index];
            item.Updated().RemoveHandler(this.ChangedHandler);
            this.Items.RemoveAt(index);
            this.Version = this.Version + 1;
        }

        /// <summary>
        /// Moves the item at index towards the end while the next item has a higher Completed().
        /// </summary>
        internal void MoveForward(int index)
        {
            while (index < this.Items.Count - 1 && this.Items[index].Completed() < this.Items[index + 1].Completed())
            {
                T0 item = this.Items[index];
                this.Items[index] = this.Items[index + 1];
                this.Items[index + 1] = item;
                index++;
            }
        }

        /// <summary>
        /// Moves the item at index towards the start while the previous item has a lower
        /// Completed().
        /// </summary>
        internal void MoveBackward(int index)
        {
            while (index > 0 && this.Items[index].Completed() > this.Items[index - 1].Completed())
            {
                T0 item = this.Items[index];
                this.Items[index] = this.Items[index - 1];
                this.Items[index - 1] = item;
                index--;
            }
        }
    }
}
