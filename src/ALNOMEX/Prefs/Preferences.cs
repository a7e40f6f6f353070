/*
 * Keeps keyed preference values of one type. RuntimePrefs holds them in an in-memory dictionary,
 * and BufferedPrefs puts such a dictionary in front of another IPrefs store. Reads through
 * BufferedPrefs check the buffer first and copy any value found in the backing store into it.
 * Writes and removals go to both, so the buffer holds only values also passed to the backing
 * store.
 */
using System;
using System.Collections.Generic;

namespace ALNOMEX.Prefs {

    class RuntimePrefs<T> : IPrefs<T> {
        Dictionary<string, T> _prefs = new Dictionary<string, T>();

        public bool TryGetValue( string key, out T value )
        {
            return _prefs.TryGetValue( key, out value );
        }

        public void SetValue( string key, T value )
        {
            // Indexer assignment adds or overwrites, so setting an existing key replaces its value
            // instead of throwing.
            _prefs[key] = value;
        }

        public void Remove( string key )
        {
            _prefs.Remove( key );
        }

        public bool HasKey( string key )
        {
            return _prefs.ContainsKey( key );
        }
    }

    class BufferedPrefs<T> : IPrefs<T> {

        IPrefs<T> mData;
        RuntimePrefs<T> mBuffer = new RuntimePrefs<T>(  );

        public BufferedPrefs( IPrefs<T> data )
        {
            if (data == null) {
                throw new ArgumentNullException( "data" );
            }
            this.mData = data;
        }

        public bool TryGetValue( string key, out T value )
        {
            if (mBuffer.TryGetValue( key, out value )) {
                return true;
            }

            if (mData.TryGetValue( key, out value )) {
                // Caches the fetched value so later reads of this key skip the backing store.
                mBuffer.SetValue( key, value );
                return true;
            }

            return false;
        }

        public void SetValue( string key, T value )
        {
            mBuffer.SetValue( key, value );
            mData.SetValue( key, value );
        }

        public void Remove( string key )
        {
            mBuffer.Remove( key );
            mData.Remove( key );
        }

        public bool HasKey( string key )
        {
            return mBuffer.HasKey( key ) || mData.HasKey( key );
        }
    }

}
