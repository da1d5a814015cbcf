#!/usr/bin/env python3
"""Stand-in for the card web services the VELSATO web-service clients call (not the real services).

One small HTTP server on 127.0.0.1. It answers the SOAP operations that the clients in
src/VELSATO/WebService call when they look a card up or confirm a validation, and looks the
card up in its own data file (cards.csv beside this file: card id, valid-until date, person fields).
An unknown card gets the answer a card service gives for that. The JSON services (Ixnetia, CyraVo) are
served under /ixnetia/ and /ucard/, the CyraVo OAuth token under /oauth/token; the Paycaso login and the
OAuth client check the terminal logins in logins.csv. Start: python3 server.py [port] [cards.csv];
it prints the port it listens on (0 or no port: a free one).
"""
import csv, json, os, sys, uuid, html
from urllib.parse import urlparse, parse_qs
import xml.etree.ElementTree as ET
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer

HERE = os.path.dirname(os.path.abspath(__file__))
CARDS = {}
TOKENS = {}
LOGINS = {}
SESSIONS = set()
SOAP = "http://schemas.xmlsoap.org/soap/envelope/"


def load(path):
    with open(path, encoding="utf-8") as f:
        for row in csv.reader((l for l in f if l.strip() and not l.startswith("#")), delimiter=";"):
            cid, until, first, last, matnr, pid = [c.strip() for c in row]
            y, m, d = until.split("-")
            CARDS[cid] = dict(id=cid, iso=until, de="%s.%s.%s" % (d, m, y), daymonth="%s.%s." % (d, m), year=y,
                              first=first, last=last, matnr=matnr, pid=pid)


def load_logins(path):
    with open(path, encoding="utf-8") as f:
        for row in csv.reader((l for l in f if l.strip() and not l.startswith("#")), delimiter=";"):
            LOGINS[row[0].strip()] = row[1].strip()


def session(user, password):
    if not user or LOGINS.get(user) != password:
        return None
    tok = uuid.uuid4().hex
    SESSIONS.add(tok)
    return tok


def esc(s):
    return html.escape(s, quote=False)


def wrap(ns, op, inner, qualified=True):
    if qualified:
        return '<%sResponse xmlns="%s">%s</%sResponse>' % (op, ns, inner, op)
    return '<m:%sResponse xmlns:m="%s">%s</m:%sResponse>' % (op, ns, inner, op)


def rpc(ns, op, text):
    return ('<m:%sResponse xmlns:m="%s"><return xsi:type="xsd:string">%s</return></m:%sResponse>'
            % (op, ns, esc(text), op))


class Fault(Exception):
    pass


def token_for(card):
    tok = uuid.uuid4().hex
    TOKENS[tok] = card["id"]
    return tok


# --- one function per operation: (namespace, element) -> response body ---------------------------------
def unicard(op, p):
    ns = "http://unicard.velsato/v2"
    card = CARDS.get(p.get("rfID") or p.get("chipID") or p.get("walletID") or "")
    if op == "doPersonQueryRequest":
        pid = p.get("whereClause", "").split("'")[1] if "'" in p.get("whereClause", "") else ""
        card = next((c for c in CARDS.values() if c["pid"] == pid), None)
    name = op.replace("Request", "Response")
    if card is None:
        return '<%s xmlns="%s"><errorCode>0</errorCode></%s>' % (name, ns, name)
    c = ("<card><cardType>STA</cardType><cardVersionNumber>1</cardVersionNumber><firstName>%s</firstName>"
         "<lastName>%s</lastName><matriculationNumber>%s</matriculationNumber><personID>%s</personID>"
         "<rfID>%s</rfID><status>A</status><validUntilDate>%sT12:00:00Z</validUntilDate></card>"
         % (card["first"], card["last"], card["matnr"], card["pid"], card["id"], card["iso"]))
    return '<%s xmlns="%s"><errorCode>0</errorCode>%s</%s>' % (name, ns, c, name)


