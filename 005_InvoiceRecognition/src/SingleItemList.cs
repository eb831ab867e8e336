/*
 * SingleItemList wraps exactly one value as a read-only list of length one, implementing the
 * generic and non-generic list, collection and read-only interfaces explicitly. Count is always 1,
 * and the indexers return the item only for index 0. Every mutating member throws
 * NotSupportedException. Lookups compare against the item with EqualityComparer<T>.Default. Each
 * GetEnumerator call returns a new enumerator, so separate enumerations do not share state.
 */
using System.Collections;

internal sealed class SingleItemList<T>(T item) : IEnumerable, ICollection, IList, IEnumerable<T>, IReadOnlyCollection<T>, IReadOnlyList<T>, ICollection<T>, IList<T>
{
  IEnumerator IEnumerable.GetEnumerator() =>
    new SingleItemEnumerator(item);

  int ICollection.Count => 1;
  bool ICollection.IsSynchronized => false;
  object ICollection.SyncRoot => this;

  /// <summary>
  /// Writes only the single item at the given position, because the list has exactly one element.
  /// </summary>
  void ICollection.CopyTo(Array array, int index) =>
    array.SetValue(item, index);

  object? IList.this[int index]
  {
    // Index 0 is the only valid position; any other index, including negative ones, throws
    // IndexOutOfRangeException.
    get => index == 0 ? item : throw new IndexOutOfRangeException();
    set => throw new NotSupportedException();
  }

  bool IList.IsFixedSize => true;
  bool IList.IsReadOnly => true;

  int IList.Add(object? value) =>
    throw new NotSupportedException();

  void IList.Clear() =>
    throw new NotSupportedException();

  /// <summary>
  /// Converts the argument to T, then compares it with the single item.
  /// </summary>
  bool IList.Contains(object? value) =>
    EqualityComparer<T>.Default.Equals(item, (T)value!);

  int IList.IndexOf(object? value) =>
    EqualityComparer<T>.Default.Equals(item, (T)value!) ? 0 : -1;

  void IList.Insert(int index, object? value) =>
    throw new NotSupportedException();

  void IList.Remove(object? value) =>
    throw new NotSupportedException();

  void IList.RemoveAt(int index) =>
    throw new NotSupportedException();

  IEnumerator<T> IEnumerable<T>.GetEnumerator() =>
    new SingleItemEnumerator(item);

  int IReadOnlyCollection<T>.Count => 1;

  T IReadOnlyList<T>.this[int index] =>
    index == 0 ? item : throw new IndexOutOfRangeException();

  int ICollection<T>.Count => 1;
  bool ICollection<T>.IsReadOnly => true;

  void ICollection<T>.Add(T itemToAdd) =>
    throw new NotSupportedException();

  void ICollection<T>.Clear() =>
    throw new NotSupportedException();

  bool ICollection<T>.Contains(T otherItem) =>
    EqualityComparer<T>.Default.Equals(item, otherItem);

  /// <summary>
  /// Fills the one slot at arrayIndex and leaves the rest of the array untouched.
  /// </summary>
  void ICollection<T>.CopyTo(T[] array, int arrayIndex) =>
    array[arrayIndex] = item;

  bool ICollection<T>.Remove(T otherItem) =>
    throw new NotSupportedException();

  T IList<T>.this[int index]
  {
    get => index == 0 ? item : throw new IndexOutOfRangeException();
    set => throw new NotSupportedException();
  }

  int IList<T>.IndexOf(T otherItem) =>
    EqualityComparer<T>.Default.Equals(item, otherItem) ? 0 : -1;

  void IList<T>.Insert(int index, T itemToInsert) =>
    throw new NotSupportedException();

  void IList<T>.RemoveAt(int index) =>
    throw new NotSupportedException();

  /// <summary>
  /// Yields the item once: the first MoveNext returns true, and every later call returns false
  /// until Reset is called.
  /// </summary>
  private sealed class SingleItemEnumerator(T item) : IEnumerator<T>
  {
    /// <summary>
    /// Starts false, so the first MoveNext succeeds; after that it stays true and ends the
    /// sequence.
    /// </summary>
    private bool _moved;
    public T Current => item;
    object? IEnumerator.Current => item;

    public bool MoveNext()
    {
      if (!_moved)
        return _moved = true;
      return false;
    }

    public void Reset() => _moved = false;
    public void Dispose() { }
  }
}
