using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.Permissions;
using System.Runtime.Serialization;

namespace Norrinex.ORMapper.Collection {
/// <summary>
/// A basic set class
/// </summary>
/// <remarks>
/// This is modeled after Smalltalk's Set class with the notable
/// exception that Sets keep the order of entries.
/// </remarks>
[Serializable]
public class Set<K> : IEnumerable<K>, IEnumerable, ISerializable, IDeserializationCallback, ICloneable {
	protected SetKey<K>[] assocData;
	/// <summary>
	/// Hash slots hold a position plus one, so that zero marks an empty slot.
	/// </summary>
	protected int[] assocKeys;
	protected int usedSize;
	protected int deletedSize;

	/// <summary>
	/// Create set with an initial estimated capacity of <code>defSize</code>
	/// </summary>
	public Set(int defSize) {
		Alloc(defSize);
	}

	/// <summary>
	/// Create a set with a default initial capacity
	/// </summary>
	public Set() {
		Alloc(8);
	}

	/// <summary>
	/// Create a set from its serialized form
	/// </summary>
	public Set(SerializationInfo info, StreamingContext context) {
		int n = info.GetInt32("count");
		deletedSize=usedSize=0;
		this.Alloc(n);
		for (int i=0; i<n; i++) {
			assocData[usedSize].Key = (K) info.GetValue("key"+usedSize, typeof(K));
			assocData[usedSize++].HasData = true;
		}
		reAssoc();
	}

	/// <summary>
	/// Serialize the set
	/// </summary>
	public virtual void GetObjectData(SerializationInfo info, StreamingContext context) {
		// After compressing, positions 0..usedSize-1 all hold data, so keys are written as key0,
		// key1, and so on.
		Compress();
		info.AddValue("count", usedSize);
		for (int i=0; i<this.usedSize; i++) {
			info.AddValue("key"+i, assocData[i].Key);
		}
	}

	/// <summary>
	/// Keys may not hash correctly until the whole object graph is deserialized, so the table is
	/// rebuilt again here.
	/// </summary>
	void IDeserializationCallback.OnDeserialization(object o) {
		reAssoc();
	}

	object ICloneable.Clone() {
		Compress();
		// After Compress, positions run from 0 to Count-1 with no gaps.
		Set<K> ret = new Set<K>(Count);
		for (int i=0; i<Count; i++) {
			ret.Add(this[i]);
		}
		return ret;
	}

	/// <summary>
	/// Add a key to this set.
	/// </summary>
	public void Add(K key) {
		int pos = this.KeyPos(key);
		if (pos<0) {
			// Alloc may compress and lower usedSize, so usedSize is read only after it.
			this.Alloc(this.usedSize+1);
			assocData[this.usedSize].Key = key;
			assocData[this.usedSize].HasData = true;
			int toIndex = this.usedSize++;
			this.addAssoc(toIndex);
		} else {
			// An equal key replaces the stored one but keeps its position and order.
			assocData[pos].Key = key;
			assocData[pos].HasData = true;
		}
	}
	/// <summary>
	/// Access a member of the array by index
	/// </summary>
	/// <param name="index">The index of the entry.</param>
	/// <returns>The key value at the given index (object)</returns>
	public K this[int index] {
		// The index is a storage position, and removed positions stay until Compress, so it can
		// differ from the item's ordinal.
		get {
			if (!assocData[index].HasData) {
				throw new ArgumentOutOfRangeException("index", "No value at index "+index.ToString());
			}
			return assocData[index].Key;
		}
	}

	/// <summary>
	/// Returns the number of items contained in this set.
	/// </summary>
	public int Count {
		get {
			return usedSize - deletedSize;
		}
	}

	/// <summary>
	/// Returns the number of items contained in this set.
	/// </summary>
	public int GetSize() {
		// This includes removed positions, unlike Count, and is the bound for valid positions.
		return usedSize;
	}

