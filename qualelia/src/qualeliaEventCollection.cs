/*
 * Items live in m_array, with m_count slots in use, and the array grows by doubling through
 * EnsureCapacity and the Capacity setter. Synchronized and ReadOnly return wrappers that hold the
 * given list rather than a copy; they are subclasses built through the protected Tag constructor,
 * which leaves their own array null, so each member they use is overridden to forward to the
 * wrapped list. The synchronized wrapper locks around each forwarded call, and the read-only
 * wrapper throws NotSupportedException from mutating members. Enumerators record m_version at
 * creation and MoveNext fails once any mutation has bumped it.
 */
using System.Collections;
using System.ComponentModel;

namespace qualelia
{
	/// <summary>
	/// Growable array of qualeliaEvent that exposes IList and ITypedList so it can be data-bound.
	/// Every mutation bumps m_version so live enumerators can detect changes.
	/// </summary>
	[System.Serializable]
	public class qualeliaEventCollection : IList, System.ICloneable, ITypedList
	{
		private const int DEFAULT_CAPACITY = 16;

		private qualeliaEvent[] m_array;

		/// <summary>
		/// Number of slots in use; slots from m_count up to the array length hold default values.
		/// </summary>
		private int m_count = 0;

		/// <summary>
		/// Not serialized, so a deserialized collection starts again at version 0.
		/// </summary>
		[System.NonSerialized]
		private int m_version = 0;

		/// <summary>
		/// Typed enumerator returned by GetEnumerator, so foreach over the collection yields
		/// qualeliaEvent without casting.
		/// </summary>
		public interface IibaEventCollectionEnumerator
		{
			qualeliaEvent Current { get; }

			bool MoveNext();

			void Reset();
		}

		private class Enumerator : IEnumerator, IibaEventCollectionEnumerator
		{
			private readonly qualeliaEventCollection m_collection;

			private int m_index;

			private readonly int m_version;

			internal Enumerator(qualeliaEventCollection tc)
			{
				m_collection = tc;
				m_index = -1;
				// MoveNext compares against this snapshot; Reset does not refresh it, so a reset
				// after a change still throws on the next MoveNext.
				m_version = tc.m_version;
			}

			/// <summary>
			/// Reads through the indexer, so Current before the first MoveNext or after the last
			/// throws ArgumentOutOfRangeException from ValidateIndex; it does not check the
			/// version.
			/// </summary>
			public qualeliaEvent Current => m_collection[m_index];

            object IEnumerator.Current => Current;

            public bool MoveNext()
			{
				// The check comes before advancing, so even the call that would have returned
				// false throws after a change.
				if (m_version != m_collection.m_version)
				{
					throw new System.InvalidOperationException("Collection was modified; enumeration operation may not execute.");
				}

				++m_index;
				return (m_index < m_collection.Count);
			}


			public void Reset()
			{
				m_index = -1;
			}
		}

		private class SyncibaEventCollection : qualeliaEventCollection
		{
			private readonly qualeliaEventCollection m_collection;
			private readonly object m_root;

			internal SyncibaEventCollection(qualeliaEventCollection list) : base(Tag.Default)
			{
				// Locks on the object the wrapped list returned as SyncRoot at construction, which
				// this wrapper also returns as its own SyncRoot.
				m_root = list.SyncRoot;
				m_collection = list;
			}

			public override void CopyTo(qualeliaEvent[] array)
			{
				lock (m_root)
					m_collection.CopyTo(array);
			}

			public override void CopyTo(qualeliaEvent[] array, int start)
			{
				lock (m_root)
					m_collection.CopyTo(array, start);
			}

			public override int Count 
			{ 
				get 
				{ 
							
					lock (m_root) 
						return m_collection.Count;
				} 
			}

			public override bool IsSynchronized => true;

            public override object SyncRoot => m_root;

            public override qualeliaEvent this[int i]
			{
				get { lock(m_root) return m_collection[i]; }
				set { lock(m_root) m_collection[i] = value; }
			}

