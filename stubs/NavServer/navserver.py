#!/usr/bin/env python3
# Stand-in for the Dynamics NAV server behind the Dynamic Mobile client (006): the mobile web
# service that lists companies and applications, serves the application definition
# (SampleApp.xml) and runs the sample application's logic on each form submission.
# Usage: navserver.py PORT [--service NAME] [--user NAME --password PASSWORD]
# Listens on 127.0.0.1 only. Paths are /SERVICE/WS/... as ServerConnection.cs describes.
import argparse, base64, copy, datetime, os, threading
import xml.etree.ElementTree as ET
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import urlsplit, parse_qs, unquote

XSI = 'http://www.w3.org/2001/XMLSchema-instance'
XSD = 'http://www.w3.org/2001/XMLSchema'
TYPE = '{%s}type' % XSI
ET.register_namespace('xsi', XSI)
COMPANIES = ['CRONUS AG', 'Demo GmbH']
APP = os.path.join(os.path.dirname(os.path.abspath(__file__)), 'SampleApp.xml')
PAGE = 5
LOCK = threading.Lock()
SESSIONS = {}  # (company, device) -> session
ITEMS = {}     # company -> list of items


def items(company):
    if company not in ITEMS:
        ITEMS[company] = [{'NO': 'ART-%d' % n, 'NAME': 'Artikel %d' % n, 'QTY': float(n % 7 * 5)}
                          for n in range(1001, 1024)]
    return ITEMS[company]


def value(xsd_type, text):
    v = ET.Element('Value', {TYPE: xsd_type})
    v.text = text
    return v


def text_of(v):
    return '' if v is None else (v.get('Value') if v.get(TYPE) == 'NumericUpDownData' else v.text) or ''


def qty_value(q):
    return ET.Element('Value', {TYPE: 'NumericUpDownData', 'Value': '%g' % q, 'DecimalPlaces': '2',
                                'Minimum': '-9999', 'Maximum': '9999'})


def blank_card():
    card = {k: value('xsd:string', v) for k, v in (('NO', ''), ('NAME', ''), ('UNIT', 'STK'), ('LOC', 'BLAU'), ('EAN', ''), ('PIN', ''))}
    card.update(QTY=qty_value(0), BLOCKED=value('xsd:boolean', 'false'),
                DATE=value('xsd:dateTime', datetime.date.today().isoformat() + 'T00:00:00'))
    return card


def field(parent, fid, v, source='Empty'):
    f = ET.SubElement(parent, 'Field', {'Id': fid, 'ValueSource': source})
    f.append(copy.deepcopy(v))


