#!/usr/bin/env python3
"""Stand-in for a VELSATO IP power supply (an XPort module), as XPortHandler talks to it:
setup queries on UDP 30718 (firmware 0xF6, get setup 0xE0..0xE7) are answered with the answer
code and a zeroed block of the size XPortUdp expects; pin commands on UDP 30704 (9 bytes:
command, mask, level) are answered with the command byte and the new pin state, and each switch
is printed as "pin <n> on|off".  Usage: xport.py [ip] (default 127.0.0.4)."""
import socket
import struct
import sys
import threading

ip = sys.argv[1] if len(sys.argv) > 1 else '127.0.0.4'
# command -> (answer code, answer length)
SETUP = {0xF6: (0xF7, 30), 0xE0: (0xD0, 124), 0xE1: (0xD1, 129), 0xE3: (0xD3, 70),
         0xE4: (0xD4, 130), 0xE7: (0xD7, 130)}
state = 0


def setup():
    s = socket.socket(socket.AF_INET, socket.SOCK_DGRAM)
    s.bind((ip, 30718))
    while True:
        data, peer = s.recvfrom(2048)
        if len(data) >= 4 and data[3] in SETUP:
            code, size = SETUP[data[3]]
            s.sendto(bytes([0, 0, 0, code]) + bytes(size - 4), peer)


def gpio():
    global state
    s = socket.socket(socket.AF_INET, socket.SOCK_DGRAM)
    s.bind((ip, 30704))
    while True:
        data, peer = s.recvfrom(2048)
        if len(data) < 9:
            continue
        cmd, mask, level = struct.unpack('<BII', data[:9])
        state = (state & ~mask) | (level & mask)
        for pin in range(32):
            if mask & (1 << pin):
                print('pin %d %s' % (pin, 'on' if level & (1 << pin) else 'off'), flush=True)
        s.sendto(struct.pack('<BI', cmd, state), peer)


threading.Thread(target=setup, daemon=True).start()
print('ready', flush=True)
gpio()
