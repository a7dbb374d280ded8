using System.Collections.Generic;

// A list that holds each item once.
public class UniqueList<T> {
	List<T> _items = new List<T>();

	public int Count { get { return _items.Count; } }
	public T this[int index] { get { return _items[index]; } }

	public void Add (T item) {
		if (!_items.Contains(item)) {
			_items.Add(item);
		}
	}
}
