#!/usr/bin/env python3
"""Stand-in for the serial printer resetter (a device, not the real one): a pty that a serial port opens.

VELSATO.Peripheral.HardwareReset.HWResetPrinter writes "r" and reads one character; the resetter switches
the printer's power and answers "c". Each switching is written to stdout as "RESET".

  resetter.py LINK      (LINK becomes a symlink to the pty's slave; "READY <LINK>" when it is there)
"""
import os, pty, sys, tty

master, slave = pty.openpty()
tty.setraw(slave)
link = sys.argv[1]
if os.path.lexists(link):
    os.remove(link)
os.symlink(os.ttyname(slave), link)
print("READY " + link, flush=True)
try:
    while True:
        try:
            data = os.read(master, 64)
        except OSError:          # nobody has the port open at the moment
            import time
            time.sleep(0.05)
            continue
        for b in data:
            if b == ord("r"):
                print("RESET", flush=True)
                os.write(master, b"c")
finally:
    os.remove(link)
