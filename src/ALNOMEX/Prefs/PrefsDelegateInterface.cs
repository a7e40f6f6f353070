/*
 * Adapts a set of delegates into an IPrefs store. Every public operation first passes the key
 * through the overridable MakeKey and then calls the matching delegate. The second constructor
 * builds the try-get delegate from separate get and exists delegates, and SetValue runs the commit
 * step after each write. Only try-get and set are required; remove and commit are optional.
 */
using System;

namespace ALNOMEX.Prefs {
    internal class PrefsDelegateInterface<T> : IPrefs<T> {
        private TryGetValueDelegate<string, T> mTryGetValue;
        private Action<string, T> mSetValue;
        private Action<string> mRemove;
        private Action mCommit;

        public PrefsDelegateInterface(TryGetValueDelegate<string, T> tryGetValue, Action<string, T> setValue, Action<string> remove = null, Action commit = null) {
            if (tryGetValue==null) {
                throw new ArgumentNullException("tryGetValue");
            }
            if (setValue==null) {
                throw new ArgumentNullException("setValue");
            }

            mTryGetValue = tryGetValue;
            mSetValue = setValue;
            mRemove = remove;
            mCommit = commit;
        }

        public PrefsDelegateInterface(Func<string, T> getValue, Predicate<string> hasValue, Action<string, T> setValue, Action<string> remove = null, Action commit = null)
            : this(getValue.MakeTryGetValue(hasValue), setValue, remove, commit) {
        }

        protected virtual string MakeKey(string key) {
            return key;
        }

        public bool TryGetValue(string key, out T value) {
            key = MakeKey(key);
            return mTryGetValue(key, out value);
        }

        public void SetValue(string key, T value) {
            key = MakeKey(key);
            mSetValue(key, value);
            mCommit.Fire();
        }

        public void Remove(string key) {
            key = MakeKey(key);
            mRemove.Fire(key);
        }

        /// <summary>
        /// Goes through TryGetValue, which already applies MakeKey, so the key is mapped once and
        /// not twice.
        /// </summary>
        public bool HasKey(string key) {
            T val;
            return TryGetValue(key, out val);
        }
    }
}