	/// <summary>
	/// Lookup a key in the set
	/// </summary>
	/// <param name="key">A key to be looked up. </param>
	/// <returns>A key that equals the input parameter, or null if no such entry was found. </returns>
	public K Lookup(K key) {
		int i = KeyPos(key);
		if (i >= 0)
			return this[i];
		else
			return default(K);
	}

	/// <summary>
	/// Remove the given item from this set.  
	/// </summary>
	/// <param name="key">The element to be removed</param>
	/// <returns>True if the key was removed, else false</returns>
	public bool Remove(K key) {
		int i = KeyPos(key);
		if (i >=0) {
			// The hash slot stays filled so that the probe chains through it still reach later
			// keys; the HasData check skips it until Compress rebuilds the table.
			assocData[i].HasData = false;
			deletedSize++;
			return true;
		} return false;
	}

	private void RemoveAll() {
		int n = assocData.Length;
		assocData = null;
		deletedSize=usedSize=0;
		Alloc(n);
	}

	/// <summary>
	/// Returns the position of the key within the Set.
	/// </summary>
	/// <param name="key">A key to search for</param>
	/// <returns>The index of an object; 'key', or -1 if not found.</returns>
	public int KeyPos(K key) {
		int p;
		if (this.assocKeys != null) {
			int hash = Math.Abs(GetMemberHash(key));
			int index = hash % this.assocKeys.Length;
			// The table stays at most a third full, so probing always reaches an empty slot and
			// ends.
			while (this.assocKeys[index]!=0) {
				int pos = this.assocKeys[index]-1;
				if (assocData[pos].HasData && assocData[pos].Key != null && CompareMembers(assocData[pos].Key, key))
					return pos;
				if (++index>= this.assocKeys.Length) index=0;
			}
		} else for (p=0; p<usedSize; p++) {
			if (assocData[p].HasData && CompareMembers(assocData[p].Key, key))
				return p;
		}
		return -1;
	}

	/// <summary>
	/// Determine if a set has a given key.
	/// </summary>
	/// <param name="key">Key to lookup in the cache</param>
	/// <returns><b>True</b> if the given key is contained in the set, else <b>false</b>.</returns>
	public bool Has(K key) {
		return KeyPos(key) >= 0;
	}

	/// <summary>
	/// Make sure the Set has room for the given number of entries.
	/// </summary>
	/// <param name="newArraySize">The prospective new size of the array.</param>
	/// <remarks>
	/// This is a basic, housekeeping method that intelligently allocates storage for the array.
	/// The current implementation doubles the previous array size if the new array size is too small.
	/// </remarks>
	public void Alloc(int newArraySize) {
		if (assocData == null) {
			assocData = new SetKey<K>[newArraySize];
			// The hash table has 3*capacity+2 slots and exists only from capacity 11 (35 slots);
			// capacity 10 gives 32, and lookups then scan linearly.
			int k = newArraySize*3+2;
			if (k>=33) this.assocKeys = new int[k];
		} else if (newArraySize > assocData.Length) {
			if (this.deletedSize > 0) {
				// Compress frees one slot per removed entry, so fewer new slots are needed.
				newArraySize -= this.deletedSize;
				Compress();
			}
			if (newArraySize>assocData.Length) {
				SetKey<K>[] tmp = assocData;
				// The capacity at least doubles, e.g. 8 slots needing 9 grow to 16.
				assocData = new SetKey<K>[Math.Max(newArraySize, assocData.Length*2)];
				tmp.CopyTo(assocData, 0);
				this.reAssoc();
			}
		}
	}

