using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;

namespace MelroLia
{
	/// <summary>
	/// ObservableCollection with bulk update support: ReplaceAll clears and refills the collection
	/// and raises CollectionChanged with Reset (and PropertyChanged for Count/Item[]) exactly once.
	/// </summary>
	public class BulkObservableCollection<T> : ObservableCollection<T>
	{
		/// <summary>
		/// Replaces all items with <paramref name="items"/> and notifies bound controls with a single
		/// Reset event (no per-item Add/Remove events).
		/// </summary>
		public void ReplaceAll(IEnumerable<T> items)
		{
			// Throws when called from a CollectionChanged handler while more than one handler is
			// attached.
			CheckReentrancy();

			// Writing to the inner Items list raises no per-item events; the notifications are
			// raised once below. A null argument just empties the collection.
			this.Items.Clear();
			if (items != null)
			{
				foreach (T item in items)
				{
					this.Items.Add(item);
				}
			}

			OnPropertyChanged(new PropertyChangedEventArgs(nameof(Count)));
			OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
			// Reset is used because a single Add or Remove event cannot describe a full
			// replacement.
			OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
		}
	}
}
