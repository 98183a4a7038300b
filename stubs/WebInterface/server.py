#!/usr/bin/env python3
"""Stand-in for the maker's web interface (the server under the setting QuanoRexBaseUrl, and the support
script that SupportEmail posts to), on this machine only:
  POST /webif/listctechapplications.php  id=<id|ALL>&type=<type|ALL>&chk=..  -> <reply><application ..>..</reply> from applications.xml
  POST /webif/status.php                 -> <reply><status>OK</status></reply>
  POST /counters/<id>                    -> counts the call in received/counters.json
  POST /webif/SendEmail.php              multipart support message -> kept in received/<time>/, answers <reply><status>OK</status></reply>
  GET  /downloads/<file>                 -> the installer stand-ins in downloads/
  GET  anything else                     -> a small page (info, FAQ and voice pages)
Usage: python3 server.py [port ...]   (default 8080; binds 127.0.0.1 and ::1 only)"""
import html, json, os, re, socket, sys, threading, time, urllib.parse
import xml.etree.ElementTree as ET
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer

HERE = os.path.dirname(os.path.abspath(__file__))
RECEIVED = os.path.join(HERE, "received")
LOCK = threading.Lock()


def applications(form, base):
    """The entries of applications.xml for the id, or for the type when id is ALL."""
    app_id, app_type = form.get("id", "ALL"), form.get("type", "ALL")
    reply = ET.Element("reply")
    for app in ET.parse(os.path.join(HERE, "applications.xml")).getroot().findall("application"):
        if (app_id != "ALL" and app.get("id") != app_id) or (app_id == "ALL" and app_type != "ALL" and app.findtext("type") != app_type):
            continue
        for child in app:
            child.text = (child.text or "").replace("{base}", base)
        reply.append(app)
    return ET.tostring(reply, encoding="ISO-8859-1")


def multipart(body, content_type):
    """Splits a multipart/form-data body into (name, filename, data) as PHP does: every boundary line, also a closing
    one followed by more parts, starts a new part."""
    boundary = re.search(r'boundary="?([^";]+)', content_type).group(1).encode()
    parts = []
    for piece in body.split(b"--" + boundary)[1:]:
        if piece.startswith(b"--"):
            piece = piece[2:]
        head, sep, data = piece[2:].partition(b"\r\n\r\n")
        if not sep:
            continue
        name = re.search(rb'name="([^"]*)"', head)
        filename = re.search(rb'filename="([^"]*)"', head)
        parts.append((name.group(1).decode() if name else "", filename.group(1).decode("utf-8", "replace") if filename else None,
                      data[:-2] if data.endswith(b"\r\n") else data))
    return parts


def keep_message(parts):
    folder = os.path.join(RECEIVED, time.strftime("%Y%m%d-%H%M%S-") + str(time.time_ns() % 1000000))
    os.makedirs(folder)
    with open(os.path.join(folder, "message.txt"), "w", encoding="utf-8") as f:
        for name, filename, data in parts:
            if filename is None:
                f.write("%s: %s\n" % (name, data.decode("utf-8", "replace")))
            elif filename or data:
                safe = re.sub(r"[^\w.-]", "_", os.path.basename(filename.replace("\\", "/"))) or "file"
                with open(os.path.join(folder, name + "-" + safe), "wb") as out:
                    out.write(data)
                f.write("%s: file %s, %d bytes\n" % (name, filename, len(data)))
    return folder


def count(counter):
    with LOCK:
        os.makedirs(RECEIVED, exist_ok=True)
        path = os.path.join(RECEIVED, "counters.json")
        counts = json.load(open(path)) if os.path.exists(path) else {}
        counts[counter] = counts.get(counter, 0) + 1
        json.dump(counts, open(path, "w"), indent=1)


class Handler(BaseHTTPRequestHandler):
    protocol_version = "HTTP/1.1"  # answers "Expect: 100-continue" at once

    def answer(self, body, content_type="text/xml; charset=ISO-8859-1", code=200):
        self.send_response(code)
        self.send_header("Content-Type", content_type)
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        self.wfile.write(body)

    def do_POST(self):
        path = urllib.parse.unquote(re.sub("/+", "/", urllib.parse.urlsplit(self.path).path))
        body = self.rfile.read(int(self.headers.get("Content-Length") or 0))
        status = b"<reply><status>OK</status></reply>"
        if path == "/webif/listctechapplications.php":
            form = dict(p.split("=", 1) for p in body.decode("ISO-8859-1").split("&") if "=" in p)
            self.answer(applications(form, "http://%s" % self.headers.get("Host", "localhost:8080")))
        elif path == "/webif/status.php":
            self.answer(status)
        elif path.startswith("/counters/"):
            count(path[len("/counters/"):])
            self.answer(b"OK", "text/plain")
        elif path == "/webif/SendEmail.php":
            parts = multipart(body, self.headers.get("Content-Type", ""))
            ok = any(name == "email" for name, _, _ in parts)
            if ok:
                self.log_message("support message kept in %s", keep_message(parts))
            self.answer(status if ok else b"<reply><status>ERROR</status></reply>")
        else:
            self.answer(b"not found", "text/plain", 404)

    def do_GET(self):
        path = urllib.parse.unquote(re.sub("/+", "/", urllib.parse.urlsplit(self.path).path))
        file = os.path.join(HERE, "downloads", os.path.basename(path))
        if path.startswith("/downloads/") and os.path.isfile(file):
            self.answer(open(file, "rb").read(), "application/octet-stream")
        else:
            page = "<html><body><p>Stand-in page for %s</p></body></html>" % html.escape(path)
            self.answer(page.encode(), "text/html; charset=utf-8")


class Server6(ThreadingHTTPServer):
    address_family = socket.AF_INET6


if __name__ == "__main__":
    servers = []
    for port in [int(p) for p in sys.argv[1:]] or [8080]:
        servers.append(ThreadingHTTPServer(("127.0.0.1", port), Handler))
        try:
            servers.append(Server6(("::1", port), Handler))
        except OSError:
            pass
        print("Web interface stand-in on http://localhost:%d" % port, flush=True)
    for s in servers[1:]:
        threading.Thread(target=s.serve_forever, daemon=True).start()
    servers[0].serve_forever()
