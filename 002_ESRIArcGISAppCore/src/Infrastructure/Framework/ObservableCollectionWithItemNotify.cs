/*
 * Keeps an observable collection that also forwards each item's PropertyChanged as one ItemChanged
 * event, carrying the item and the original args. Adding, replacing, removing and clearing each
 * hook or unhook the item's handler, so only items still in the collection are listened to.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace ESRI.ArcGIS.AppCore.Infrastructure.Framework
{
    public class ItemPropertyChangedEventArgs<T> : EventArgs
    {
        public ItemPropertyChangedEventArgs(T item, PropertyChangedEventArgs args)
        {
            Item = item;
            Args = args;
        }

        public T Item { get; private set; }
        public PropertyChangedEventArgs Args { get; private set; }
    }

    public class ObservableCollectionWithItemNotify<T> : ObservableCollection<T> where T : INotifyPropertyChanged
    {
        public event EventHandler<ItemPropertyChangedEventArgs<T>> ItemChanged;

        public ObservableCollectionWithItemNotify()
        {
        }

        public ObservableCollectionWithItemNotify(IEnumerable<T> items)
        {
            // Items go through Add and so through InsertItem, which hooks the initial items too; a
            // null sequence throws.
            foreach (var item in items)
                Add(item);
        }

        protected override void InsertItem(int index, T item)
        {
            base.InsertItem(index, item);
            item.PropertyChanged += Item_PropertyChanged;
        }

        protected override void SetItem(int index, T item)
        {
            // The old item is unhooked before it is replaced, while this[index] still returns it.
            this[index].PropertyChanged -= Item_PropertyChanged;
            base.SetItem(index, item);
            item.PropertyChanged += Item_PropertyChanged;
        }

        protected override void RemoveItem(int index)
        {
            this[index].PropertyChanged -= Item_PropertyChanged;
            base.RemoveItem(index);
        }

        protected override void ClearItems()
        {
            // Items are unhooked before the base clears them, since they can't be reached
            // afterwards.
            foreach (var item in this)
                item.PropertyChanged -= Item_PropertyChanged;
            base.ClearItems();
        }

        private void Item_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var handler = ItemChanged;
            if (handler != null)
                handler(this, new ItemPropertyChangedEventArgs<T>((T)sender, e));
        }
    }
}