			public override int Add(qualeliaEvent x) 
			{
				lock (m_root)
					return m_collection.Add(x);
			}

			public override void Clear()
			{
				lock (m_root)
					m_collection.Clear();
			}

			public override bool Contains(qualeliaEvent x)
			{
				lock (m_root)
					return m_collection.Contains(x);
			}

			public override int IndexOf(qualeliaEvent x)
			{
				lock (m_root)
					return m_collection.IndexOf(x);
			}

			public override void Insert(int pos, qualeliaEvent x)
			{
				lock (m_root)
					m_collection.Insert(pos, x);
			}

			public override void Remove(qualeliaEvent x)
			{
				lock (m_root)
					m_collection.Remove(x);
			}

			public override void RemoveAt(int pos)
			{
				lock (m_root)
					m_collection.RemoveAt(pos);
			}

			public override bool IsFixedSize => m_collection.IsFixedSize;

            public override bool IsReadOnly => m_collection.IsReadOnly;

            public override qualeliaEventCollection.IibaEventCollectionEnumerator GetEnumerator()
			{
				// The lock covers only creating the enumerator; iterating reads the wrapped list
				// without it, so a caller that iterates must lock SyncRoot itself.
				lock (m_root)
					return m_collection.GetEnumerator();
			}

			public override int Capacity
			{
				get { lock(m_root) return m_collection.Capacity; }
				set { lock(m_root) m_collection.Capacity = value; }
			}

			public override object Clone()
			{
				// Returns a plain clone of the wrapped list, not a synchronized wrapper; the
				// read-only Clone likewise returns a writable copy.
				lock (m_root)
					return m_collection.Clone();
			}

			public override void RemoveRange(int index, int count)
			{
				lock (m_root)
					m_collection.RemoveRange(index, count);
			}

			public override int AddRange(qualeliaEventCollection x)
			{
				lock (m_root)
					return m_collection.AddRange(x);
			}

			public override int AddRange(qualeliaEvent[] x)
			{
				lock (m_root)
					return m_collection.AddRange(x);
			}
		}

		private class ReadOnlyibaEventCollection : qualeliaEventCollection
		{
			private readonly qualeliaEventCollection m_collection;

			internal ReadOnlyibaEventCollection(qualeliaEventCollection list) : base(Tag.Default)
			{
				m_collection = list;
			}

			public override void CopyTo(qualeliaEvent[] array)
			{
				m_collection.CopyTo(array);
			}

			public override void CopyTo(qualeliaEvent[] array, int start)
			{
				m_collection.CopyTo(array, start);
			}

			public override object Clone()
			{
				return m_collection.Clone();
			}

			public override int Count => m_collection.Count;

            public override bool IsSynchronized => m_collection.IsSynchronized;

            public override object SyncRoot => m_collection.SyncRoot;

            public override qualeliaEvent this[int i]
			{
				get	{ return m_collection[i];	}
				set { throw new System.NotSupportedException("This is a Read Only Collection and cannot be modified");}
			}

			public override int Add(qualeliaEvent x) { throw new System.NotSupportedException("This is a Read Only Collection and cannot be modified"); }

			public override void Clear()
			{
				throw new System.NotSupportedException("This is a Read Only Collection and cannot be modified");
			}

			public override bool Contains(qualeliaEvent x)
			{
				return m_collection.Contains(x);
			}

			public override int IndexOf(qualeliaEvent x)
			{
				return m_collection.IndexOf(x);
			}

			public override void Insert(int pos, qualeliaEvent x)
			{
				throw new System.NotSupportedException("This is a Read Only Collection and cannot be modified");
			}

			public override void Remove(qualeliaEvent x)
			{
				throw new System.NotSupportedException("This is a Read Only Collection and cannot be modified");
			}

			public override void RemoveAt(int pos)
			{
				throw new System.NotSupportedException("This is a Read Only Collection and cannot be modified");
			}

			public override bool IsFixedSize => true;

            public override bool IsReadOnly => true;

