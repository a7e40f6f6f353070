/*
 * Combines two stores so that reads prefer the master and fall back to the slave, while writes go
 * only to the master. A value found only in the slave is copied into the master on read, so later
 * reads no longer touch the slave. Keys in the shared master-only dictionary never fall back, for
 * both reads and HasKey, while Remove clears the key from both stores.
 */
using System;
using System.Collections.Generic;

namespace ALNOMEX.Prefs {
    internal sealed class MasterSlave<T> : IPrefs<T> {
        private IPrefs<T> mMaster;
        private IPrefs<T> mSlave;
        private IDictionary<string, bool> mMasterOnlyKeys;

        public MasterSlave(IPrefs<T> master, IPrefs<T> slave, IDictionary<string, bool> masterOnlyKeys) {
            if (master==null) {
                throw new ArgumentNullException("master");
            }
            if (slave==null) {
                throw new ArgumentNullException("slave");
            }
            
            mMaster = master;
            mSlave = slave;
            this.mMasterOnlyKeys = masterOnlyKeys;
        }

        public bool TryGetValue(string key, out T value) {
            if (mMaster.TryGetValue(key, out value)) {
                return true;
            }
            // Example: a key "level" stored only in the slave as 3 returns 3 and writes 3 into the
            // master.
            if (!this.mMasterOnlyKeys.ContainsKey(key) && mSlave.TryGetValue(key, out value)) {
                // Migrate value to master
                mMaster.SetValue(key, value);
                return true;
            }

            return false;
        }

        public void SetValue(string key, T value) {
            mMaster.SetValue(key, value);
        }

        public void Remove(string key) {
            mMaster.Remove(key);
            mSlave.Remove(key);
        }

        public bool HasKey(string key) {
            return this.mMaster.HasKey(key) || (!this.mMasterOnlyKeys.ContainsKey(key) && this.mSlave.HasKey(key));
        }
    }
}
