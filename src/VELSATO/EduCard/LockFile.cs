using System;
using EduCardLibrary;

namespace EduCardLibrary {
    public class LockFile {

        public void LockEfGuelt() {
            myLockFile(0xDF80, 0x02, 0xFF);
        }

        public void UnLockEfGuelt() {
            myLockFile(0xDF80, 0x02, 0x00);
        }

        public void LockEfId() {
            myLockFile(0xDF80, 0x01, 0xFF);
        }

        public void UnLockEfId() {
            myLockFile(0xDF80, 0x01, 0x00);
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
