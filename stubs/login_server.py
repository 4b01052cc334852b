#!/usr/bin/env python3
"""Stand-in for the sign-in and licence server, which is not rebuilt here.

A plain HTTP server on 127.0.0.1 (port from the first argument, else 8765, as src/App.config
names). It reads each JSON login request and refuses it with errorCode NO_LICENSE, since a
licence server's stand-in never grants a licence; it acknowledges logout.
Start: python3 stubs/login_server.py [port]
"""
import json
import sys
from http.server import BaseHTTPRequestHandler, HTTPServer


class Handler(BaseHTTPRequestHandler):
    def do_POST(self):
        body = json.loads(self.rfile.read(int(self.headers.get("Content-Length", 0))) or b"{}")
        if self.path == "/login":
            reply = {"ok": False, "errorCode": "NO_LICENSE", "remainingCount": 0,
                     "message": "no licence for " + str(body.get("phone"))}
        elif self.path == "/logout":
            reply = {"ok": True}
        else:
            self.send_error(404)
            return
        data = json.dumps(reply).encode()
        self.send_response(200)
        self.send_header("Content-Type", "application/json")
        self.send_header("Content-Length", str(len(data)))
        self.end_headers()
        self.wfile.write(data)


HTTPServer(("127.0.0.1", int(sys.argv[1]) if len(sys.argv) > 1 else 8765), Handler).serve_forever()
