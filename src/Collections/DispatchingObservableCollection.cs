/*
 * Keeps every change to the collection, and every notification it raises, on the thread that
 * created it. Each mutating override and both notification overrides pass their base call to one
 * helper that runs it on that thread, so a base mutator's own notifications are already there and
 * run inline.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows.Threading;
using NLog;

namespace GisCore.Collections
{
	/// <summary>
	/// ObservableCollection implementation that decorates ObservableCollection with Dispatcher to handle thread-sensitive collection iterations.
	/// Useful when databinding to WPF/Silverlight UI.
	/// </summary>
	/// <typeparam name="T"></typeparam>
	public class DispatchingObservableCollection<T> : ObservableCollection<T>
	{
		private static readonly Logger logger = LogManager.GetCurrentClassLogger();
		/// <summary>
		/// Captured once in the constructor: the dispatcher of the thread that builds the
		/// collection.
		/// </summary>
		private readonly Dispatcher _currentDispatcher;

		public DispatchingObservableCollection()
		{
			this._currentDispatcher = Dispatcher.CurrentDispatcher;
		}

		private void DoDispatchedAction(Action action)
		{
			// On the owning thread the action runs inline; otherwise Invoke blocks the caller
			// until the owning thread has run it at DataBind priority.
			if (this._currentDispatcher.CheckAccess())
				action.Invoke();
			else
				this._currentDispatcher.Invoke(DispatcherPriority.DataBind, action);
		}

		protected override void ClearItems()
		{
			DoDispatchedAction(() => base.ClearItems());
		}

		protected override void InsertItem(int index, T item)
		{
			DoDispatchedAction(() => base.InsertItem(index, item));
		}

		protected override void MoveItem(int oldIndex, int newIndex)
		{
			DoDispatchedAction(() => base.MoveItem(oldIndex, newIndex));
		}

		protected override void RemoveItem(int index)
		{
			DoDispatchedAction(() => base.RemoveItem(index));
		}

		protected override void SetItem(int index, T item)
		{
			DoDispatchedAction(() => base.SetItem(index, item));
		}

		protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
		{
			DoDispatchedAction(() => base.OnCollectionChanged(e));
		}

		protected override void OnPropertyChanged(PropertyChangedEventArgs e)
		{
			DoDispatchedAction(() => base.OnPropertyChanged(e));
		}

		/// <summary>
		/// Simply deprecated mehod to keeped it backward compatible.
		/// </summary>
		/// <param name="item"></param>
		public void Add(T item)
		{
            // Inserts at index 0, so items appear newest first; code holding the collection as
            // Collection<T> or ICollection<T> reaches the base Add, which appends at the end.
            InsertItem(0, item);
		}

        public void UpdateItem(int index, T item)
        {
            // An out-of-range index is logged and ignored instead of throwing, leaving the
            // collection unchanged.
            if ((index < 0) || (index >= Count))
            {
                logger.Fatal("Quick crash fix - must revise by VELDATRA");
                return;
            }
            SetItem(index, item);
        }
	}
}
