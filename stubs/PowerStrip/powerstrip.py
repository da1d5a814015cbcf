#!/usr/bin/env python3
"""Stand-in for an IP power strip (LINDY IPower strip / IPower control) as sySan's Lindy_* classes
drive it: SNMPv1 SET requests on UDP 161. Each variable set is printed as "<oid> = <value>" and
the request is answered with a GetResponse echoing the variables.
Usage: powerstrip.py [ip] (default 127.0.0.2; port 161 needs root)."""
import socket
import sys


def tlv(b, p):
    tag, n = b[p], b[p + 1]
    p += 2
    if n & 0x80:
        k, n = n & 0x7F, 0
        for _ in range(k):
            n, p = (n << 8) | b[p], p + 1
    return tag, b[p:p + n], p + n


def oid(c):
    parts, v = [c[0] // 40, c[0] % 40], 0
    for x in c[1:]:
        v = (v << 7) | (x & 0x7F)
        if not x & 0x80:
            parts.append(v)
            v = 0
    return '.'.join(map(str, parts))


s = socket.socket(socket.AF_INET, socket.SOCK_DGRAM)
# shares port 161 with an SNMP agent bound to all addresses (sySan's own)
s.setsockopt(socket.SOL_SOCKET, socket.SO_REUSEADDR, 1)
s.bind((sys.argv[1] if len(sys.argv) > 1 else '127.0.0.2', 161))
print('ready', flush=True)
while True:
    data, peer = s.recvfrom(4096)
    try:
        _, msg, _ = tlv(data, 0)
        _, ver, p = tlv(msg, 0)
        _, comm, p = tlv(msg, p)
        pdutag, pdu, _ = tlv(msg, p)
        if pdutag != 0xA3:
            continue
        _, vbl, _ = tlv(pdu, tlv(pdu, tlv(pdu, tlv(pdu, 0)[2])[2])[2])
        p = 0
        while p < len(vbl):
            _, vb, p = tlv(vbl, p)
            _, o, q = tlv(vb, 0)
            _, val, _ = tlv(vb, q)
            print('%s = %d' % (oid(o), int.from_bytes(val, 'big', signed=True)), flush=True)
        # answer: same message with the PDU tag changed to GetResponse
        out = bytearray(data)
        out[data.index(bytes([0xA3]), len(data) - len(pdu) - 4)] = 0xA2
        s.sendto(bytes(out), peer)
    except (IndexError, ValueError):
        pass
