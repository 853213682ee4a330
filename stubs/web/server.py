#!/usr/bin/env python3
"""STAND-IN for the product's web server, which the deployment worker reaches over HTTPS.

Serves on https://localhost:<port> with the certificate in <data>/cert.pem. Each POST body is
recorded as one JSON line {"path", "body"} in <data>/posts.jsonl (and printed); GET serves the
files under <data>/files (the installer zip). Usage: server.py <data dir> <port>
"""
import http.server
import json
import os
import ssl
import sys

data, port = sys.argv[1], int(sys.argv[2])


class Handler(http.server.SimpleHTTPRequestHandler):
    def __init__(self, *args, **kwargs):
        super().__init__(*args, directory=os.path.join(data, 'files'), **kwargs)

    def do_POST(self):
        body = self.rfile.read(int(self.headers.get('Content-Length', 0))).decode('utf-8')
        record = json.dumps({'path': self.path, 'body': body})
        with open(os.path.join(data, 'posts.jsonl'), 'a') as posts:
            posts.write(record + '\n')
        print('POST ' + record, flush=True)
        reply = b'{"status":"success"}'
        self.send_response(200)
        self.send_header('Content-Type', 'application/json')
        self.send_header('Content-Length', str(len(reply)))
        self.end_headers()
        self.wfile.write(reply)


context = ssl.SSLContext(ssl.PROTOCOL_TLS_SERVER)
context.load_cert_chain(os.path.join(data, 'cert.pem'), os.path.join(data, 'key.pem'))
server = http.server.ThreadingHTTPServer(('localhost', port), Handler)
server.socket = context.wrap_socket(server.socket, server_side=True)
print('web stand-in on https://localhost:%d, data in %s' % (port, data), flush=True)
server.serve_forever()
