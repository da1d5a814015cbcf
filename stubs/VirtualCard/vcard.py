#!/usr/bin/env python3
"""Stand-in: virtual smart cards for Debian's vsmartcard-vpcd (virtual PC/SC reader under pcscd).

Connects to vpcd on 127.0.0.1 (slot 0: port 35963, slot 1: 35964) and answers the APDUs the
VELSATO readers send. Card kinds (first argument):
  mifare  UID   Mifare Classic 1K through a PC/SC reader: FF CA (UID/ATS), FF 82 load key,
                FF 86 authenticate, FF B0 read, FF D6 update; sector keys FFFFFFFFFFFF (A and B).
  educard CARDNR16  EduCard customer card with the card number CARDNR16 (16 hex digits: EF 0001
                and the ATR; ISO 7816 files: 00 A4 select, 00 B0/B2 read, 00 D0/D6 write after
                mutual authentication 80 8A, 80 F6 card data, 00 84 challenge; 00 20 verify and
                80 24 change PIN: PINs 1234 in DF81 and DFA2 (key ids 0D, 1D), 63 Cx for a wrong
                one; DFA2's EF 0001 is read after PIN 0D, written after PIN 1D; 80 76 locks (P2 FF)
                or unlocks (P2 00) an EF after 80 8A, a locked EF answers SELECT with 62 84), plus
                the terminal card in slot 1 (B0 72 computes the authentication cryptograms, 80 F6
                its card data).
  desfire UID   DESFire EV1: 90 5A select application, 90 AA AES authenticate, 90 0A legacy DES
                authenticate (card level and application 654321: the all-zero key of a new card),
                90 BD read data.
The authentication cryptograms are this stand-in's own (SHA-256 over a shared key), not ACOS's.
Runs until killed; a killed card reads as removed.
"""
import hashlib, os, socket, struct, sys, threading, time
from cryptography.hazmat.primitives.ciphers import Cipher, algorithms, modes
from cryptography.hazmat.decrepit.ciphers.algorithms import TripleDES

OK, SHARED = b'\x90\x00', b'EduCard stand-in terminal key'


def mf_atr(uid):
    return bytes.fromhex('3B8F8001804F0CA000000306030001000000006A')


def quick_atr(hist12):
    body = bytes.fromhex('BF11008131FE45') + b'EPA' + hist12
    tck = 0
    for b in body:
        tck ^= b
    return b'\x3B' + body + bytes([tck])


