using System;
using System.Collections.Generic;
namespace Teldalix.SuperSplines.Extensions {
	/// <summary>
	/// Represents a list of non-value objects. This class acts as a combination of a List and a Queue.
	/// When one of the items is no longer needed, you can return it to the pool with a call to 'RemoveRange'.
	/// Later, when a new item is required, you can call 'Add' and it automatically returns a new item or a recycled item.
	/// </summary>
	/// <typeparam name="T">The type of objects in this list.</typeparam>
	internal class PooledList<T>{
		private readonly Func<T> _objectGenerator;
		private readonly List<T> _list = new List<T>();
		private readonly Queue<T> _queue = new Queue<T>();
		public PooledList(Func<T> objectGenerator){
			if (objectGenerator == null){
				throw new ArgumentException("objectGenerator");
			}
			this._objectGenerator = objectGenerator;
		}
		public T this[int index]{
			get { return this._list[index]; }
		}
		public int Count{
			get { return this._list.Count; }
		}
		public T First{
			get { return this._list[0]; }
		}
		public T Add(){
			// Recycled items come back in the order they were returned and keep their old state;
			// only an empty pool calls the generator.
			var item = this._queue.Count > 0 ? this._queue.Dequeue() : this._objectGenerator.Invoke();
			this._list.Add(item);
			return item;
		}
		public void RemoveRange(int index, int count){
			// Items are queued before the list drops them, so the removed range returns to the
			// pool.
			for (var i = index; i < index + count; i++){
				this._queue.Enqueue(this._list[i]);
			}

			this._list.RemoveRange(index, count);
		}
		public void Sort(Comparison<T> comparison){
			this._list.Sort(comparison);
		}
		public void Clear(){
			var i = 0;

			while (i < this._list.Count){
				this._queue.Enqueue(this._list[i++]);
			}

			this._list.Clear();
		}
		/// <summary>
		/// Unlike Clear, this empties the pool too, so later adds create fresh items.
		/// </summary>
		public void ClearAll(){
			this._list.Clear();
			this._queue.Clear();
		}
	}
}
