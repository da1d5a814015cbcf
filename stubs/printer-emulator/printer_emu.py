#!/usr/bin/env python3
"""Stand-in for the rewritable-card printers (not the product): an EasyPrinter / CXone (ESC command
family, with the TFT display and the AVR bootloader behind the EasyPrinter) and a SMART printer
(STX/ETX frames), on TCP or on a pty that a serial port can open.

It answers the commands the printer classes send with the lengths they read, keeps the card state
(none, inserted, in the printer, printed, ejected) and writes one line per thing it was sent to
stdout ("TEXT x=.. y=.. font=.. 'text'", "PRINT raster_lines=.. width=.. black=.." (the image's lines,
width in dots and count of black dots), "ERASE ...", "EJECT", "TFT IMAGE ...", "FIRMWARE ...").
stdin takes "insert" (a card into the front slot), "take" (the ejected card) and "quit".

  printer_emu.py --model easy|cxone|smart (--tcp 127.0.0.1:50020 | --pty /tmp/link) [--mute]
                 [--reset 127.0.0.1:50021]   (the reset port EPPowerReset talks to)
                 [--rfid 4711]   (card number the built-in RFID readers read from a card inside: ESC §,
                                  ESC + (StrongLink), ESC $§ (TWN3/TWN4 Legic), ESC $$U (TWN4 Mifare UID))
That card's Mifare memory (reader_emu.py's Card: 64 blocks, transport keys) answers ESC $$A (block, key type 0/1,
6 key bytes), ESC $$R (block: 'S' and the 16 bytes in hex) and ESC $$W (block, 16 bytes); 'N' first when refused.
"""
import argparse, functools, os, select, socket, sys, termios, threading, tty
sys.dont_write_bytecode = True   # no __pycache__ beside the reader emulator
sys.path.insert(0, os.path.join(os.path.dirname(os.path.abspath(__file__)), "..", "reader-emulator"))
from reader_emu import Card

STX, ETX, ESC = 0x02, 0x03, 0x1B

# status bits as the printer classes read them (BasicPrinter.CXM_*)
S_PRINT_POS, S_FRONT, S_IN_PRINTER, S_PRINTED = 0x01, 0x02, 0x08, 0x20


class Incomplete(Exception):
    pass


def out(line):
    sys.stdout.write(line + "\n")
    sys.stdout.flush()