def quatalin(op, p, ns="urn:quatalin.de:soap:chipkarte"):
    card = CARDS.get(p.get("ChipID", ""))
    if card is None:
        inner = "<Error><Number>404</Number><Message>Karte unbekannt</Message></Error>"
    else:
        inner = "<Error/><Card><Gueltigkeit>%s</Gueltigkeit><Design>STA</Design></Card>" % card["de"]
    return wrap(ns, op, "<return>%s</return>" % inner)


def plain(ns, ret, qualified, make):
    """An operation that takes the card id as its first parameter and returns one string."""
    def handle(op, p):
        card = CARDS.get(next(iter(p.values()), "") or "")
        text = make(card)
        if ret is None:
            return wrap(ns, op, text, qualified)
        return wrap(ns, op, "<%s>%s</%s>" % (ret, esc(text), ret), qualified)
    return handle


def alrotia(op, p):
    card = CARDS.get(p.get("cardnr", ""))
    if card is None:
        data = '<error xmlns=""><number>2</number><message>card not found</message></error>'   # read unqualified
    else:
        data = "<data><dates>%s</dates><name>%s</name></data>" % (card["de"], card["last"])
    return wrap("http://alrotia.example/ccws2", op, "<return>%s</return>" % data)


def rewrite(op, p):
    card = CARDS.get(p.get("arg0", ""))
    if card is None:
        data = "<statusCode>2</statusCode><statusMessage>Card ID not found</statusMessage>"
    else:
        data = ("<expireDayMonth>%s</expireDayMonth><expireYear>%s</expireYear><statusCode>0</statusCode>"
                "<statusMessage>OK</statusMessage><sectionMembership>1</sectionMembership>"
                % (card["daymonth"], card["year"]))
    return wrap("http://kpw.university.example/rewrite", op, "<return>%s</return>" % data, False)


def dbsvc(op, p):
    card = CARDS.get(p.get("cardId", ""))
    if card is None:
        raise Fault("Card Error: unknown card")
    xml = ("<CARD><KARTE_GUELTIG_BIS>%s</KARTE_GUELTIG_BIS><matriculationNumber>%s</matriculationNumber></CARD>"
           % (card["de"], card["matnr"]))
    return wrap("http://tempuri.org/", op, "<%sResult>%s</%sResult>" % (op, esc(xml), op))


def soldavia(op, p):
    card = CARDS.get(p.get("cardserialnumber", ""))
    inner = "" if card is None else "<staZEILE1>%s %s</staZEILE1><staZEILE5>%s</staZEILE5>" % (
        card["first"], card["last"], card["de"])
    return wrap("http://unicardwsproxy.esb.cmit.evnono/", op, "<trwdata>%s</trwdata>" % inner, False)


def confirm(ns, outs):
    def handle(op, p):
        ok = "true" if TOKENS.pop(p.get("token", ""), None) else "false"
        return wrap(ns, op, "".join("<%s>%s</%s>" % (o, ok, o) for o in outs))
    return handle


def weltario(card):
    if card is None:
        return "<Card/><Error><Message>Karte unbekannt</Message></Error>"
    return "<Card><ValString>%s</ValString></Card><Error/>" % card["de"]


def paycaso(op, p):
    v = list(p.values())
    if op == "login":
        tok = session(p.get("username"), p.get("password"))
        res = {"status": 0, "token": tok} if tok else {"status": 1, "message": "login failed"}
    elif v[0] not in SESSIONS:
        res = {"status": 2, "message": "not logged in"}
    elif op == "getCards":
        card = CARDS.get(v[1])
        res = {"status": 0, "cards": [] if card is None else [{"uid": card["id"], "personUniqueId": card["pid"]}]}
    else:
        card = next((c for c in CARDS.values() if c["pid"] == v[1]), None)
        res = {"status": 0, "persons": [] if card is None else [{
            "uniqueId": card["pid"], "firstName": card["first"], "lastName": card["last"], "validTo": card["iso"],
            "category": "STUDENT", "additionalInfo6": card["de"], "department": "Stand-in",
            "additionalDetails": [{"type": "PERSONALIDENTIFIER", "value": card["matnr"]}]}]}
    return rpc("http://cards.example/cards_dt/if/portal/cards/cards01ws.dtx", op, json.dumps(res))