            public override qualeliaEventCollection.IibaEventCollectionEnumerator GetEnumerator()
			{
				// Returns the wrapped list's enumerator, so changes made through the original list
				// still make it throw.
				return m_collection.GetEnumerator();
			}

			public override int Capacity
			{
				get { return m_collection.Capacity; }
				set { throw new System.NotSupportedException("This is a Read Only Collection and cannot be modified");}
			}

			public override int AddRange(qualeliaEventCollection x)
			{
				throw new System.NotSupportedException("This is a Read Only Collection and cannot be modified");
			}

			public override int AddRange(qualeliaEvent[] x)
			{
				throw new System.NotSupportedException("This is a Read Only Collection and cannot be modified");
			}
		}

		public static qualeliaEventCollection Synchronized(qualeliaEventCollection list)
		{
			if (list == null)
				throw new System.ArgumentNullException("list"); 

			// The wrapper holds list itself, so later changes made directly to list are seen
			// through it.
			return new SyncibaEventCollection(list);
		}

		public static qualeliaEventCollection ReadOnly(qualeliaEventCollection list) 
		{
			if (list == null)
				throw new System.ArgumentNullException("list"); 

			return new ReadOnlyibaEventCollection(list);
		}

        protected enum Tag
		{
			Default
		}

		public qualeliaEventCollection() 
		{
			m_array = new qualeliaEvent[DEFAULT_CAPACITY];
		}
		
		public qualeliaEventCollection(int capacity)
		{
			// A capacity of 0 is allowed and the first Add grows it to DEFAULT_CAPACITY; a
			// negative capacity makes the array creation throw OverflowException.
			m_array = new qualeliaEvent[capacity];
		}

		public qualeliaEventCollection(qualeliaEventCollection c)
		{
			// The array is sized exactly to the source count, so AddRange's >= test still grows
			// it: copying 5 items yields capacity 10, and copying an empty collection yields 16.
			m_array = new qualeliaEvent[c.Count];
			AddRange(c);
		}

		public qualeliaEventCollection(qualeliaEvent[] a)
		{
			m_array = new qualeliaEvent[a.Length];
			AddRange(a);
		}

		protected qualeliaEventCollection(Tag t)
		{
			m_array = null;
		}

		public virtual int Count => m_count;

        public virtual void CopyTo(qualeliaEvent[] array) 
		{
			this.CopyTo(array, 0);
		}

		public virtual void CopyTo(qualeliaEvent[] array, int start)
		{
			// The destination needs m_count slots from start on: a 10-element array with start 7
			// has room for 3, so 4 items throw ArgumentException.
			if (m_count > array.GetUpperBound(0) + 1 - start)
				throw new System.ArgumentException("Destination array was not long enough.");		

			System.Array.Copy(m_array, 0, array, start, m_count);	
		}

		/// <summary>
		/// Arrays report false here, and SyncRoot is the current array object, which Capacity
		/// changes and Clear replace.
		/// </summary>
		public virtual bool IsSynchronized => m_array.IsSynchronized;

        public virtual object SyncRoot => m_array.SyncRoot;

        public virtual qualeliaEvent this[int index] 
		{
			get 
			{			
				ValidateIndex(index);
				return m_array[index];
			}
			set 
			{
				ValidateIndex(index);
				// Replacing an item also bumps the version, so any open enumerator throws on its
				// next MoveNext.
				++m_version;
				m_array[index] = value;
			}
		}

		public virtual int Add(qualeliaEvent item)
		{
			if (m_count == m_array.Length)
				EnsureCapacity(m_count + 1);
		
			m_array[m_count] = item;
			m_version++;

			// Returns the index the item went to: with 3 items it is stored at index 3, 3 is
			// returned and the count becomes 4.
			return m_count++;
		}

		public virtual void Clear()
		{
			++m_version;
			
			// Clearing discards any grown capacity and starts over with a fresh 16-slot array.
			m_array = new qualeliaEvent[DEFAULT_CAPACITY];

			m_count = 0;
		}

