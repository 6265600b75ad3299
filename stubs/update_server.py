#!/usr/bin/env python3
"""Stand-in for the update server and the reporting server (neither can be had here).

Serves, on loopback only, the files found in FOLDER (the version file version.txt and the
extensions list collect/AllExtensions.txt, written there by whoever runs it), ignoring the query
string. Every POST to the reporting path (/report) is recorded: printed and appended to
FOLDER/reports.log, which is itself served, so GET /reports.log lists what arrived.

    python3 stubs/update_server.py FOLDER [PORT]     (PORT defaults to 8901)
"""
import datetime
import os
import sys
import urllib.parse
from http.server import SimpleHTTPRequestHandler, ThreadingHTTPServer

REPORT_PATH = "/report"


class Handler(SimpleHTTPRequestHandler):
    def do_POST(self):
        if urllib.parse.urlsplit(self.path).path != REPORT_PATH:
            self.send_error(404)
            return
        length = int(self.headers.get("Content-Length") or 0)
        fields = urllib.parse.parse_qsl(self.rfile.read(length).decode("utf-8"), keep_blank_values=True)
        line = datetime.datetime.now().isoformat(timespec="seconds") + " " + \
            " ".join("%s=%s" % (k, v.replace("\n", "\\n")) for k, v in fields)
        print(line, flush=True)
        with open(os.path.join(self.directory, "reports.log"), "a", encoding="utf-8") as log:
            log.write(line + "\n")
        self.send_response(200)
        self.send_header("Content-Length", "2")
        self.end_headers()
        self.wfile.write(b"OK")


def main():
    if len(sys.argv) not in (2, 3):
        sys.exit(__doc__)
    folder = os.path.abspath(sys.argv[1])
    port = int(sys.argv[2]) if len(sys.argv) == 3 else 8901
    server = ThreadingHTTPServer(("127.0.0.1", port), lambda *a: Handler(*a, directory=folder))
    print("serving %s on http://127.0.0.1:%d" % (folder, port), flush=True)
    server.serve_forever()


if __name__ == "__main__":
    main()
