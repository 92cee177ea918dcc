#!/usr/bin/env python3
# Stand-in for the SMTP server the Workflow Console (-silent) and other e-mail senders use: a local
# mail sink that accepts every message and records it, one file per message (<n>.eml) in a folder.
# Usage: python3 stubs/MailSink/mailsink.py [--port 2525] [--dir logs/mailsink]
import argparse
import os
import socketserver


class SmtpHandler(socketserver.StreamRequestHandler):
    def reply(self, line):
        self.wfile.write((line + "\r\n").encode())

    def handle(self):
        self.reply("220 localhost mail sink")
        rcpt, sender = [], ""
        while True:
            line = self.rfile.readline().decode("utf-8", "replace").rstrip("\r\n")
            if not line:
                return
            cmd = line[:4].upper()
            if cmd in ("HELO", "EHLO"):
                self.reply("250 localhost")
            elif cmd == "MAIL":
                sender, rcpt = line[10:].strip(), []
                self.reply("250 OK")
            elif cmd == "RCPT":
                rcpt.append(line[8:].strip())
                self.reply("250 OK")
            elif cmd == "DATA":
                self.reply("354 End data with <CR><LF>.<CR><LF>")
                body = []
                while True:
                    data = self.rfile.readline().decode("utf-8", "replace")
                    if data.rstrip("\r\n") == "." or not data:
                        break
                    body.append(data[1:] if data.startswith("..") else data)
                self.server.save(sender, rcpt, "".join(body))
                self.reply("250 OK: queued")
            elif cmd == "QUIT":
                self.reply("221 Bye")
                return
            else:
                self.reply("250 OK")


class MailSink(socketserver.ThreadingTCPServer):
    allow_reuse_address = True

    def __init__(self, port, folder):
        super().__init__(("127.0.0.1", port), SmtpHandler)
        self.folder = folder
        os.makedirs(folder, exist_ok=True)

    def save(self, sender, rcpt, message):
        n = len([f for f in os.listdir(self.folder) if f.endswith(".eml")]) + 1
        path = os.path.join(self.folder, "%d.eml" % n)
        with open(path, "w") as f:
            f.write("X-Sink-From: %s\nX-Sink-To: %s\n%s" % (sender, ", ".join(rcpt), message))
        print("mail from %s to %s saved as %s" % (sender, ", ".join(rcpt), path), flush=True)


if __name__ == "__main__":
    ap = argparse.ArgumentParser()
    ap.add_argument("--port", type=int, default=2525)
    ap.add_argument("--dir", default="logs/mailsink")
    args = ap.parse_args()
    MailSink(args.port, args.dir).serve_forever()
