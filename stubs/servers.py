#!/usr/bin/env python3
# Stand-in for the game's two servers, on loopback only:
#   update: the config-data endpoint GET /request.php that DataUpdater calls. A client whose dataversion
#           query parameter is behind --version gets the manifest JSON {"dataversion":N}; the request right
#           after that answer (the client, now current, downloading) gets the LZMA database bytes of --db.
#   login:  the endpoint /Archery/login that HttpNetWork calls (GET and POST); it answers with a JSON echo
#           of the method, the query parameters and the form fields it received.
# python3 stubs/servers.py update --port 8731 --version 101 --db PATH.db
# python3 stubs/servers.py login --port 8732
import argparse
import json
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import parse_qsl, urlsplit


class Handler(BaseHTTPRequestHandler):
    pending = False

    def reply(self, body, kind):
        self.send_response(200)
        self.send_header('Content-Type', kind)
        self.send_header('Content-Length', str(len(body)))
        self.send_header('Connection', 'close')
        self.end_headers()
        self.wfile.write(body)

    def answer(self, method):
        url = urlsplit(self.path)
        query = dict(parse_qsl(url.query))
        if args.server == 'update' and method == 'GET' and url.path == '/request.php':
            # Download and version check share one URL: the DB goes only to the request after a 'behind' answer.
            behind = int(query.get('dataversion', '0') or 0) < args.version
            if behind or not Handler.pending:
                Handler.pending = behind
                return self.reply(json.dumps({'dataversion': args.version}).encode(), 'application/json')
            Handler.pending = False
            with open(args.db, 'rb') as f:
                return self.reply(f.read(), 'application/octet-stream')
        if args.server == 'login' and url.path == '/Archery/login':
            body = self.rfile.read(int(self.headers.get('Content-Length') or 0)).decode('utf-8', 'replace')
            reply = {'method': method, 'query': query, 'form': dict(parse_qsl(body))}
            return self.reply(json.dumps(reply).encode(), 'application/json')
        self.send_error(404)

    def do_GET(self):
        self.answer('GET')

    def do_POST(self):
        self.answer('POST')


parser = argparse.ArgumentParser(description='Loopback stand-ins for the game servers.')
parser.add_argument('server', choices=['update', 'login'])
parser.add_argument('--port', type=int, required=True)
parser.add_argument('--version', type=int, default=101, help='update: the server data version')
parser.add_argument('--db', help='update: the LZMA database file served to current clients')
args = parser.parse_args()
if args.server == 'update' and not args.db:
    parser.error('update needs --db')
server = ThreadingHTTPServer(('127.0.0.1', args.port), Handler)
print('%s server ready on http://127.0.0.1:%d' % (args.server, server.server_port), flush=True)
server.serve_forever()
