#!/usr/bin/env python3
"""Stand-in for the xlisp.py relay that the pages connect to: a small replacement written from the
NetworkIt stand-in's calls, not the real server. Python 3 standard library only.

    python3 xlisp.py [port]        (default 8000, all interfaces)

Each client sends its user as its first line, then one message a line; every message is passed on
to each other connection of the same user, never back to the sender and never to another user.
A line typed here, "<user> <name> [key=value ...]", is sent as a message from the relay itself
to every client of that user. Connections and messages are logged on standard output.
"""
import socketserver
import sys
import threading
from urllib.parse import quote

clients = {}  # handler -> user
lock = threading.Lock()


def log(text):
    print(text, flush=True)


def send(user, line, sender=None):
    with lock:
        for client, client_user in clients.items():
            if client_user == user and client is not sender:
                try:
                    client.wfile.write((line + "\n").encode("utf-8"))
                except OSError:
                    pass


class Relay(socketserver.StreamRequestHandler):
    def handle(self):
        where = "%s:%d" % self.client_address[:2]
        user = self.rfile.readline().decode("utf-8", "replace").strip()
        if not user:
            return
        with lock:
            clients[self] = user
        log("%s connected as %s" % (where, user))
        try:
            for raw in self.rfile:
                line = raw.decode("utf-8", "replace").strip()
                if line:
                    log("%s (%s): %s" % (user, where, line))
                    send(user, line, self)
        except OSError:
            pass
        finally:
            with lock:
                del clients[self]
            log("%s (%s) disconnected" % (user, where))


def command(text):
    """Turns '<user> <name> [key=value ...]' into (user, line), or None where it cannot be used."""
    parts = text.split()
    if len(parts) < 2 or any("=" not in part or part.startswith("=") for part in parts[2:]):
        return None
    fields = [quote(key, safe="") + "=" + quote(value, safe="")
              for key, value in (part.split("=", 1) for part in parts[2:])]
    return parts[0], " ".join([quote(parts[1], safe="")] + fields)


def read_commands():
    for text in sys.stdin:
        found = command(text)
        if found is None:
            if text.strip():
                log("ignored, not '<user> <name> [key=value ...]': " + text.strip())
            continue
        log("relay to %s: %s" % found)
        send(*found)


class Server(socketserver.ThreadingTCPServer):
    allow_reuse_address = True
    daemon_threads = True


if __name__ == "__main__":
    port = int(sys.argv[1]) if len(sys.argv) > 1 else 8000
    with Server(("", port), Relay) as server:
        log("relay listening on port %d" % port)
        threading.Thread(target=read_commands, daemon=True).start()
        try:
            server.serve_forever()
        except KeyboardInterrupt:
            pass
