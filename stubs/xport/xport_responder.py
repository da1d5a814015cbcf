#!/usr/bin/env python3
"""Stand-in for an XPort network module with switchable outputs (not the product): answers the
setup requests on UDP port 30718 (firmware, setup blocks 0..9 as stored here) and the pin commands
on UDP port 30704, on the given loopback address. Each pin change is written to stdout as
"PINS state=0x..". stdin: "quit".

  xport_responder.py 127.0.0.5 [--setup-port 30718] [--gpio-port 30704]
"""
import argparse, ipaddress, os, socket, struct, sys, threading

# marshalled sizes of the answers (XPortFirmware, XPortSetup0..9 as the library lays them out)
SIZES = {0: 124, 1: 129, 3: 70, 4: 130, 7: 130}


def out(line):
    sys.stdout.write(line + "\n")
    sys.stdout.flush()


def main():
    ap = argparse.ArgumentParser()
    ap.add_argument("ip")
    ap.add_argument("--setup-port", type=int, default=30718)
    ap.add_argument("--gpio-port", type=int, default=30704)
    a = ap.parse_args()

    setups = {n: bytearray(size) for n, size in SIZES.items()}
    setups[0][4:8] = ipaddress.IPv4Address(a.ip).packed
    setups[4][37:37 + 14] = b"XPORT EMULATOR"        # oem_data
    firmware = bytearray(30)
    firmware[4:4 + 6] = b"V6.8.0"
    firmware[20:24] = struct.pack(">I", 4711)
    firmware[24:30] = bytes([0x00, 0x20, 0x4A, 0x12, 0x34, 0x56])
    pins = [0]

    def setup_answer(req):
        cmd = req[3] if len(req) >= 4 else 0
        if cmd == 0xF6:
            return bytes([0, 0, 0, 0xF7]) + bytes(firmware[4:])
        if 0xE0 <= cmd <= 0xE9 and cmd - 0xE0 in setups:
            return bytes([0, 0, 0, 0xD0 + cmd - 0xE0]) + bytes(setups[cmd - 0xE0][4:])
        n = 0 if cmd == 0xFD else cmd - 0xC0
        if (cmd == 0xFD or 0xC1 <= cmd <= 0xC9) and n in setups and len(req) == SIZES[n]:
            setups[n][4:] = req[4:]
            out("SETUP %d stored" % n)
            return bytes([0, 0, 0, 0xFB if cmd == 0xFD else 0xB0 + n])
        return None

    def gpio_answer(req):
        if len(req) != 9:
            return None
        cmd, mask, level = struct.unpack("<BII", req)
        if cmd == 0x1A:                      # set active level
            pins[0] = (pins[0] & ~mask) | (level & mask)
            out("PINS state=0x%02x" % pins[0])
        return struct.pack("<BI", cmd, pins[0])

    def serve(s, answer):
        while True:
            req, peer = s.recvfrom(2048)
            r = answer(req)
            if r is not None:
                s.sendto(r, peer)

    for port, fn in ((a.setup_port, setup_answer), (a.gpio_port, gpio_answer)):
        s = socket.socket(socket.AF_INET, socket.SOCK_DGRAM)
        s.bind((a.ip, port))
        threading.Thread(target=serve, args=(s, fn), daemon=True).start()
    out("READY xport %s" % a.ip)
    for line in sys.stdin:
        if line.strip() == "quit":
            break
    os._exit(0)


if __name__ == "__main__":
    main()