NS_T, NS_H = "http://tallerio.example/campuscard", "http://obrimex.example/studierendenausweis"
OPS = {
    ("urn:quatalin.de:soap:chipkarte", "GetValidationData"): quatalin,
    ("http://fentaza.example/fune", "GetValidationData"): lambda op, p: quatalin(op, p, "http://fentaza.example/fune"),
    ("http://velsato.example/velsato_ws", "GetValidationData"): plain(
        "http://velsato.example/velsato_ws", "GetValidationDataResult", True,
        lambda c: "<Card/><Error>Karte unbekannt</Error>" if c is None else
        "<Card><Gueltigkeit>%s</Gueltigkeit></Card><Error></Error>" % c["de"]),
    ("http://ccard.campus.example", "getValidatorData"): plain(
        "http://ccard.campus.example", "return", False,
        lambda c: "<validator><error>unknown card</error></validator>" if c is None else
        "<validator><dates>%s</dates><name>%s</name></validator>" % (c["de"], c["last"])),
    ("http://ralredor.example/velrenex", "getValidatorData"): plain(
        "http://ralredor.example/velrenex", "return", True,
        lambda c: "" if c is None else "<validator><dates>%s</dates></validator>" % c["de"]),
    ("http://alrotia.example/ccws2", "getValidatorData"): alrotia,
    ("http://kpw.university.example/rewrite", "validateCard"): rewrite,
    ("http://tempuri.org/", "ValidateCard"): dbsvc,
    ("http://tempuri.org/", "ValidateCardHybrid"): dbsvc,
    ("http://unicardwsproxy.esb.cmit.evnono/", "getDataByCardSerial"): soldavia,
    (NS_T, "requestValidation"): plain(NS_T, "return", True, lambda c: "<result><error>unknown card</error></result>"
                                       if c is None else "<result><printtext>%s</printtext><token>%s</token></result>"
                                       % (c["de"], token_for(c))),
    (NS_T, "confirmValidation"): confirm(NS_T, ["return"]),
    (NS_H, "requestValidation"): plain(NS_H, "return", True, lambda c: "" if c is None else
                                       "<validationData><gueltigBis>%s</gueltigBis><token>%s</token></validationData>"
                                       % (c["de"], token_for(c))),
    (NS_H, "confirmValidation"): confirm(NS_H, ["ok", "released"]),
    ("urn:IVelsatoIntf-IVelsato", "GetValidationData"): lambda op, p: rpc(
        "urn:IVelsatoIntf-IVelsato", op, weltario(CARDS.get(next(iter(p.values()), "") or ""))),
}
for _op in ("login", "getCards", "getPersons"):
    OPS[("http://cards.example/cards_dt/if/portal/cards/cards01ws.dtx", _op)] = paycaso
for _op in ("getCardByIDRequest", "doPersonQueryRequest", "extendValidityRequest"):
    OPS[("http://unicard.velsato/v2", _op)] = unicard


