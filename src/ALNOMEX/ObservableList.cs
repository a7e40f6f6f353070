/*
 * A List<T> that raises OnChanged after each mutating call made through its own members. These
 * members hide the List<T> ones with new instead of overriding them, so changes made through a
 * List<T>, IList<T> or ICollection<T> reference raise no event.
 */
using System;
using System.Collections.Generic;

namespace ALNOMEX
{
    public class ObservableList<T>:List<T> 
    {
        
        public event Action<ObservableList<T>> OnChanged;
        /// <summary>
        /// Handlers receive the list itself, already in its new state. With no subscribers nothing
        /// happens.
        /// </summary>
        void Raise_OnChanged()
        {
            if(OnChanged!=null)
            {
                OnChanged(this);

            }
        }

        public new void Add(T item)
        {
            base.Add(item);
            // The event fires after the base call returns. If that call throws, no event is
            // raised.
            Raise_OnChanged();
        }

        public new void AddRange(System.Collections.Generic.IEnumerable<T> collection)
        {
            // Raises once for the whole collection, not once per item, and raises even when the
            // collection is empty.
            base.AddRange(collection);
            Raise_OnChanged();
        }
        
        
        public new void Insert(int index, T item)
        {
            base.Insert(index, item);
            Raise_OnChanged();
        }

        public new void InsertRange(int index, System.Collections.Generic.IEnumerable<T> collection)
        {
            base.InsertRange(index, collection);
            Raise_OnChanged();
        }

        public new void Reverse()
        {
            base.Reverse();
            Raise_OnChanged();
        }

        public new void Reverse(int index, int count)
        {
            base.Reverse(index, count);
            Raise_OnChanged();
        }

        public new void Sort()
        {
            base.Sort();
            Raise_OnChanged();
        }

        public new void Sort(System.Collections.Generic.IComparer<T> comparer)
        {
            base.Sort(comparer);
            Raise_OnChanged();
        }

        public new void Sort(System.Comparison<T> comparison)
        {
            base.Sort(comparison);
            Raise_OnChanged();
        }
        
        public new void Sort(int index, int count, System.Collections.Generic.IComparer<T> comparer)
        {
            base.Sort(index,count, comparer);
            Raise_OnChanged();
        }
        
        public new void Clear()
        {
            base.Clear();
            Raise_OnChanged();
        }
        public new void Remove(T item)
        {
            // The event fires even when the item was not found and nothing was removed. RemoveAll
            // likewise fires with zero matches.
            base.Remove(item);
            Raise_OnChanged();
        }

        public new int RemoveAll(System.Predicate<T> match)
        {
            int result = base.RemoveAll(match);
            Raise_OnChanged();
            return result;
        }

        public new void RemoveAt(int index)
        {
            base.RemoveAt(index);
            Raise_OnChanged();
        }

        public new void RemoveRange(int index, int count)
        {
            base.RemoveRange(index, count);
            Raise_OnChanged();
        }


        /// <summary>
        /// Reading by index raises nothing. Only assignment does, even when the new value equals
        /// the old one.
        /// </summary>
        public new T this[int index]
        {
            get
            {
                return base[index];
            }
            set
            {
                base[index] = value;
                Raise_OnChanged();

            }
        }
    }
}
