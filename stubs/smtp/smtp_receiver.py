#!/usr/bin/env python3
"""Stand-in for a mail server (not a real one): an SMTP receiver on 127.0.0.1 for the terminal's error mail.

It speaks the part of SMTP that a client without TLS and AUTH uses (EHLO/HELO, MAIL, RCPT, DATA, RSET,
NOOP, QUIT) and writes each message it takes to stdout: "MAIL FROM <addr>", "RCPT <addr>", one "DATA <line>"
per line of the message (headers and body), then "END".

  smtp_receiver.py PORT        (0 picks a free port; "READY <port>" tells which)
"""
import socket, socketserver, sys, threading

lock = threading.Lock()


def out(line):
    with lock:
        sys.stdout.write(line + "\n")
        sys.stdout.flush()


class Session(socketserver.StreamRequestHandler):
    def reply(self, text):
        self.wfile.write((text + "\r\n").encode())

    def handle(self):
        self.reply("220 127.0.0.1 SMTP stand-in")
        while True:
            line = self.rfile.readline()
            if not line:
                return
            cmd = line.decode("utf-8", "replace").strip()
            verb = cmd[:4].upper()
            if verb == "EHLO":
                self.reply("250-127.0.0.1")
                self.reply("250 8BITMIME")
            elif verb == "HELO":
                self.reply("250 127.0.0.1")
            elif verb == "MAIL":
                out("MAIL FROM " + cmd.split(":", 1)[1].strip())
                self.reply("250 OK")
            elif verb == "RCPT":
                out("RCPT " + cmd.split(":", 1)[1].strip())
                self.reply("250 OK")
            elif verb == "DATA":
                self.reply("354 End data with <CR><LF>.<CR><LF>")
                while True:
                    l = self.rfile.readline().decode("utf-8", "replace").rstrip("\r\n")
                    if l == ".":
                        break
                    out("DATA " + (l[1:] if l.startswith("..") else l))
                out("END")
                self.reply("250 OK queued")
            elif verb == "QUIT":
                self.reply("221 Bye")
                return
            elif verb in ("RSET", "NOOP"):
                self.reply("250 OK")
            else:
                self.reply("502 Command not implemented")


class Server(socketserver.ThreadingTCPServer):
    allow_reuse_address = True
    daemon_threads = True


if __name__ == "__main__":
    srv = Server(("127.0.0.1", int(sys.argv[1]) if len(sys.argv) > 1 else 0), Session)
    out("READY %d" % srv.server_address[1])
    srv.serve_forever()
