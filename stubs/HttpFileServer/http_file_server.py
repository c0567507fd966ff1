# Stand-in for the web server that Briradex.DynamicRetail.HTTP uploads files to (PUT) and
# downloads them from (GET), with Basic authentication. Listens on 127.0.0.1 only and serves one
# folder; stops after SECONDS if given. Prints the port it listens on.
# Usage: python3 http_file_server.py FOLDER USER PASSWORD [PORT] [SECONDS]   (PORT 0 picks a free one)
import base64, os, sys, threading
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer

folder, user, password = sys.argv[1:4]
port = int(sys.argv[4]) if len(sys.argv) > 4 else 8080
expected = "Basic " + base64.b64encode((user + ":" + password).encode()).decode()

class Handler(BaseHTTPRequestHandler):
    def path_or_answer(self):
        if self.headers.get("Authorization") != expected:
            self.answer(401, b"Anmeldung erforderlich\n", {"WWW-Authenticate": 'Basic realm="Dynamic Retail"'})
            return None
        name = os.path.normpath(self.path.split("?")[0].lstrip("/"))
        if name.startswith("..") or os.path.isabs(name):
            self.answer(403, b"Verboten\n")
            return None
        return os.path.join(folder, name)

    def answer(self, status, body, headers={}):
        self.send_response(status)
        for key, value in headers.items():
            self.send_header(key, value)
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        self.wfile.write(body)

    def do_GET(self):
        path = self.path_or_answer()
        if path is None:
            return
        if not os.path.isfile(path):
            self.answer(404, b"Datei nicht gefunden\n")
            return
        with open(path, "rb") as f:
            self.answer(200, f.read(), {"Content-Type": "application/octet-stream"})

    def do_PUT(self):
        data = self.rfile.read(int(self.headers.get("Content-Length", 0)))
        path = self.path_or_answer()
        if path is None:
            return
        os.makedirs(os.path.dirname(path), exist_ok=True)
        with open(path, "wb") as f:
            f.write(data)
        self.answer(201, b"Gespeichert\n")

server = ThreadingHTTPServer(("127.0.0.1", port), Handler)
if len(sys.argv) > 5:
    threading.Timer(int(sys.argv[5]), os._exit, (0,)).start()
print(server.server_address[1], flush=True)
server.serve_forever()
