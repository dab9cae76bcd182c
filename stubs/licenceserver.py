#!/usr/bin/env python3
"""Local replacement of Science Virtual Lab's licence server (the server ApiClient posts to).

The real licence server cannot be had, and the licence check stays in force: this replacement ALWAYS refuses.
Every call (short key check, online purchase, periodic check of a purchase, and anything else) is answered
{"success": false, "message": "..."}; it never makes, stores or returns a key.
Calls (ApiClient in src/Controls/ApiClient.cs): POST /v1/licenses/pin, /v1/licenses/purchase,
/v1/licenses/check, with form fields. Python 3 standard library only.

Start:  python3 stubs/licenceserver.py [PORT]      (or LICENSESERVER_PORT=PORT; default 8766; 0 = any free port)
It listens on 127.0.0.1 and prints "Licence server listening on http://127.0.0.1:PORT" once ready.
The program finds it through its setting license_server_url = http://127.0.0.1:PORT (plab settings JSON).
"""
import json
import os
import sys
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer

REFUSALS = {
    "/v1/licenses/pin": "This key cannot be checked: no licence server is available, so no key is accepted.",
    "/v1/licenses/purchase": "Online purchase is not available: no licence server is available.",
    "/v1/licenses/check": "No purchase was found for this key.",
}


class Handler(BaseHTTPRequestHandler):
    protocol_version = "HTTP/1.1"

    def refuse(self):
        self.rfile.read(int(self.headers.get("Content-Length") or 0))
        message = REFUSALS.get(self.path.split("?")[0].rstrip("/"), "The licence server refuses this call.")
        body = json.dumps({"success": False, "message": message}).encode("utf-8")
        self.send_response(200)
        self.send_header("Content-Type", "application/json; charset=utf-8")
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        self.wfile.write(body)

    do_POST = refuse
    do_GET = refuse


def main():
    port = int(sys.argv[1] if len(sys.argv) > 1 else os.environ.get("LICENSESERVER_PORT", "8766"))
    server = ThreadingHTTPServer(("127.0.0.1", port), Handler)
    print("Licence server listening on http://127.0.0.1:%d" % server.server_address[1], flush=True)
    try:
        server.serve_forever()
    except KeyboardInterrupt:
        pass


if __name__ == "__main__":
    main()