		public virtual object Clone()
		{
			// The copy's array is sized to the count, so its next Add grows it; items are copied
			// with Array.Copy, not cloned one by one, and the version carries over.
			qualeliaEventCollection newColl = new qualeliaEventCollection(m_count);
			System.Array.Copy(m_array, 0, newColl.m_array, 0, m_count);
			newColl.m_count = m_count;
			newColl.m_version = m_version;

			return newColl;
		}

		public virtual bool Contains(qualeliaEvent item)
		{
			// Linear search calling each stored item's Equals with the argument; IndexOf gives the
			// first matching index or -1.
			for (int i=0; i != m_count; ++i)
				if (m_array[i].Equals(item))
					return true;
			return false;
		}

		public virtual int IndexOf(qualeliaEvent item)
		{
			for (int i=0; i != m_count; ++i)
			if (m_array[i].Equals(item))
				return i;
			return -1;
		}

		public virtual void Insert(int index, qualeliaEvent item)
		{
			// The index may equal the count, which appends. With 4 items, inserting at 1 moves
			// items 1 to 3 up to 2 to 4 before storing the new one.
			ValidateIndex(index, true);
			if (m_count == m_array.Length)
				EnsureCapacity(m_count + 1);
		
			if (index < m_count)
				System.Array.Copy(m_array, index, m_array, index+1, m_count - index);
			
			m_array[index] = item;
			m_count++;
			m_version++;
		}

		public virtual void Remove(qualeliaEvent item)
		{
			int i = IndexOf(item);
			// Only the first match is removed; an absent item throws ArgumentException before the
			// version changes.
			if (i < 0)
				throw new System.ArgumentException("Cannot remove the specified item because it was not found in the specified Collection.");
			++m_version;
			RemoveAt(i);
		}

		public virtual void RemoveAt(int index)
		{
			ValidateIndex(index);

			// The count drops first, so the copy length m_count - index covers exactly the tail:
			// with 5 items, removing index 1 moves items 2 to 4 down to 1 to 3, and slot 4 is then
			// cleared.
			m_count--;

			if (index < m_count)
				System.Array.Copy(m_array, index + 1, m_array, index, m_count - index);

			// We can't set the deleted entry equal to null, because it might be a value type.
			// Instead, we'll create an empty single-element array of the right type and copy it 
			// over the entry we want to erase.
	        qualeliaEvent[] temp = new qualeliaEvent[1];
			System.Array.Copy(temp, 0, m_array, m_count, 1);
			m_version++;
		}

		public virtual void RemoveRange(int index, int count)
		{
			ValidateIndex(index);
			// Both the first and last index of the range must be in use. With 6 items,
			// RemoveRange(1, 2) sets the count to 4, moves items 3 to 5 down to 1 to 3, and clears
			// slots 4 and 5.
			ValidateIndex(index+count-1);

			m_count -= count;

			if (index < m_count)
				System.Array.Copy(m_array, index + count, m_array, index, m_count - index);

			// We can't set the deleted entry equal to null, because it might be a value type.
			// Instead, we'll create an empty single-element array of the right type and copy it 
			// over the entry we want to erase.
			qualeliaEvent[] temp = new qualeliaEvent[count];
			System.Array.Copy(temp, 0, m_array, m_count, count);
			m_version++;
		}

		public virtual bool IsFixedSize => false;

        public virtual bool IsReadOnly => false;

        public virtual qualeliaEventCollection.IibaEventCollectionEnumerator GetEnumerator()
		{
			return new qualeliaEventCollection.Enumerator(this);
		}

		public PropertyDescriptorCollection GetItemProperties(PropertyDescriptor[] listAccessors)
		{
			// A non-null accessor list asks about a nested list, which this collection does not
			// describe, so null is returned; otherwise the bound columns are qualeliaEvent's
			// properties.
			if (listAccessors != null)
				return (null);

			return TypeDescriptor.GetProperties(typeof(qualeliaEvent));
		}