class Mifare:
    def __init__(self, uid):
        self.uid = bytes.fromhex(uid)
        self.atr = mf_atr(self.uid)
        self.blocks = {b: bytes(16) for b in range(64)}
        for s in range(16):
            self.blocks[s * 4 + 3] = bytes.fromhex('FFFFFFFFFFFF' + 'FF078069' + 'FFFFFFFFFFFF')
        self.keys, self.authed = {}, None

    def apdu(self, a):
        ins, p1, p2 = a[1], a[2], a[3]
        data = a[5:5 + a[4]] if len(a) > 5 else b''
        if ins == 0xCA:
            return (self.uid if p1 == 0 else bytes.fromhex('06757781')) + OK
        if ins == 0x00:
            return OK
        if ins == 0x82:
            self.keys[p2] = data
            return OK
        if ins == 0x86:
            block, kind, slot = data[2], data[3], data[4]
            trailer = self.blocks[block // 4 * 4 + 3]
            key = trailer[:6] if kind == 0x60 else trailer[10:]
            if self.keys.get(slot) == key:
                self.authed = block // 4
                return OK
            self.authed = None
            return b'\x63\x00'
        if ins in (0xB0, 0xD6):
            if self.authed != p2 // 4:
                return b'\x69\x82'
            if ins == 0xB0:
                return self.blocks[p2][:a[4] or 16] + OK
            self.blocks[p2] = (data + bytes(16))[:16]
            return OK
        return b'\x6D\x00'


class FileCard:
    """ISO 7816 file system: {fid: dict (DF) or bytearray (EF) or list (record EF)}."""

    def __init__(self, atr, mf):
        self.atr, self.mf = atr, mf
        self.df, self.ef = mf, None
        self.authed, self.challenge = False, bytes(8)
        self.pin, self.locked = None, set()  # PIN key id verified since the DF was selected; id()s of locked EFs

    def select(self, fid):
        if fid == 0x3F00:
            self.df, self.ef, self.pin = self.mf, None, None
            return OK
        for df in (self.df, self.mf):
            node = df.get(fid)
            if isinstance(node, dict):
                self.df, self.ef, self.pin = node, None, None
                return OK
            if node is not None:
                self.df, self.ef = df, node
                return b'\x62\x84' if id(node) in self.locked else OK
        return b'\x6A\x82'

    def apdu(self, a):
        cla, ins, p1, p2 = a[0], a[1], a[2], a[3]
        lc = a[4] if len(a) > 4 else 0
        data = a[5:5 + lc] if len(a) > 5 else b''
        off = (p1 << 8) | p2
        if ins == 0xA4:
            return self.select((data[0] << 8) | data[1])
        if ins == 0xB0:
            if not isinstance(self.ef, bytearray):
                return b'\x69\x86'
            if self.df.get('read', self.pin) != self.pin:
                return b'\x69\x82'
            if off + lc > len(self.ef):
                return bytes(self.ef[off:]) + b'\x62\x82'
            return bytes(self.ef[off:off + lc]) + OK
        if ins == 0xB2:
            if not isinstance(self.ef, list) or p1 < 1 or p1 > len(self.ef):
                return b'\x6A\x83'
            return bytes(self.ef[p1 - 1][:lc]) + OK
        if ins in (0xD0, 0xD6):
            if not self.authed and self.df.get('write', -1) != self.pin:
                return b'\x69\x82'
            if not isinstance(self.ef, bytearray) or off + lc > len(self.ef):
                return b'\x67\x00'
            self.ef[off:off + lc] = data
            return OK
        if ins == 0x84:
            self.challenge = os.urandom(lc or 8)
            return self.challenge + OK
        return self.own(ins, p2, data)

    def own(self, ins, p2, data):
        return b'\x6D\x00'


def cryptograms(cardno, carddata, ricc):
    m = SHARED + cardno + carddata + ricc
    return hashlib.sha256(b'R' + m).digest()[:16], hashlib.sha256(b'C' + m).digest()[:24]


class Customer(FileCard):
    def __init__(self, number):
        self.number = bytes.fromhex(number)
        self.carddata = bytes.fromhex('0102030405060708')
        atr = quick_atr(self.number + b'\x00\x00\x00\x00')
        df80 = {0x0001: bytearray(b'\x00' * 11 + number.encode('ascii').ljust(16) + bytes(0xE5 - 27)),
                0x0002: bytearray(34)}
        pins = lambda: {0x0D: [bytes.fromhex('1234000000000000'), 3], 0x1D: [bytes.fromhex('1234000000000000'), 3]}
        df81 = {0x0002: bytearray(b'\x00\x00\x20' + b'4010123' + bytes(30)), 'pins': pins()}
        dfa2 = {0x0001: bytearray(b'SCHUELERDATEN'.ljust(32, b'\x00')), 'pins': pins(), 'read': 0x0D, 'write': 0x1D}
        df82 = {i: [bytearray(b'\x00\x01\xF4') if i == 1 else bytearray(3)] for i in range(1, 7)}
        df01 = {0x0101: bytearray(bytes(3) + bytes.fromhex('00075BCD15') + bytes(25))}
        FileCard.__init__(self, atr, {0xDF80: df80, 0xDF81: df81, 0xDF82: df82, 0xDF01: df01,
                                       0xDFA2: dfa2})

    def own(self, ins, p2, data):
        if ins == 0xF6:
            return self.carddata + OK
        if ins == 0x8A:
            resp, crypt = cryptograms(self.number, self.carddata, self.challenge)
            self.authed = data[:24] == crypt
            return resp + OK if self.authed else b'\x69\x88'
        if ins in (0x20, 0x24):  # verify (PIN), change PIN (old, new); P2 the PIN's key id
            pin = self.df.get('pins', {}).get(p2)
            if pin is None:
                return b'\x6A\x88'
            if pin[1] == 0 or data[:8] != pin[0]:
                pin[1] = max(pin[1] - 1, 0)
                return bytes([0x63, 0xC0 | pin[1]])
            pin[1], self.pin = 3, p2
            if ins == 0x24:
                pin[0] = data[8:16]
            return OK
        if ins == 0x76:  # lock (P2 FF) / unlock (P2 00) the EF named in the data
            node = self.df.get((data[0] << 8) | data[1])
            if not self.authed or not isinstance(node, bytearray):
                return b'\x69\x82'
            (self.locked.add if p2 == 0xFF else self.locked.discard)(id(node))
            return OK
        return b'\x6D\x00'


class Terminal(FileCard):
    def __init__(self):
        atr = bytes.fromhex('3BBF11008131FE45455041'
                            '20544B2041464620563131'
                            '20F9')
        keyinfo = bytearray(10) + bytes.fromhex('000020DF82') + bytes(35)
        FileCard.__init__(self, atr, {0x0002: keyinfo, 0xDF82: {}})

    def own(self, ins, p2, data):
        if ins == 0x72:
            r, c = cryptograms(data[0:8], data[8:16], data[16:24])
            return r + c + OK
        if ins == 0xF6:
            return bytes.fromhex('1112131415161718') + OK
        return b'\x6D\x00'


class Desfire:
    KEY = bytes(range(16))

    def __init__(self, uid):
        self.uid = bytes.fromhex(uid)
        self.atr = bytes.fromhex('3B8180018080')
        self.apps = {0x123456: {1: bytearray(b'VELSATO DESFIRE FILE 0001'.ljust(32, b'\x00'))},
                     0x654321: {1: bytearray(b'VELSATO DES FILE 0001'.ljust(32, b'\x00'))}}
        self.app, self.authed, self.state = 0, False, None

    def aes(self, iv, enc):
        c = Cipher(algorithms.AES(self.KEY), modes.CBC(iv))
        return c.encryptor() if enc else c.decryptor()

    def des(self):
        # legacy mode: the card enciphers (the reader deciphers both ways); key 0 is all-zero
        return Cipher(TripleDES(bytes(24)), modes.ECB()).encryptor()

    def apdu(self, a):
        cla, ins = a[0], a[1]
        data = a[5:5 + a[4]] if len(a) > 5 else b''
        if cla == 0xFF:
            return (self.uid + OK) if ins == 0xCA else OK
        if ins == 0x5A:
            aid = data[0] | data[1] << 8 | data[2] << 16
            if aid not in self.apps and aid != 0:
                return b'\x91\xA0'
            self.app, self.authed = aid, False
            return b'\x91\x00'
        if ins == 0xAA:
            self.rndb = os.urandom(16)
            e = self.aes(bytes(16), True).update(self.rndb)
            self.state, self.iv = 'auth', e
            return e + b'\x91\xAF'
        if ins == 0xAF and self.state == 'auth':
            self.state = None
            plain = self.aes(self.iv, False).update(data[:32])
            rnda, rndb2 = plain[:16], plain[16:]
            if rndb2 != self.rndb[1:] + self.rndb[:1]:
                return b'\x91\xAE'
            self.authed = True
            return self.aes(data[16:32], True).update(rnda[1:] + rnda[:1]) + b'\x91\x00'
        if ins == 0x0A and self.app in (0, 0x654321):
            self.rndb, self.state = os.urandom(8), 'des'
            return self.des().update(self.rndb) + b'\x91\xAF'
        if ins == 0xAF and self.state == 'des':
            self.state, c = None, self.des()
            rnda = c.update(data[:8])
            rndb2 = bytes(x ^ y for x, y in zip(c.update(data[8:16]), data[:8]))
            if rndb2 != self.rndb[1:] + self.rndb[:1]:
                return b'\x91\xAE'
            self.authed = True
            return self.des().update(rnda[1:] + rnda[:1]) + b'\x91\x00'
        if ins == 0xBD:
            f = self.apps.get(self.app, {}).get(data[0])
            if f is None:
                return b'\x91\xF0'
            if not self.authed:
                return b'\x91\xAE'
            off = data[1] | data[2] << 8 | data[3] << 16
            n = (data[4] | data[5] << 8 | data[6] << 16) or len(f) - off
            return bytes(f[off:off + n]) + b'\x91\x00'
        return b'\x91\x1C'


def serve(card, port):
    s = socket.create_connection(('127.0.0.1', port))

    def recv(n):
        b = b''
        while len(b) < n:
            c = s.recv(n - len(b))
            if not c:
                raise EOFError
            b += c
        return b

    try:
        while True:
            (n,) = struct.unpack('>H', recv(2))
            msg = recv(n)
            if n == 1:
                if msg[0] == 4:
                    s.sendall(struct.pack('>H', len(card.atr)) + card.atr)
                continue
            r = card.apdu(msg)
            s.sendall(struct.pack('>H', len(r)) + r)
    except (EOFError, OSError):
        pass


def main():
    kind, arg = sys.argv[1], sys.argv[2] if len(sys.argv) > 2 else ''
    cards = {'mifare': lambda: [Mifare(arg or '04A1B2C3')],
             'educard': lambda: [Customer(arg or '9010123456789012'), Terminal()],
             'desfire': lambda: [Desfire(arg or '04112233445566')]}[kind]()
    base = int(os.environ.get('VPCD_PORT', '35963'))
    for i, card in enumerate(cards):
        threading.Thread(target=serve, args=(card, base + i), daemon=True).start()
    while True:
        time.sleep(3600)


if __name__ == '__main__':
    main()