class Handler(BaseHTTPRequestHandler):
    protocol_version = "HTTP/1.1"

    def log_message(self, *a):
        pass

    def send(self, code, body, ctype):
        data = body.encode("utf-8")
        self.send_response(code)
        self.send_header("Content-Type", ctype)
        self.send_header("Content-Length", str(len(data)))
        self.end_headers()
        self.wfile.write(data)

    def do_GET(self):
        url = urlparse(self.path)
        q = {k: v[0] for k, v in parse_qs(url.query).items()}
        if url.path == "/ixnetia/GetValidationData.php":
            card = CARDS.get(q.get("CardIdentifier", ""))
            res = {"Error": -3} if card is None else {"Card": {"Gueltigkeit": card["de"], "Zusatz": "",
                                                               "Bibnum": card["matnr"], "CardType": "STA"}}
            return self.send(200, json.dumps(res), "application/json")
        if url.path.startswith("/ucard/terminal/"):
            auth = self.headers.get("Authorization", "").split(" ")
            if len(auth) != 2 or auth[0] != "Bearer" or auth[1] not in SESSIONS:
                return self.send(401, json.dumps({"statusCode": 401, "messages": "unauthorized"}), "application/json")
            card = CARDS.get(url.path.rsplit("/", 1)[1])
            if card is None:
                return self.send(400, json.dumps({"statusCode": 400, "messages": "unknown card"}), "application/json")
            y, m = card["iso"].split("-")[:2]
            return self.send(200, json.dumps({"recordID": 1, "cardID": card["id"], "matriculationNumber": card["matnr"],
                                              "studyValidityDate": "%s/%s" % (m, y[2:]), "employee": "0",
                                              "libraryAccess": "1", "cardLayout": "STA"}), "application/json")
        self.send(404, "not found", "text/plain")

    def do_POST(self):
        body = self.rfile.read(int(self.headers.get("Content-Length", 0)))
        url = urlparse(self.path)
        q = {k: v[0] for k, v in parse_qs(url.query).items()}
        if url.path == "/oauth/token":
            tok = session(q.get("client_id"), q.get("client_secret")) if q.get("grant_type") == "client_credentials" else None
            if tok is None:
                return self.send(401, json.dumps({"error": "invalid_client"}), "application/json")
            return self.send(200, json.dumps({"access_token": tok, "token_type": "Bearer", "expires_in": 3600,
                                              "scope": q.get("scope", "")}), "application/json")
        if url.path.startswith("/ucard/terminal/validate/"):
            auth = self.headers.get("Authorization", "").split(" ")
            ok = len(auth) == 2 and auth[1] in SESSIONS and url.path.rsplit("/", 1)[1] in CARDS
            return self.send(200 if ok else 400, json.dumps({"success": 1 if ok else 0}), "application/json")
        try:
            op = ET.fromstring(body).find("{%s}Body" % SOAP)[0]
        except Exception:
            return self.send(400, "no SOAP request", "text/plain")
        ns, name = op.tag[1:].split("}") if op.tag.startswith("{") else ("", op.tag)
        params = {c.tag.split("}")[-1]: (c.text or "") for c in op}
        handler = OPS.get((ns, name))
        env = ('<?xml version="1.0" encoding="utf-8"?><soap:Envelope xmlns:soap="%s" '
               'xmlns:xsi="http://www.w3.org/2001/XMLSchema-instance" xmlns:xsd="http://www.w3.org/2001/XMLSchema">'
               '<soap:Body>%%s</soap:Body></soap:Envelope>' % SOAP)
        try:
            if handler is None:
                raise Fault("operation %s not served by the stand-in" % name)
            self.send(200, env % handler(name, params), "text/xml; charset=utf-8")
        except Fault as f:
            self.send(500, env % ("<soap:Fault><faultcode>soap:Server</faultcode><faultstring>%s</faultstring>"
                                  "</soap:Fault>" % esc(str(f))), "text/xml; charset=utf-8")


if __name__ == "__main__":
    load(sys.argv[2] if len(sys.argv) > 2 else os.path.join(HERE, "cards.csv"))
    load_logins(os.path.join(HERE, "logins.csv"))
    srv = ThreadingHTTPServer(("127.0.0.1", int(sys.argv[1]) if len(sys.argv) > 1 else 0), Handler)
    print(srv.server_address[1], flush=True)
    srv.serve_forever()
