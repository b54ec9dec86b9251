/*
 * Stores values of type T under unique keys of type K in a growable array of slots, kept in
 * insertion order, with an optional open-addressing hash index for lookups. SetAt appends new keys
 * or overwrites existing ones. KeyPos finds a key by linear scan on small arrays or by probing
 * assocKeys otherwise. RemoveKey only marks a slot empty, so positions stay put until Compress
 * packs the live slots and rebuilds the index. Alloc grows the array, and reAssoc rebuilds the
 * index whenever the array is replaced.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace Norrinex.ORMapper.Collection
{
  /// <summary>
  /// High performance map with memoryless uniqueness
  /// </summary>
  /// <typeparam name="K">Key type</typeparam>
  /// <typeparam name="T">Object type</typeparam>
  [Serializable]
  public class Map<K, T> : IEnumerable<T>, ISerializable, IDeserializationCallback, ICloneable
  {
    #region Data
    /// <summary>
    /// Slots in insertion order. Entries 0 to usedSize-1 are in use, and a slot whose HasData is
    /// false is a removed entry waiting for Compress.
    /// </summary>
    protected MapKey<K, T>[] assocData; /* pointer to associated array */
    /// <summary>
    /// Hash index in which each bucket holds a slot position plus one, so 0 marks an empty bucket.
    /// It stays null while the slot array is shorter than 11, because 3*10+2 = 32 is under the 33
    /// threshold, and lookups then scan linearly.
    /// </summary>
    protected int[] assocKeys;
    protected int usedSize;             /* Associated array size */
    /// <summary>
    /// Removed slots still counted inside usedSize; Count is usedSize minus this.
    /// </summary>
    protected int deletedSize;          /* Number of entries with removed elements */

    public Map(int defSize)
    {
      this.Alloc(defSize);
    }

    public Map() 
    { 
      // Eight slots would give a 26-bucket index, which is below 33, so a new map starts without a
      // hash index.
      Alloc(8);
    }

    /// <summary>
    /// One slot; HasData tells a live entry apart from a removed or never-used one.
    /// </summary>
    protected struct MapKey<K1, T1>
    {
      public Boolean HasData;
      public K1 Key;
      public T1 Data;
    }
    #endregion

    #region Serialization

    /// <summary>
    /// Reads the packed entries written by GetObjectData into a freshly allocated array, then
    /// builds the index over them.
    /// </summary>
    public Map(SerializationInfo info, StreamingContext context)
    {
      int iSize = info.GetInt32("count");
      this.deletedSize = this.usedSize = 0;

      this.Alloc(iSize);

      for (int a = 0; a < iSize; a++)
      {
        assocData[usedSize].Key = (K)info.GetValue(string.Format("key{0}", usedSize), typeof(K));
        assocData[usedSize].Data = (T)info.GetValue(string.Format("data{0}", usedSize), typeof(T));
        assocData[usedSize].HasData = true;
        usedSize++;
      }

      reAssoc();
    }

    #region ISerializable Members

    public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
    {
      // Packing first makes the key/data pairs numbered consecutively and cover only live entries,
      // which the deserialization constructor relies on.
      Compress();

      info.AddValue("count", usedSize);
      for (int a = 0; a < usedSize; a++)
      {
        info.AddValue(string.Format("key{0}", a), assocData[a].Key);
        info.AddValue(string.Format("data{0}", a), assocData[a].Data);
      }
    }

    #endregion

    #region IDeserializationCallback Members
    /// <summary>
    /// Rebuilds the index again once the whole object graph is deserialized, since key objects may
    /// not have been fully restored when the constructor hashed them.
    /// </summary>
    void IDeserializationCallback.OnDeserialization(Object o)
    {
      reAssoc();
    }
    #endregion

    #region ICloneable Members
    Object ICloneable.Clone()
    {
      // After compressing, positions 0 to Count-1 are exactly the live entries, so the loop below
      // copies each of them by position.
      Compress();
      Map<K, T> copy = new Map<K, T>(this.Count);
      for (int a = 0; a < Count; a++)
      {
        copy.SetAt(this.GetKey(a), this[a]);
      }

      return copy;
    }
    #endregion
    #endregion

    /// <summary>
    /// An existing key is overwritten in place and keeps its slot position. Otherwise Alloc makes
    /// room for one more slot, which may pack removed slots or double the array, and the new entry
    /// is appended and added to the index.
    /// </summary>
    public void SetAt(K key, T data)
    {
      int kpos = KeyPos(key);
      if (kpos < 0)
      {
        Alloc(this.usedSize + 1);
        assocData[usedSize].Key = key;
        assocData[usedSize].Data = data;
        assocData[usedSize].HasData = true;
        addAssoc(usedSize++);
      }
      else
      {
        assocData[kpos].Key = key;
        assocData[kpos].Data = data;
        assocData[kpos].HasData = true;
      }
    }

    /// <summary>
    /// Indexes by slot position, not by key. A removed slot throws ArgumentOutOfRangeException, and
    /// positions shift after Compress.
    /// </summary>
    public T this[int index]
    {
      get
      {
        if (!assocData[index].HasData)
          throw new ArgumentOutOfRangeException("index", "No value at index " + index);
        return assocData[index].Data;
      }
    }

    /// <summary>
    /// Reads the key at a slot position without checking whether that slot was removed.
    /// </summary>
    public K GetKey(int pos)
    {
      return assocData[pos].Key;
    }

    public int Count
    {
      get { return usedSize - deletedSize; }
    }

    public int GetSize()
    {
      return usedSize - deletedSize;
    }

    /// <summary>
    /// Returns default(T) for a missing key, so a stored default value and an absent key look
    /// alike; GetAt throws instead.
    /// </summary>
    public T Lookup(K key)
    {
      int kpos = KeyPos(key);
      if (kpos >= 0)
        return this[kpos];

      return default(T);
    }

    public T GetAt(K key)
    {
      int kpos = KeyPos(key);
      if (kpos >= 0)
        return this[kpos];

      throw new ArgumentException("No key found", "key");
    }

    /// <summary>
    /// Only clears the slot's flag. Its index bucket remains occupied, so probe chains passing
    /// through it stay intact, and lookups skip it because they check HasData. The slot itself is
    /// reclaimed by Compress.
    /// </summary>
    public bool RemoveKey(K key)
    {
      int kpos = KeyPos(key);
      if (kpos >= 0)
      {
        this.assocData[kpos].HasData = false;
        this.deletedSize++;
        return true;
      }

      return false;
    }

    /// <summary>
    /// Keeps the current capacity; clearing assocData makes Alloc take its first-allocation branch.
    /// </summary>
    private void RemoveAll()
    {
      int newSize = this.assocData.Length;
      this.assocData = null;
      this.deletedSize = this.usedSize = 0;
      Alloc(newSize);
    }

    public int KeyPos(K key)
    {
      int b;
      if (assocKeys == null)
      {
        for (b = 0; b < usedSize; b++)
        {
          if (assocData[b].HasData && CompareMembers(assocData[b].Key, key))
          {
            return b;
          }
        }

        return -1;
      }

      // Linear probing from the hash bucket, wrapping at the end. The loop stops at an empty
      // bucket, and one always exists because the index has 3*length+2 buckets for at most length
      // entries.
      b = Math.Abs(GetMemberHash(key)) % assocKeys.Length;

      while (assocKeys[b] != 0)
      {
        int pos = assocKeys[b] - 1;
        if (assocData[pos].HasData && CompareMembers(assocData[pos].Key, key))
          return pos;

        if (++b >= assocKeys.Length)
          b = 0;
      }

      return -1;
    }

    public Boolean HasKey(K key)
    {
      return KeyPos(key) >= 0;
    }

    /// <summary>
    /// Alloc method doesn't deletes existing data. It can move data to other memory block
    /// and reassign <see cref="assocKeys"/> with new values
    /// </summary>
    /// <param name="newArraySize">
    /// If this value is more than number of entries in map, new array size
    /// is twice than current
    /// </param>
    public void Alloc(int newArraySize)
    {
      if (assocData == null)
      {
        assocData = new MapKey<K, T>[newArraySize];

        // Three buckets per slot plus two. Alloc(11) gives 35 buckets, the smallest size at or
        // above 33.
        int keySize = newArraySize * 3 + 2;
        if (keySize >= 33)
        {
          assocKeys = new int[keySize];
        }
      }
      else
      {
        // When growth is needed and removed slots exist, they are packed first and the request
        // shrinks by their number. Example: with 8 slots all used and 2 removed, adding a key
        // calls Alloc(9), which becomes 7 after packing to 6 slots, so the array does not grow.
        if (newArraySize > assocData.Length && deletedSize > 0)
        {
          newArraySize -= deletedSize;
          Compress();
        }

        if (newArraySize > assocData.Length)
        {
          MapKey<K, T>[] arrCopy = assocData;

          // Grows to at least double: Alloc(9) on an 8-slot array gives 16 slots, and reAssoc then
          // builds a 50-bucket index.
          assocData = new MapKey<K, T>[Math.Max(newArraySize, assocData.Length * 2)];
          arrCopy.CopyTo(assocData, 0);
          reAssoc();
        }
      }
    }

    public void Compress()
    {
      if (deletedSize == 0)
        return;

      // Slides live slots down without reordering them, so insertion order survives.
      int pos = 0;
      for (int index = 0; index < usedSize; index++)
      {
        if (assocData[index].HasData)
        {
          if (pos != index)
            assocData[pos] = assocData[index];
          pos++;
        }
      }
      usedSize = pos;

      deletedSize = 0;

      if (assocKeys == null)
        return;

      // Builds a fresh index of the same size, because slot positions have changed.
      assocKeys = new int[assocKeys.Length];
      for (int nloop = 0; nloop < usedSize; nloop++)
      {
        addAssoc(nloop);
      }
    }

    /// <summary>
    /// ForEach and FindAll walk the slots without compressing and skip removed ones.
    /// </summary>
    public void ForEach(Action<T> action)
    {
      for (int i = 0; i < usedSize; i++)
      {
        if (assocData[i].HasData)
          action(assocData[i].Data);
      }
    }

    public List<T> FindAll(Predicate<T> predicate)
    {
      List<T> set = new List<T>();

      for (int i = 0; i < usedSize; i++)
      {
        if (assocData[i].HasData && predicate(assocData[i].Data))
          set.Add(assocData[i].Data);
      }

      return set;
    }


    #region Enumerator
    /// <summary>
    /// Also exposes Key and Entry. MoveNext skips removed slots, and Current is valid only after
    /// MoveNext has returned true.
    /// </summary>
    private class MapEnumerator : IDictionaryEnumerator
    {
      private Map<K, T> myMap;
      private int pos;

      public MapEnumerator(Map<K, T> mp)
      {
        myMap = mp;
        pos = -1;
      }

      #region IEnumerator Members

      public object Current
      {
        get { return myMap.assocData[pos].Data; }
      }

      public object Key
      {
        get { return myMap.assocData[pos].Key; }
      }

      public object Value
      {
        get { return Current; }
      }

      public DictionaryEntry Entry
      {
        get { return new DictionaryEntry(Key, Value); }
      }

      public virtual void Reset()
      {
        pos = -1;
      }

      public virtual bool MoveNext()
      {
        while (++pos < myMap.usedSize)
        {
          if (myMap.assocData[pos].HasData)
            return true;
        }
        return false;
      }
      #endregion
    }

    private class MapEnumerator<T1> : IEnumerator<T1>
    {
      private Map<K, T1> myMap;
      private int pos;

      public MapEnumerator(Map<K, T1> mp)
      {
        myMap = mp;
        pos = -1;
      }

      #region IEnumerator<T1> Members

      public T1 Current
      {
        get { return myMap.assocData[pos].Data; }
      }

      #endregion

      #region IEnumerator Members

      object IEnumerator.Current
      {
        get { return this.Current; }
      }

      public void Reset()
      {
        pos = -1;
      }

      public object Key
      {
        get { return myMap.assocData[pos].Key; }
      }

      public bool MoveNext()
      {
        while (++pos < myMap.usedSize)
        {
          if (myMap.assocData[pos].HasData)
            return true;
        }
        return false;
      }

      #endregion
      #region IDisposable Members

      void IDisposable.Dispose()
      {

      }

      #endregion
    }

    public IEnumerator GetEnumerator()
    {
      return new MapEnumerator(this);
    }
    #endregion

    #region Member comparer
    /// <summary>
    /// Used by KeyPos for equality. An override must agree with GetMemberHash so that equal keys
    /// land in the same probe chain.
    /// </summary>
    public virtual Boolean CompareMembers(K o1, K o2)
    {
      return o1.Equals(o2);
    }
    #endregion

    #region Key hash functions
    public virtual int GetMemberHash(K o)
    {
      return o.GetHashCode();
    }

    #endregion

    /// <summary>
    /// Puts slot index plus one into the first free bucket at or after the key's hash; removed
    /// slots are not indexed.
    /// </summary>
    protected void addAssoc(int index)
    {
      if (assocKeys == null)
        return;

      if (!assocData[index].HasData)
        return;

      int hash = Math.Abs(GetMemberHash(assocData[index].Key)) % assocKeys.Length;

      while (assocKeys[hash] != 0)
      {
        if (++hash >= assocKeys.Length)
          hash = 0;
      }

      assocKeys[hash] = index + 1;
    }

    /// <summary>
    /// Create association table (construct)
    /// </summary>
    protected void reAssoc()
    {
      // Sized from the array length rather than the entry count, so both the threshold and the
      // bucket count follow capacity.
      int keySize = assocData.Length * 3 + 2;

      if (keySize >= 33)
      {
        assocKeys = new int[keySize];

        for (int nloop = 0; nloop < usedSize; nloop++)
        {
          addAssoc(nloop);
        }
      }
      else
      {
        assocKeys = null;
      }
    }

    #region IEnumerable<T> Members

    IEnumerator<T> IEnumerable<T>.GetEnumerator()
    {
      return new MapEnumerator<T>(this);
    }

    #endregion

    /// <summary>
    /// Compile set into array
    /// </summary>
    public T[] ToArray()
    {
      // Packing first turns the live values into a contiguous run in slot order.
      Compress();

      T[] values = new T[usedSize];

      for (int a = 0; a < usedSize; a++)
        values[a] = assocData[a].Data;

      return values;
    }
  }

  /// <summary>
  /// String keys matched case-insensitively under the current culture. Hashing and comparison use
  /// the same comparer, so keys that compare equal also hash alike.
  /// </summary>
  public class NcStringMap<T> : Map<string, T>
  {

    #region Map<string,T> Members

    public override int GetMemberHash(string o)
    {
      return System.StringComparer.CurrentCultureIgnoreCase.GetHashCode(o);
    }

    public override bool CompareMembers(string o1, string o2)
    {
      return StringComparer.CurrentCultureIgnoreCase.Compare(o1, o2) == 0;
    }
    #endregion
  }
}
