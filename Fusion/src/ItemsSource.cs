using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;

namespace Fusion
{
    /// <summary>
    /// Items that a list view shows; the view reloads them when they are replaced or refreshed.
    /// </summary>
    public class ItemsSource<T> : IEnumerable<T>, INotifyCollectionChanged
    {
        private IEnumerable<T> items;

        public ItemsSource(IEnumerable<T> items)
        {
            // A null sequence becomes empty, so enumeration never meets null.
            this.items = items ?? Enumerable.Empty<T>();
        }

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        public IEnumerable<T> Items
        {
            get { return items; }
            set
            {
                // Replacing the sequence always notifies the views, even when the new one has the
                // same items.
                items = value ?? Enumerable.Empty<T>();
                Refresh();
            }
        }

        /// <summary>
        /// Tells the views that the items changed.
        /// </summary>
        public void Refresh()
        {
            // Reset, because no finer change is known; views reload every item.
            CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        public IEnumerator<T> GetEnumerator()
        {
            // Each enumeration starts the current sequence afresh, so a lazy query is evaluated
            // again every time.
            return items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
