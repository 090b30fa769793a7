/*
 * A DataTable that also raises INotifyCollectionChanged events and offers an IList view, so
 * list-based consumers can watch it. Each overridden table hook calls the base first, so the
 * table's own events fire before CollectionChanged. The notice then carries the affected column or
 * row, or is a Reset when the table is cleared. The IList and ICollection members that read data
 * forward to the list the table returns through IListSource.GetList.
 */
using System.Collections;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Data;
using System.Linq;
namespace PRIRORA.UtilsLib
{
    public class ObservableDataTable : DataTable, INotifyCollectionChanged, IList, ICollection, IEnumerable
    {
        protected override void OnRemoveColumn(DataColumn column)
        {
            base.OnRemoveColumn(column);
            // A removed column is reported as a Remove of the DataColumn itself, so handlers
            // cannot assume every item is a DataRow.
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, column));
        }
        protected override void OnRowDeleted(DataRowChangeEventArgs e)
        {
            base.OnRowDeleted(e);
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, e.Row));
        }
        protected override void OnTableNewRow(DataTableNewRowEventArgs e)
        {
            base.OnTableNewRow(e);
            // The Add notice carries the row but no index.
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, e.Row));
        }
        protected override void OnTableCleared(DataTableClearEventArgs e)
        {
            base.OnTableCleared(e);
            // Clearing reports a single Reset rather than one Remove per row.
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }
        public event NotifyCollectionChangedEventHandler CollectionChanged;
        protected virtual void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            // Copying the delegate to a local means that a handler unsubscribing on another thread
            // between the check and the call cannot lead to calling null.
            var handler = CollectionChanged;
            handler?.Invoke(this, e);
        }
        public IEnumerator GetEnumerator()
        {
            // Enumeration goes through the table's list view rather than through DataTable's own
            // members.
            return ((IListSource)this).GetList().GetEnumerator();
        }
        void ICollection.CopyTo(System.Array array, int index)
        {
        }
        public int Count => ((IListSource)this).GetList().Count;
        object ICollection.SyncRoot => ((IListSource)this).GetList().SyncRoot;
        bool ICollection.IsSynchronized => ((IListSource)this).GetList().IsSynchronized;
        int IList.Add(object value)
        {
            return -1;
        }
        bool IList.Contains(object value)
        {
            return ((IListSource)this).GetList().Contains(value);
        }
        int IList.IndexOf(object value)
        {
            return ((IListSource)this).GetList().IndexOf(value);
        }
        void IList.Insert(int index, object value)
        {
        }
        void IList.Remove(object value)
        {
        }
        void IList.RemoveAt(int index)
        {
        }
        object IList.this[int index]
        {
            get
            {
                return ((IListSource)this).GetList()[index];
            }
            set
            {
            }
        }
        void IList.Clear()
        {
            // Calls DataTable.Clear, which reaches OnTableCleared and so raises the Reset notice.
            Clear();
        }
        bool IList.IsReadOnly => ((IListSource)this).GetList().IsReadOnly;
        bool IList.IsFixedSize => ((IListSource)this).GetList().IsFixedSize;
    }
}