		public string GetListName(PropertyDescriptor[] listAccessors)
		{
			if (listAccessors != null)
				return (null);

			return ("qualeliaEventCollection");
		}

		public virtual int Capacity
		{
			get
			{
				return m_array.Length;
			}
			set
			{
				// Never shrinks below the count. A value of 0, reachable only when empty, replaces
				// a non-empty array with a fresh 16-slot one, so TrimToSize on an empty collection
				// leaves capacity 16. Resizing does not bump the version.
				if(value < m_count)
					value = m_count;

				if(value != m_array.Length)
				{
					if (value > 0)
					{
						qualeliaEvent[] newArray = new qualeliaEvent[value];
						System.Array.Copy(m_array, newArray, m_count);
						m_array = newArray;
					}
					else
					{
						m_array = new qualeliaEvent[DEFAULT_CAPACITY];
					}
				}
			}
		}

		public virtual int AddRange(qualeliaEventCollection x) 
		{
			// The >= test grows even when the items would fit exactly: 10 items in 16 slots plus 6
			// more gives 16 >= 16, so capacity becomes 32. Both overloads return the new count,
			// not an index.
			if (m_count + x.Count >= m_array.Length) 
				this.EnsureCapacity(m_count + x.Count);

			System.Array.Copy(x.m_array, 0, m_array, m_count, x.Count);
			m_count += x.Count;
			m_version++;

			return m_count;
		}

		public virtual int AddRange(qualeliaEvent[] x) 
		{
			if (m_count + x.Length >= m_array.Length) 
				this.EnsureCapacity(m_count + x.Length);

			System.Array.Copy(x, 0, m_array, m_count, x.Length);
			m_count += x.Length;
			m_version++;

			return m_count;
		}


		public virtual void TrimToSize()
		{
			this.Capacity = m_count;
		}

	
		private void ValidateIndex(int i) 
		{ 
			ValidateIndex(i, false); 
		}


		private void ValidateIndex(int i, bool allowEqualEnd) 
		{
			var max = (allowEqualEnd) ? (m_count) : (m_count-1);
			if (i < 0 || i > max)
				throw new System.ArgumentOutOfRangeException("Index was out of range.  Must be non-negative and less than the size of the collection.", i, "Specified argument was out of the range of valid values.");
		}

		private void EnsureCapacity(int min)
		{
			// Doubles the current length, or starts at 16 from an empty array, and uses min when
			// doubling is not enough: length 16 needing 40 gives 40.
			int newCapacity = ((m_array.Length == 0) ? DEFAULT_CAPACITY : m_array.Length * 2);
			if (newCapacity < min) newCapacity = min;
			this.Capacity = newCapacity;
		}



		void ICollection.CopyTo(System.Array array, int start)
		{
			// The cast throws InvalidCastException unless the destination is a qualeliaEvent[].
			this.CopyTo((qualeliaEvent[])array,start);
		}

		/// <summary>
		/// Each IList member casts its object argument to qualeliaEvent, so a value of another type
		/// throws InvalidCastException.
		/// </summary>
		object IList.this[int i] { get => this[i]; set => this[i] = (qualeliaEvent)value; }

        int IList.Add(object x)
		{
			return this.Add((qualeliaEvent)x);
		}

		bool IList.Contains(object x) 
		{
			return this.Contains((qualeliaEvent)x);
		}

		int IList.IndexOf(object x)
		{
			return this.IndexOf((qualeliaEvent)x);
		}

		void IList.Insert(int pos, object x)
		{
			this.Insert(pos,(qualeliaEvent)x);
		}

		void IList.Remove(object x)
		{
			this.Remove((qualeliaEvent)x);
		}

		void IList.RemoveAt(int pos)
		{
			this.RemoveAt(pos);
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			// The cast holds because Enumerator implements IEnumerator, and the wrappers return
			// their wrapped list's Enumerator.
			return (IEnumerator)this.GetEnumerator();
		}
	}
}