	/// <summary>
	/// Compress the array to remove empty entries from it.
	/// </summary>
	public void Compress() {
		if (deletedSize == 0) return;
		int to = 0;
		for (int i=0; i<usedSize; i++) {
			if (assocData[i].HasData) {
				// Entries move only toward the front, so order is kept.
				if (to != i) assocData[to] = assocData[i];
				to++;
			}
		}
		usedSize = to;
		deletedSize=0;
		if (this.assocKeys != null) {
			// Positions changed, so the table is rebuilt at the same length.
			this.assocKeys = new int[this.assocKeys.Length];
			for (int i=0; i<this.usedSize; i++)
				this.addAssoc(i);
		}
	}

	/// <summary>
	/// Get an enumerator for this set.
	/// </summary>
	/// <returns>An enumerator for this set.</returns>
	public IEnumerator GetEnumerator() {
		return new SetEnumerator<K>(this);
	}

	/// <summary> This is an omni-present helper class for the Set class.
	/// </summary>
	private class SetEnumerator<K1> : IEnumerator<K1>, IDisposable {
		private Set<K1> mySet;
		private int pos;
		public SetEnumerator(Set<K1> mp) {
			mySet = mp;
			pos = -1;
		}
		#region IEnumerator<K> Members

		public K1 Current {
			get {
				return mySet.assocData[pos].Key;
			}
		}

		public bool MoveNext() {
			// Removed positions are skipped, and the live array is read on every step.
			while (++pos < mySet.GetSize()) {
				if (mySet.assocData[pos].HasData)
					return true;
			}
			return false;
		}

		#endregion
		#region IDisposable Members

		void IDisposable.Dispose() {
		}

		#endregion

		#region IEnumerator Members

		object IEnumerator.Current {
			get {
				return Current;
			}
		}

		bool IEnumerator.MoveNext() {
			return MoveNext();
		}

		void IEnumerator.Reset() {
			pos = -1;
		}

		#endregion
	}
	/// <summary>
	/// This is a place holder to stay hanging around the associative array.
	/// </summary>
	protected struct SetKey<K1> {
		public bool HasData;
		public K1 Key;
	}

	/// <summary>
	/// A function that can safely compare two members of the set for equality.
	/// </summary>
	/// <param name="o1">The first object</param>
	/// <param name="o2">The second object</param>
	/// <returns>True if the two values represent the same element in the set.</returns>
	public virtual bool CompareMembers(K o1, K o2) {
		return o1.Equals(o2);
	}

	/// <summary>
	/// A function that computes the hash code of a member of the set.
	/// </summary>
	/// <param name="o">The object</param>
	/// <returns>The hash code of the element in the set.</returns>
	public virtual int GetMemberHash(K o) {
		return o.GetHashCode();
	}

	/// <summary>
	/// Perform a housekeeping function, adding an index to the hash table.
	/// </summary>
	/// <param name="index">The index of the entry to add.</param>
	protected void addAssoc(int index) {
		if (this.assocKeys == null) return;
		if (!assocData[index].HasData) return;
		int hash = Math.Abs(GetMemberHash(assocData[index].Key));
		int ix = hash % this.assocKeys.Length;
		while (this.assocKeys[ix]!=0) {
			if (++ix >= this.assocKeys.Length) ix=0;
		}
		// Have found a place for it
		this.assocKeys[ix]=index+1;
	}

	/// <summary>
	/// Completelly reload the associative array.
	/// </summary>
	protected void reAssoc() {
		int k = this.assocData.Length*3+2;
		if (k>=33) {
			this.assocKeys = new int[k];
			for (int i=0; i<this.usedSize; i++)
				this.addAssoc(i);
		} else this.assocKeys = null;
	}

	#region IEnumerable<K> Members

	IEnumerator<K> IEnumerable<K>.GetEnumerator() {
		return new SetEnumerator<K>(this);
	}
	#endregion

	/// <summary>
	/// Convert set into an array.
	/// </summary>
	/// <returns>An array containing all the entries of the set.</returns>
	public K[] ToArray() {
		Compress();
		K[] ret = new K[usedSize];
		for (int i=0; i<usedSize; i++)
			ret[i] = assocData[i].Key;
		return ret;
	}
}
}
