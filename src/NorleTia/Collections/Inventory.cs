/*
 * Counts how many of each key are held, storing the counts as EncodedInt32 in a writable
 * dictionary supplied by the caller. Add and Remove change counts and raise ItemAdded or
 * ItemRemoved. Every change bumps a version number, which lets ItemsCount cache its total until
 * the next change. An absent key reads as zero, and a key whose count falls to zero or below is
 * removed.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace NorleTia.Collections {

    public partial class Inventory<Tk> : IEnumerable<KeyValuePair<Tk, int>> {
        int mVersion;
        IDictionary<Tk, EncodedInt32> _container;
        /// <summary>
        /// Starts at -1 so the first ItemsCount read never matches mVersion (1 after construction)
        /// and computes the total.
        /// </summary>
        int mItemsCountVer = -1;
        int mItemsCount;

        public Inventory(IDictionary<Tk, EncodedInt32> container) {
            ++mVersion;
            if (container == null) throw new ArgumentNullException("container");
            if (container.IsReadOnly) throw new ArgumentException("Argument is read only.", "container");
            _container = container;
        }

        IEnumerator IEnumerable.GetEnumerator() {
            return GetEnumerator();
        }

        public event Action<Tk> ItemAdded;
        public event Action<Tk> ItemRemoved;

        public int Add(Tk item, int count = 1) {
            ++mVersion;
            if (count < 1) throw new ArgumentOutOfRangeException("count");
            var newCount = this[item] + count;
            _container[item] = (EncodedInt32)newCount;
            if (ItemAdded != null) {
                ItemAdded(item);
            }
            return newCount;
        }

        public int Remove(Tk item, int count = 1) {
            ++mVersion;
            if (count < 1) throw new ArgumentOutOfRangeException("count");
            // Stored counts never go below zero: holding 2 and removing 5 deletes the key and
            // returns -3.
            var newCount = this[item] - count;
            if (newCount <= 0) {
                _container.Remove(item);
            } else {
                _container[item] = (EncodedInt32)newCount;
            }
            if (ItemRemoved != null) {
                ItemRemoved(item);
            }
            return newCount;
        }

        public bool Contains(Tk item) {
            var count = this[item];
            return count > 0;
        }

        public bool ContainsKey(Tk item) {
            return Contains(item);
        }

        /// <summary>
        /// Number of distinct keys, not the summed quantity that ItemsCount gives.
        /// </summary>
        public int Count {
            get { return _container.Count; }
        }

        public int ItemsCount {
            get {
                if (mItemsCountVer != mVersion) {
                    mItemsCountVer = mVersion;
                    mItemsCount = getItemsCount();
                }
                return mItemsCount;
            }
        }

        /// <summary>
        /// Reading a missing key returns 0 rather than throwing, which Add, Remove and Contains
        /// rely on.
        /// </summary>
        public int this[Tk key] {
            get {
                EncodedInt32 count;
                if (!_container.TryGetValue(key, out count)) return 0;
                return (int)count;
            }
        }

        public IEnumerator<KeyValuePair<Tk, int>> GetEnumerator() {
            foreach (var item in _container) {
                yield return new KeyValuePair<Tk, int>(item.Key, (int)item.Value);
            }
        }
    }

}
