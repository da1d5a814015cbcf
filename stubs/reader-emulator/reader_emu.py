#!/usr/bin/env python3
"""Stand-in: serial RFID reader emulator (not the product) on a pty that a serial port can open.

  reader_emu.py --family twn4 --pty /tmp/link [--card 04A1B2C3]

twn4: TWN4 "simple protocol" (hex text lines ending in CR): 0500xx SearchTag answers
"00" + found + tag type + ID bit count + ID, or "0000" with no card; 0502... SetTagTypes "00".
Without --card the reader has no card. Prints READY when the pty is there.
"""
import argparse, os, sys, tty


def twn4(line, card):
    if line.startswith('0500'):
        if not card:
            return '0000'
        return '00' + '01' + '80' + '%02X' % (len(card) * 4) + card
    if line.startswith('0502'):
        return '00'
    return '01'


def main():
    ap = argparse.ArgumentParser()
    ap.add_argument('--family', default='twn4')
    ap.add_argument('--pty', required=True)
    ap.add_argument('--card', default='')
    a = ap.parse_args()
    master, slave = os.openpty()
    tty.setraw(slave)
    if os.path.lexists(a.pty):
        os.remove(a.pty)
    os.symlink(os.ttyname(slave), a.pty)
    print('READY pty %s' % a.pty, flush=True)
    buf = b''
    while True:
        try:
            data = os.read(master, 256)
        except OSError:
            break
        buf += data
        while b'\r' in buf:
            line, buf = buf.split(b'\r', 1)
            answer = {'twn4': twn4}[a.family](line.decode('ascii', 'replace').strip(), a.card)
            os.write(master, answer.encode('ascii') + b'\r')


if __name__ == '__main__':
    main()