class Printer:
    def __init__(self, model, mute):
        self.model, self.mute = model, mute
        self.card = "none"          # none, inserted, printer, printed, ejected
        self.text = None            # text being collected inside a print job
        self.font, self.x, self.y, self.landscape, self.rot = "C", 0, 0, False, False
        self.job_lines = self.img_width = self.img_black = 0
        self.boot = False
        self.flash = {}
        self.addr = 0
        self.tft_bytes = 0
        self.mifare = Card()
        self.lock = threading.Lock()

    # ---- card state ----
    def status(self):
        return {"none": 0, "inserted": S_FRONT, "printer": S_IN_PRINTER | S_PRINT_POS,
                "printed": S_IN_PRINTER | S_PRINT_POS | S_PRINTED, "ejected": S_FRONT}[self.card]

    def set_card(self, state):
        if state != self.card:
            self.card = state
            out("CARD %s" % state)

    def control(self, cmd):
        with self.lock:
            if cmd == "insert" and self.card == "none":
                self.set_card("inserted")
                if getattr(self, "armed", False):   # a front feed sent before the card draws it in
                    self.armed = False
                    self.set_card("printer")
                    if getattr(self, "feed_pending", False):
                        self.feed_pending = False
                        self.writer(self.smart_frame(self.smart_status(0x06)))
            elif cmd == "take" and self.card == "ejected":
                self.set_card("none")

    # ---- parsing ----
    def feed(self, buf):
        """Handles every whole command in buf; returns (bytes used, answer)."""
        answer, pos = bytearray(), 0
        with self.lock:
            while pos < len(buf):
                try:
                    used, reply = (self.smart if self.model == "smart" else self.esc)(buf, pos)
                except Incomplete:
                    break
                pos += used
                if reply and not self.mute:
                    answer += reply
        return pos, bytes(answer)

    @staticmethod
    def take(buf, pos, n):
        if pos + n > len(buf):
            raise Incomplete()
        return bytes(buf[pos:pos + n])

    def flush_text(self):
        if self.text:
            out("TEXT x=%d y=%d font=%s landscape=%d rotate=%d '%s'" % (
                self.x, self.y, self.font, self.landscape, self.rot, self.text.decode("latin-1")))
        self.text = None

    def esc(self, buf, p):
        if self.boot:
            return self.bootloader(buf, p)
        b = buf[p]
        if b == 0x1A:
            return 1, bytes([self.status()])
        if b == 0x0C:
            self.flush_text()
            out("PRINT raster_lines=%d width=%d black=%d" % (self.job_lines, self.img_width, self.img_black))
            self.job_lines = self.img_width = self.img_black = 0
            if self.card == "printer":
                self.set_card("printed")
                if self.model != "smart":   # the printed card comes out at the front slot
                    self.set_card("ejected")
            return 1, b""
        if b != ESC:
            self.text = (self.text or b"") + bytes([b])
            return 1, b""
        c = chr(self.take(buf, p + 1, 1)[0])
        arg = lambda n: self.take(buf, p + 2, n).decode("latin-1")
        cx = self.model != "easy"
        self.flush_text()
        if c == "a":
            return 2, {"easy": b"EP", "cxone": b"CX", "smart": b"SM"}[self.model] + b"00041108"
        if c == "*":
            return 2, b"EASYPRINTER EMULATOR BUILD 01".ljust(30)
        if c == "#":
            return 2, b"000000000"[:8 if cx else 9]
        if c in "1c":
            if c == "1" and self.card == "inserted" or c == "c" and self.card == "none":
                self.set_card("printer")
            self.armed = c == "1" and self.card == "none"
            out("FEED %s" % ("front" if c == "1" else "hopper"))
            return 2, b""
        if c == "3":
            if self.card in ("printer", "printed"):
                self.set_card("ejected")
            out("EJECT")
            return 2, b""
        if c in "2BPTUNOCDE":
            if c in "CDE":
                self.font = c
            elif c in "NO":
                self.landscape = c == ("O" if self.model == "smart" else "N")   # SMART: O is landscape
            elif c in "TU":
                self.rot = c == "T"
            return 2, b""
        if c in "bwr":
            if c == "r":
                out("RESET %s" % arg(1))
            return 3, b""
        if c in "jk":
            n = 2 if not cx else 3
            v = int.from_bytes(self.take(buf, p + 2, n), "big")
            out("MOVE %s %d" % ("forward" if c == "j" else "backward", v))
            return 2 + n, b""
        if c == "J":
            self.take(buf, p + 2, 1)
            return 3, b""
        if c in "QG":
            n = self.take(buf, p + 2, 1)[0]
            self.raster(self.take(buf, p + 3, n), 1, 8 * n)
            return 3 + n, b""
        if c == "|":   # ESC |U, 4-byte length: raster rows of 96 bytes, a run of zeros packed as 00 and its length - 1
            n = int.from_bytes(self.take(buf, p + 3, 4), "big")
            data, i, rows = self.take(buf, p + 7, n), 0, bytearray()
            while i < n:
                if data[i] == 0 and i + 2 < n:
                    rows += bytes(1 + int.from_bytes(data[i + 1:i + 3], "big"))
                    i += 3
                else:
                    rows.append(data[i])
                    i += 1
            self.raster(rows, len(rows) // 96, 768)
            return 7 + n, b""
        if c == "d":
            n = 6 if cx else 8
            out("PRINTAREA %s" % arg(n))
            return 2 + n, b""
        if c == "e":
            out("ERASE e %s" % arg(6))
            return 8, b""
        if c == "x" and cx:
            self.x = int(arg(2))
            return 4, b""
        if c == "y" and cx:
            self.y = int(arg(3))
            return 5, b""
        if c == "L":
            n, w = (11, 3) if cx else (13, 4)
            a = arg(n)
            if a[0] == "3":
                return 2 + n, b"1" + b"00" + b"0100" + b"96" + b"1000"
            out("ERASE type=%s x=%s y=%s x2=%s y2=%s" % (a[0], a[1:3], a[3:3 + w], a[3 + w:5 + w], a[5 + w:]))
            return 2 + n, b""
        if c == "A":
            arg(1)
            return 3, b"0000000000"
        if c == "\xa7":   # built-in RFID reader: card number, 10 characters
            return 2, self.chip().rjust(10, "0").encode("ascii")
        if c == "+":   # StrongLink SL032 reader inside, firmware 305 on: the card number, CR (no card: CR alone)
            return 2, (self.chip() + "\r").encode("ascii")
        if c == ">":
            arg(2)
            self.boot = True
            out("BOOTLOADER start")
            return 4, b"DRALEFEN-UBOOT\r"
        if c == "$":
            s = arg(1)
            if s == "E":
                return 3, b"0000\r"
            if s == "R":
                out("REBOOT")
                return 3, b""
            if s == "D":
                if arg(2)[1] == "1":
                    out("DISPLAY '%s'" % arg(82)[2:].rstrip())
                    return 84, b""
                return 4, b""
            if s == "a":
                out("ERASE a %s" % arg(12)[1:])
                return 14, b""
            if s == "\xa7":   # TWN3/TWN4 reader inside: O selects it, the others answer one field ending in CR
                t = arg(2)[1]
                if t == "O":
                    self.aux_reader = arg(4)[2:]
                    return 6, b"0\r"
                nr = self.chip()
                field = {"T": getattr(self, "aux_reader", "00"), "N": nr.rjust(12, "0")[-12:], "C": nr.rjust(14, "0")[-14:],
                         "B": "0" * 12, "X": "0" * 6, "H": "00", "K": "0" * 10}.get(t)
                if field is None:
                    out("UNKNOWN ESC $\xa7%s" % t)
                    return 4, b""
                return 4, (field + "\r").encode("ascii")
            if s == "$" and arg(2)[1] in "ARW":   # TWN4 Mifare: authenticate, read, write the card inside
                t, m = arg(2)[1], self.mifare
                f = self.take(buf, p + 4, {"A": 8, "R": 1, "W": 17}[t])
                ok = self.chip() and (m.read(f[0]) if t == "R" else m.auth(f[0], f[1], f[2:]) if t == "A" else m.write(f[0], f[1:]))
                if t == "R":
                    return 5, b"S" + ok.hex().upper().encode("ascii") if ok else b"N" + b"0" * 32
                return 4 + len(f), b"S\r" if ok else b"N\r"
            if s == "$" and arg(2)[1] == "U":   # TWN4 Mifare UID: 'S', its length, the UID right-aligned in 14 characters
                uid = self.chip()
                return 4, (("S" + chr(len(uid))) if uid else "N\0").encode("ascii") + uid.rjust(14, "0").encode("ascii") + b"\r"
            out("UNKNOWN ESC $%s" % s)
            return 3, b""
        if c == "%":
            return self.esc_percent(buf, p, arg)
        out("UNKNOWN ESC %r" % c)
        return 2, b""

    def esc_percent(self, buf, p, arg):
        s = arg(1)
        if s in "xy":
            n = 2 if s == "x" else 4
            v = int(arg(1 + n)[1:])
            if s == "x":
                self.x = v
            else:
                self.y = v
            return 3 + n, b""
        if s == "d":
            out("PRINTAREA %s" % arg(9)[1:])
            return 11, b""
        if s == "f":
            t = arg(2)[1]
            return 4, (b"000000000" if t == "3" else b"")
        if s in "MK":
            arg(2)
            return 5, b""
        if s == "m":
            return 3, b"1"
        if s == "r":
            out("RESET power")
            return 3, b""
        if s == "C":
            t = arg(2)[1]
            return 4, (b"00000000042" if t in "Gph" else b"")
        if s == "S":
            t = arg(2)[1]
            return 4, {"A": b"0100\r", "C": b"0" * 11, "D": b"0" * 41, "B": b"\x00" * 2000}.get(t, b"")
        if s == "t":
            a = self.take(buf, p + 3, 2)
            out("AUDIO %s" % a.hex())
            return 5, b""
        if s in "Oo":
            t = arg(2)[1]
            if s == "o":
                return 4, b"+000\r"
            n = {"C": 1, "L": 1, "l": 1, "S": 10, "M": 12}.get(t, 4)   # a byte, serial, MAC or 4 characters
            v = self.take(buf, p + 4, n)
            if t == "l":
                out("TFT %s" % ("on" if v[0] & 0x20 else "off"))
            return 4 + n, b""
        if s == "D":
            return self.tft(buf, p)
        out("UNKNOWN ESC %%%s" % s)
        return 3, b""

    def tft(self, buf, p):
        t = chr(self.take(buf, p + 3, 1)[0])
        sizes = {"P": 8, "C": 6, "R": 1, "D": 1, "I": 1}
        if t in sizes:
            a = self.take(buf, p + 4, sizes[t])
            if t == "D":
                out("TFT CLEAR layer=%02x" % a[0])
            if t == "I":
                out("TFT SHOW %d" % a[0])
            return 4 + sizes[t], b""
        if t == "T":
            n = int.from_bytes(self.take(buf, p + 4, 2), "big")
            out("TFT TEXT '%s'" % self.take(buf, p + 6, n).decode("latin-1"))
            return 6 + n, b""
        if t == "X":
            n = int.from_bytes(self.take(buf, p + 4, 2), "big")
            frame = self.take(buf, p + 6, n)
            crc = 0
            for x in frame[:-2]:
                crc ^= x
            if crc != frame[-2]:
                return 6 + n, b"\x01"
            self.tft_bytes += n - 8
            return 6 + n, b"\x00"
        if t in "xBSE":
            if t == "x":
                out("TFT ERASE")
            elif t == "S":
                self.tft_bytes = 0
            elif t == "E":
                out("TFT IMAGE bytes=%d%s" % (self.tft_bytes, "" if self.tft_bytes == 480 * 272 * 2 else " (not 480x272x2)"))
            return 4, b"\x00"
        out("UNKNOWN TFT %s" % t)
        return 4, b""

    def bootloader(self, buf, p):
        c = chr(buf[p])
        if c == "Q":
            return 1, b"Q"
        if c == "S":
            return 1, b"DRALEFEN-UBOOT"
        if c == "V":
            return 1, b"02"
        if c == "e":
            self.flash = {}
            return 1, b"\r"
        if c in "AB":
            a = self.take(buf, p + 1, 2)
            v = int.from_bytes(a, "big")
            self.addr = (self.addr & 0xFFFF) | (v << 16) if c == "B" else (self.addr & 0xFFFF0000) | v
            return 3, b"\r"
        if c == "C":
            n = self.take(buf, p + 1, 1)[0]
            data = self.take(buf, p + 2, n + 1)
            chk = 0
            for x in data[:n]:
                chk ^= x
            if chk != data[n]:
                return n + 3, b"?"
            for i, x in enumerate(data[:n]):
                self.flash[self.addr + i] = x
            self.addr += n
            return n + 3, b"\r"
        if c == "r":
            return 1, b"r"
        if c in "EX":
            self.boot = False
            out("FIRMWARE bytes=%d sum=%d" % (len(self.flash), sum(self.flash.values()) & 0xFFFF))
            return 1, b""
        return 1, b"?"

    def raster(self, rows, lines, width):
        """Counts raster rows into the print job's image: a set bit is a black dot."""
        self.job_lines += lines
        self.img_width = max(self.img_width, width)
        self.img_black += sum(bin(x).count("1") for x in rows)

    def chip(self):
        """The card number the readers inside read: --rfid while a card is in the printer, else none."""
        return self.rfid if self.card in ("printer", "printed") else ""

    # ---- SMART printer: STX, pack id, standard, 10-byte serial, '!', 5 digits, data, LRC, ETX ----
    def smart(self, buf, p):
        if buf[p] != STX:
            return 1, b""
        head = self.take(buf, p + 1, 18)
        n = int(head[13:18])
        data = self.take(buf, p + 19, n + 2)
        lrc = 0
        for x in data[:n]:
            lrc ^= x
        reply = self.smart_cmd(head[0], data[:n]) if lrc == data[n] else b"\x15\x00\x00\x02"
        if reply is None:           # a front feed without a card: the SMART answers when the card is drawn in
            self.feed_pending = True
            return 21 + n, b""
        return 21 + n, self.smart_frame(reply)

    @staticmethod
    def smart_frame(reply):
        lrc = 0
        for x in reply:
            lrc ^= x
        return bytes([STX, 0x30, 0x81]) + b"SM00000042!" + b"%05d" % len(reply) + reply + bytes([lrc, ETX])

    def smart_cmd(self, pack_id, data):
        if pack_id == 0xF0 and data == b"\x06":
            out("PRINT start acknowledged")
            return self.smart_status(0x06)
        replies, pos = bytearray(), 0
        while pos < len(data):
            used, r = self.esc(data, pos)
            pos += used
            replies += r
        if data.startswith(b"\x1br3"):
            return b"+"
        if data.startswith(b"\x1b1") and getattr(self, "armed", False):
            return None
        if data[:1] == b"\x1a" or not replies:
            return self.smart_status(0x07 if data.endswith(b"\x0c") else 0x06)
        return bytes(replies)

    def smart_status(self, ack):
        flags = {"none": 0, "inserted": 0, "printer": 0x11, "printed": 0x12, "ejected": 0x08}[self.card]
        return bytes([ack, flags, 0, 0])


def serve(conn_read, conn_write, prn):
    prn.writer = conn_write
    buf = bytearray()
    while True:
        data = conn_read()
        if not data:
            return
        buf += data
        used, answer = prn.feed(buf)
        del buf[:used]
        if answer:
            conn_write(answer)


def main():
    ap = argparse.ArgumentParser()
    ap.add_argument("--model", default="easy")
    ap.add_argument("--tcp")
    ap.add_argument("--pty")
    ap.add_argument("--mute", action="store_true")
    ap.add_argument("--rfid", default="", help="card number the built-in RFID reader reads from a card in the printer")
    ap.add_argument("--reset", help="printer-reset listener, e.g. 127.0.0.6:50021")
    a = ap.parse_args()
    prn = Printer(a.model, a.mute)
    prn.rfid = a.rfid

    def stdin_loop():
        for line in sys.stdin:
            if line.strip() == "quit":
                os._exit(0)
            prn.control(line.strip())
        threading.Event().wait()   # stdin closed (started in the background): run until stopped

    def listen(addr):
        host, port = addr.rsplit(":", 1)
        srv = socket.socket()
        srv.setsockopt(socket.SOL_SOCKET, socket.SO_REUSEADDR, 1)
        srv.bind((host, int(port)))
        srv.listen(4)

        def accept_loop():
            while True:
                c, _ = srv.accept()
                c.setsockopt(socket.IPPROTO_TCP, socket.TCP_NODELAY, 1)
                threading.Thread(target=serve, args=(functools.partial(c.recv, 65536), c.sendall, prn), daemon=True).start()
        threading.Thread(target=accept_loop, daemon=True).start()

    if a.reset:
        listen(a.reset)
    if a.tcp:
        listen(a.tcp)
        out("READY tcp %s" % a.tcp)
    elif a.pty:
        master, slave = os.openpty()
        tty.setraw(slave)
        if os.path.lexists(a.pty):
            os.remove(a.pty)
        os.symlink(os.ttyname(slave), a.pty)
        out("READY pty %s" % a.pty)

        def pty_read():
            while True:
                try:
                    return os.read(master, 65536)
                except OSError:   # no reader on the other side yet
                    select.select([], [], [], 0.05)

        def pty_write(b):
            while b:
                b = b[os.write(master, b):]
        threading.Thread(target=serve, args=(pty_read, pty_write, prn), daemon=True).start()
    else:
        out("READY reset %s" % a.reset)
    stdin_loop()


if __name__ == "__main__":
    main()