class Session:
    def __init__(self, company, device, user):
        self.company, self.device, self.user = company, device, user
        self.form, self.seq, self.page, self.lookup, self.pending = 'MENU', 0, 0, False, None
        self.card, self.sources = blank_card(), {}
        self.position = ''

    def item(self, no):
        return next((i for i in items(self.company) if i['NO'] == no), None)

    def fill_card(self, item):
        self.card['NO'] = value('xsd:string', item['NO'])
        self.card['NAME'] = value('xsd:string', item['NAME'])
        self.card['QTY'] = qty_value(item['QTY'])

    def handle(self, req):
        reason, control = req.get('SentByCommand', 'None'), req.get('SentByControl') or ''
        form = req.get('Id') or self.form
        msg = err = confirm = None
        sent = {f.get('Id'): f.find('Value') for f in req.iter('Field') if f.find('Value') is not None}
        if reason == 'LogOff':
            self.__init__(self.company, self.device, self.user)
            return self.answer()
        if reason == 'Back':
            self.form = 'CARD' if form == 'LIST' and self.lookup else 'MENU'
            self.lookup = False
        elif reason == 'Refresh' or reason == 'None':
            self.form = form
        elif form == 'MENU' and reason == 'Submit':
            if control in ('CARD', 'LIST'):
                self.form, self.lookup, self.page = control, False, 0
            else:
                err = 'Unbekannte Auswahl %s.' % control
        elif form == 'CARD':
            old_no = text_of(self.card.get('NO'))
            self.card.update(sent)
            self.sources = {}
            no = text_of(self.card.get('NO'))
            if 'NO' in sent and no != old_no and self.item(no):
                self.fill_card(self.item(no))
            if reason == 'AssistEdit' and control == 'NO':
                self.form, self.lookup = 'LIST', True
                keys = [i['NO'] for i in items(self.company)]
                self.page = keys.index(no) // PAGE if no in keys else 0
                self.position = no
            elif reason == 'Submit' and control == 'DELETE':
                if self.item(no) is None:
                    err = 'Artikel %s nicht gefunden.' % no
                else:
                    self.pending, confirm = no, 'Artikel %s löschen?' % no
            elif reason in ('Submit', 'Validate'):
                qty = float(text_of(self.card.get('QTY')) or 0)
                if not text_of(self.card.get('NAME')).strip():
                    err = 'Beschreibung darf nicht leer sein.'
                elif qty < 0:
                    err = 'Menge darf nicht negativ sein.'
                elif control == 'SAVE':
                    if not no:
                        err = 'Nr. fehlt.'
                    else:
                        it = self.item(no)
                        if it is None:
                            it = {'NO': no}
                            items(self.company).append(it)
                        it.update({'NAME': text_of(self.card.get('NAME')), 'QTY': qty})
                        msg = 'Artikel %s gespeichert.' % no
            elif reason == 'ConfirmOk' and self.pending:
                items(self.company).remove(self.item(self.pending))
                msg, self.card, self.pending = 'Artikel %s gelöscht.' % self.pending, blank_card(), None
            elif reason == 'ConfirmCancel':
                self.pending = None
        elif form == 'LIST':
            count = (len(items(self.company)) + PAGE - 1) // PAGE
            turn = {'FirstPage': 0, 'PreviousPage': self.page - 1, 'NextPage': self.page + 1, 'LastPage': count - 1}
            if reason in turn:
                self.page = max(0, min(count - 1, turn[reason]))
            elif reason == 'LookupOk' and self.lookup:
                it = self.item(req.get('Position') or '')
                if it is None:
                    err = 'Keine Zeile gewählt.'
                else:
                    self.fill_card(it)
                    self.sources = {'NO': 'LookupReturnValue'}
                    self.form, self.lookup = 'CARD', False
            elif reason == 'LookupCancel':
                self.form, self.lookup = 'CARD' if self.lookup else 'MENU', False
            elif reason == 'Submit' or reason == 'Validate':
                it = self.item(req.get('Position') or '')
                if it is not None:
                    self.fill_card(it)
                    self.form = 'CARD'
        return self.answer(msg, err, confirm)

    def answer(self, msg=None, err=None, confirm=None):
        self.seq += 1
        root = ET.Element('FormData', {'xmlns:xsd': XSD, 'ApplicationCode': 'LAGER', 'Id': self.form,
                                       'SequenceId': str(self.seq), 'Navigation': 'None'})
        for tag, text in (('MessageText', msg), ('ErrorText', err), ('ConfirmText', confirm)):
            if text:
                ET.SubElement(root, tag).text = text
        record = ET.SubElement(root, 'Record')
        fields = ET.SubElement(record, 'Fields')
        table = ET.SubElement(root, 'Table')
        if self.form == 'MENU':
            field(fields, 'USER', value('xsd:string', 'Benutzer %s, Gerät %s' % (self.user, self.device)))
        elif self.form == 'CARD':
            root.set('Position', text_of(self.card.get('NO')))
            for fid, v in self.card.items():
                field(fields, fid, v, self.sources.get(fid, 'Empty'))
        elif self.form == 'LIST':
            rows_all = items(self.company)
            count = max(1, (len(rows_all) + PAGE - 1) // PAGE)
            self.page = min(self.page, count - 1)
            page = rows_all[self.page * PAGE:(self.page + 1) * PAGE]
            position = self.position if any(i['NO'] == self.position for i in page) else (page[0]['NO'] if page else '')
            nav = (1 if self.page > 0 else 0) + (2 if self.page < count - 1 else 0)
            root.set('Navigation', ['None', 'Previous', 'Next', 'Both'][nav])
            root.set('Position', position)
            root.set('LookupMode', 'true' if self.lookup else 'false')
            if self.lookup:
                root.set('LookupForControl', 'NO')
            table.attrib.update({'Position': position, 'Page': str(self.page), 'MaxPage': str(count),
                                 'LookupMode': 'true' if self.lookup else 'false'})
            rows = ET.SubElement(table, 'Rows')
            for it in page:
                row_fields = ET.SubElement(ET.SubElement(rows, 'Row', {'Position': it['NO']}), 'Fields')
                field(row_fields, 'NO', value('xsd:string', it['NO']))
                field(row_fields, 'NAME', value('xsd:string', it['NAME']))
                field(row_fields, 'QTY', value('xsd:decimal', '%g' % it['QTY']))
        return root


class Handler(BaseHTTPRequestHandler):
    def send(self, status, root, extra=None):
        body = ET.tostring(root, encoding='utf-8')
        self.send_response(status)
        self.send_header('Content-Type', 'text/xml; charset=utf-8')
        self.send_header('Content-Length', str(len(body)))
        for k, v in (extra or {}).items():
            self.send_header(k, v)
        self.end_headers()
        self.wfile.write(body)

    def fail(self, status, message):
        extra = {'WWW-Authenticate': 'Basic realm="%s"' % ARGS.service} if status == 401 else None
        self.send(status, ET.Element('NavException', {'Message': message}), extra)

    def user(self):
        auth = self.headers.get('Authorization', '')
        if not auth.startswith('Basic '):
            return None
        name, _, password = base64.b64decode(auth[6:]).decode('utf-8', 'replace').partition(':')
        name = name.split('\\')[-1]
        if not name or (ARGS.user and (name != ARGS.user or password != ARGS.password)):
            return None
        return name

    def do_GET(self):
        self.route(None)

    def do_POST(self):
        self.route(self.rfile.read(int(self.headers.get('Content-Length', 0))))

    def route(self, body):
        url = urlsplit(self.path)
        query = {k: v[0] for k, v in parse_qs(url.query, keep_blank_values=True).items()}
        parts = [unquote(p) for p in url.path.strip('/').split('/')]
        if len(parts) < 3 or parts[0] != ARGS.service or parts[1] != 'WS':
            return self.fail(404, 'Service %s nicht gefunden.' % '/'.join(parts[:1]))
        parts = parts[2:]
        if parts == ['Config']:
            if query.get('name'):
                return self.fail(404, 'Konfiguration %s nicht gefunden.' % query['name'])
            return self.send(200, self.config(query.get('device', '')))
        user = self.user()
        if user is None:
            return self.fail(401, 'Anmeldung fehlgeschlagen.')
        if parts == ['Companies']:
            root = ET.Element('Companies')
            for c in COMPANIES:
                ET.SubElement(root, 'Company').text = c
            return self.send(200, root)
        if len(parts) != 2 or parts[0] not in COMPANIES:
            return self.fail(500, 'Mandant %s existiert nicht.' % parts[0])
        company, what = parts
        if what == 'Applications':
            root = ET.Element('Applications')
            ET.SubElement(root, 'Application').text = ET.parse(APP).getroot().get('ApplicationCode')
            return self.send(200, root)
        if what == 'Application':
            return self.send(200, ET.parse(APP).getroot())
        if what == 'FormData' and body is not None:
            try:
                req = ET.fromstring(body)
            except ET.ParseError as e:
                return self.fail(500, 'Formulardaten ungültig: %s' % e)
            with LOCK:
                key = (company, query.get('device', ''))
                session = SESSIONS.setdefault(key, Session(company, key[1], user))
                return self.send(200, session.handle(req))
        return self.fail(404, 'Unbekannte Anfrage %s.' % self.path)

    def config(self, device):
        host, _, port = self.headers.get('Host', '127.0.0.1').partition(':')
        root = ET.Element('Settings')
        for tag, text in (('ServerIPAddress', host), ('ServerPort', port or str(ARGS.port)), ('Protocol', 'Http'),
                          ('ServiceName', ARGS.service), ('CredentialsUserName', ARGS.user or device or 'MOBILE'),
                          ('CredentialsPassword', ARGS.password or ''), ('CompanyName', COMPANIES[0]),
                          ('DeviceId', device)):
            ET.SubElement(root, tag).text = text
        return root

    def log_message(self, fmt, *args):
        if ARGS.verbose:
            BaseHTTPRequestHandler.log_message(self, fmt, *args)


if __name__ == '__main__':
    p = argparse.ArgumentParser(description='NAV server stand-in for the Dynamic Mobile client')
    p.add_argument('port', type=int)
    p.add_argument('--service', default='DynamicsNAV')
    p.add_argument('--user')
    p.add_argument('--password', default='')
    p.add_argument('--verbose', action='store_true')
    ARGS = p.parse_args()
    server = ThreadingHTTPServer(('127.0.0.1', ARGS.port), Handler)
    print('NAV server stand-in on http://127.0.0.1:%d/%s/WS/' % (ARGS.port, ARGS.service), flush=True)
    try:
        server.serve_forever()
    except KeyboardInterrupt:
        pass
