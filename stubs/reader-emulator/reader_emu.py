#!/usr/bin/env python3
"""Stand-in: serial RFID reader emulator (not the product) on a pty that a serial port can open.

  reader_emu.py --family twn4|sl032|twn3|twn3v14|legic --pty /tmp/link [--card 04A1B2C3]

twn4: TWN4 "simple protocol" (hex text lines ending in CR): 0500xx SearchTag answers
"00" + found + tag type + ID bit count + ID, or "0000" with no card; 0502... SetTagTypes "00".
sl032: StrongLink SL032 frames (BA len cmd data xor): 01 SelectCard answers BD len 01 00 UID type xor,
or status 01 (no tag) with no card.
twn3: TWN3 Legic reader that sends the card number as text + CR every 300 ms while a card lies on it.
twn3v14: TWN3 Legic reader v1.4 (and TWN4 Legic NFC) text commands ending in CR: T answers "OK", then N and
B the card number in 12 characters, C the card's last 14 characters; with no card N, B and C stay unanswered.
The TWN4 Legic NFC's Mifare and segment commands (hex fields) work on the card's memory (class Card): A block, key type
(00 A, 01 B), key; L block (answers the 16 bytes in hex); S block, 16 bytes; D segment, stamp length, stamp; R offset,
length, hex length; W offset, length, data. They answer "S" (R and L the data) or "F".
legic: Legic reader frames (length byte first): 32 read answers 08 32 00 + the card (hex) in 6 bytes;
with no card no answer.
Without --card the reader has no card. Prints READY when the pty is there.
"""
import argparse, os, sys, threading, time, tty


def twn4(line, card):
    if line.startswith('0500'):
        if not card:
            return '0000'
        return '00' + '01' + '80' + '%02X' % (len(card) * 4) + card
    if line.startswith('0502'):
        return '00'
    return '01'


class Card:
    """A Mifare 1K memory: 64 blocks of 16 bytes, each sector trailer with key A and key B = FF..FF (transport keys);
    a sector is authenticated before its blocks are read or written. Beside it one Legic segment: number 1,
    stamp 56 45 4C, 256 data bytes, selected before it is read or written."""
    def __init__(self):
        self.blocks = [bytes(16)] * 64
        for t in range(3, 64, 4):
            self.blocks[t] = bytes.fromhex('FFFFFFFFFFFF FF078069 FFFFFFFFFFFF')
        self.sector = self.segment = None
        self.data = bytearray(256)

    def auth(self, block, key_b, key):
        t = self.blocks[block | 3] if block < 64 else b''
        self.sector = block // 4 if key == (t[10:] if key_b else t[:6]) else None
        return self.sector is not None

    def read(self, block):
        return self.blocks[block] if self.sector == block // 4 else None

    def write(self, block, data):
        if self.sector != block // 4 or len(data) != 16:
            return False
        self.blocks[block] = data
        return True


def twn3v14(cmd, card, mem):
    if cmd == 'T':
        return 'OK'
    if card and cmd in ('N', 'B'):
        return card.rjust(12, '0')[-12:]
    if card and cmd == 'C':
        return card[-14:]
    if not card or len(cmd) < 3:
        return None
    c, f = cmd[0], bytes.fromhex(cmd[1:])
    ok = False
    if c == 'A':
        ok = mem.auth(f[0], f[1], f[2:])
    elif c == 'L':
        ok = mem.read(f[0])
        return ok.hex().upper() if ok else 'F'
    elif c == 'S':
        ok = mem.write(f[0], f[1:])
    elif c == 'D':
        mem.segment = f[0] if f[0] == 1 and b'VEL'.startswith(f[2:2 + f[1]]) else None
        ok = mem.segment
    elif c == 'R' and mem.segment:
        return mem.data[f[0]:f[0] + f[1]].hex().upper()
    elif c == 'W' and mem.segment:
        mem.data[f[0]:f[0] + f[1]] = f[2:2 + f[1]]
        ok = True
    return 'S' if ok else 'F'


def sl032(frame, card):
    if frame[2] != 0x01:
        body = bytes([0xBD, 3, frame[2], 0x02])
    elif not card:
        body = bytes([0xBD, 3, 0x01, 0x01])
    else:
        uid = bytes.fromhex(card)
        body = bytes([0xBD, len(uid) + 4, 0x01, 0x00]) + uid + bytes([0x01])
    x = 0
    for b in body:
        x ^= b
    return body + bytes([x])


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
    if a.family == 'twn3':
        def stream():
            while a.card:
                os.write(master, a.card.encode('ascii') + b'\r')
                time.sleep(0.3)
        threading.Thread(target=stream, daemon=True).start()
    buf, mem = b'', Card()
    while True:
        try:
            data = os.read(master, 256)
        except OSError:
            break
        buf += data
        if a.family == 'sl032':
            while len(buf) >= 2 and len(buf) >= 2 + buf[1]:
                frame, buf = buf[:2 + buf[1]], buf[2 + buf[1]:]
                os.write(master, sl032(frame, a.card))
            continue
        if a.family == 'legic':
            while buf and len(buf) >= 1 + buf[0]:
                frame, buf = buf[:1 + buf[0]], buf[1 + buf[0]:]
                if frame[1:2] == b'\x32' and a.card:
                    os.write(master, bytes([8, 0x32, 0]) + bytes.fromhex(a.card.rjust(12, '0')[-12:]))
            continue
        while b'\r' in buf:
            line, buf = buf.split(b'\r', 1)
            line = line.decode('ascii', 'replace').strip()
            answer = twn3v14(line, a.card, mem) if a.family == 'twn3v14' else twn4(line, a.card)
            if answer is not None:
                os.write(master, answer.encode('ascii') + b'\r')

if __name__ == '__main__':
    main()
