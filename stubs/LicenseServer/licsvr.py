#!/usr/bin/env python3
"""Stand-in for the licence server that sySan's LicSvr.LicenseServer client calls (SOAP
GetLicense). It always refuses: every request gets a SOAP fault "License refused".
Usage: licsvr.py [port] (listens on 127.0.0.1, default 52002)."""
import sys
from http.server import BaseHTTPRequestHandler, HTTPServer

FAULT = ('<?xml version="1.0" encoding="utf-8"?>'
         '<soap:Envelope xmlns:soap="http://schemas.xmlsoap.org/soap/envelope/"><soap:Body>'
         '<soap:Fault><faultcode>soap:Server</faultcode><faultstring>License refused</faultstring>'
         '</soap:Fault></soap:Body></soap:Envelope>').encode()


class Handler(BaseHTTPRequestHandler):
    def do_POST(self):
        self.rfile.read(int(self.headers.get('Content-Length', 0)))
        self.send_response(500)
        self.send_header('Content-Type', 'text/xml; charset=utf-8')
        self.send_header('Content-Length', str(len(FAULT)))
        self.end_headers()
        self.wfile.write(FAULT)

    def log_message(self, *args):
        pass


HTTPServer(('127.0.0.1', int(sys.argv[1]) if len(sys.argv) > 1 else 52002), Handler).serve_forever()
