/*
 * Wraps a Dictionary behind IDictionary while refusing every write. Each mutating member calls
 * write, which throws InvalidOperationException with the text given at construction or a default
 * message. Reads go straight to the wrapped dictionary, so changes made to it through other
 * references show through.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace NorleTia.Collections {

    public class ReadOnlyDictionary<Tk, Tv> : ICollection<KeyValuePair<Tk, Tv>>, IDictionary<Tk, Tv>, IEnumerable<KeyValuePair<Tk, Tv>> {
        Dictionary<Tk, Tv> _wrapped;
        /// <summary>
        /// May be null, in which case write uses its default message.
        /// </summary>
        string _writeErrorText;

        public ReadOnlyDictionary(Dictionary<Tk, Tv> wrapped, string writeErrorText) {
            if (wrapped == null) throw new ArgumentNullException("wrapped");
            _wrapped = wrapped;
            _writeErrorText = writeErrorText;
        }

        IEnumerator<KeyValuePair<Tk, Tv>> IEnumerable<KeyValuePair<Tk, Tv>>.GetEnumerator() {
            return _wrapped.GetEnumerator();
        }

        void write() {
            throw new InvalidOperationException(_writeErrorText ?? "This dictionary is read only. Write is illegal.");
        }

        public void Add(Tk key, Tv value) {
            write();
        }

        public bool ContainsKey(Tk key) {
            return _wrapped.ContainsKey(key);
        }

        public ICollection<Tk> Keys {
            get { return _wrapped.Keys; }
        }

        public bool Remove(Tk key) {
            write();
            // Never reached, because write throws unconditionally; the return only satisfies the
            // signature.
            return false;
        }

        public bool TryGetValue(Tk key, out Tv value) {
            return _wrapped.TryGetValue(key, out value);
        }

        public ICollection<Tv> Values {
            get { return _wrapped.Values; }
        }

        public Tv this[Tk key] {
            get { return _wrapped[key]; }
            // Throws before any write.
            set { write(); }
        }

        /// <summary>
        /// Returns the wrapped Dictionary's own enumerator, the same one the explicit generic
        /// GetEnumerator returns.
        /// </summary>
        public IEnumerator GetEnumerator() {
            return _wrapped.GetEnumerator();
        }

        public void Add(KeyValuePair<Tk, Tv> item) {
            write();
        }

        public void Clear() {
            write();
        }

        public bool Contains(KeyValuePair<Tk, Tv> item) {
            return _wrapped.Contains(item);
        }

        /// <summary>
        /// Copies entries in the wrapped dictionary's enumeration order starting at arrayIndex;
        /// with 3 entries and arrayIndex 2, slots 2 to 4 are filled.
        /// </summary>
        public void CopyTo(KeyValuePair<Tk, Tv>[] array, int arrayIndex) {
            foreach (var item in _wrapped) {
                array[arrayIndex++] = item;
            }
        }

        public int Count {
            get { return _wrapped.Count; }
        }

        public bool IsReadOnly {
            get { return true; }
        }

        public bool Remove(KeyValuePair<Tk, Tv> item) {
            write();
            return false;
        }

    }
}
