#!/usr/bin/env python3
"""Stand-in for the pack server behind http://www.packsite.example/FreewarePacks/latest_version.php.

Serves the program's two calls on 127.0.0.1 from a pack data file; the program reaches it through
the http_proxy setting, so the request line holds the absolute URL.
Usage: packserver.py PORT [DATAFILE]   (default data file: packs.txt beside this file)
"""
import os
import sys
from http.server import BaseHTTPRequestHandler, HTTPServer
from urllib.parse import parse_qs, urlsplit

DATA = sys.argv[2] if len(sys.argv) > 2 else os.path.join(os.path.dirname(os.path.abspath(__file__)), "packs.txt")


class Handler(BaseHTTPRequestHandler):
    def do_GET(self):
        url = urlsplit(self.path)
        query = parse_qs(url.query)
        with open(DATA, encoding="utf-8") as f:
            lines = [line.rstrip("\r\n") for line in f if line.strip()]
        packs = [line.split("|") for line in lines if line.count("|") >= 4]
        if not url.path.endswith("/latest_version.php"):
            body = None
        elif query.get("list_pack_types") == ["1"]:
            body = "|".join(dict.fromkeys(p[5] for p in packs if len(p) > 5))
        elif query.get("pack") == ["list"] and query.get("data_version") == ["1"]:
            body = "\n".join(lines)
        else:
            body = None
        if body is None:
            self.send_error(404)
            return
        data = body.encode("utf-8")
        self.send_response(200)
        self.send_header("Content-Type", "text/plain; charset=utf-8")
        self.send_header("Content-Length", str(len(data)))
        self.end_headers()
        self.wfile.write(data)


HTTPServer(("127.0.0.1", int(sys.argv[1])), Handler).serve_forever()
