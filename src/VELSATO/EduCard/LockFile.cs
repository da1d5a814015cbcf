/*
 * Locks or unlocks the EF_GUELT or EF_ID file under DF_AUSWEIS. Each public method calls
 * myLockFile, which opens the customer card on reader 0 with the one-argument Activate, so
 * CustomerCard.LockFile activates its terminal card with reader number -1, and deactivates the
 * card in finally.
 */
using System;
using EduCardLibrary;

namespace EduCardLibrary {
    public class LockFile {

        public void LockEfGuelt() {
            myLockFile(KEYS.DF_AUSWEIS, KEYS.EF_GUELT, KEYS.FILELOCK);
        }

        public void UnLockEfGuelt() {
            myLockFile(KEYS.DF_AUSWEIS, KEYS.EF_GUELT, KEYS.FILEUNLOCK);
        }

        public void LockEfId() {
            myLockFile(KEYS.DF_AUSWEIS, KEYS.EF_ID, KEYS.FILELOCK);
        }

        public void UnLockEfId() {
            myLockFile(KEYS.DF_AUSWEIS, KEYS.EF_ID, KEYS.FILEUNLOCK);
        }

        private void myLockFile (uint DfId, uint EfId, byte Action) {
            CustomerCard Kk = new CustomerCard();
            try {
                Kk.Activate(0);
                Kk.LockFile(DfId, EfId, Action);
            }
            finally {
                Kk.Deactivate();
            }
        }
    }
}
