#!/usr/bin/env python3
"""Stand-in for SQL Server, which no registry here serves: it speaks as much TDS 7.4 as Mono's
SqlClient uses, on 127.0.0.1, and runs each statement that it receives on one in-memory SQLite
database, loaded at start from the .sql files it is given.  Usage: tds.py PORT FILE.sql..."""
import re, socketserver, sqlite3, struct, sys, threading

db = sqlite3.connect(":memory:", check_same_thread=False)
lock = threading.Lock()
COLLATION = bytes([9, 4, 0xD0, 0, 0x34])  # SQL_Latin1_General_CP1_CI_AS


def ucs2(s):
    return s.encode("utf-16-le")


def b_varchar(s):
    return bytes([len(s)]) + ucs2(s)


def token(kind, body):
    return struct.pack("<BH", kind, len(body)) + body


def envchange(kind, new, old=b""):
    return token(0xE3, bytes([kind, len(new)]) + new + bytes([len(old)]) + old)


def done(status=0x10, count=0):
    return struct.pack("<BHHQ", 0xFD, status, 0, count)


def run(sql, params={}):
    # T-SQL joins strings with +, SQLite with ||
    sql = re.sub(r"'\s*\+|\+\s*'", lambda m: m.group().replace("+", "||"), sql)
    with lock:
        try:
            cur = db.execute(sql, params)
            rows = cur.fetchall()
        except sqlite3.Error as e:
            msg = str(e)
            body = struct.pack("<IBBH", 50000, 1, 16, len(msg)) + ucs2(msg) + b_varchar("tds.py") + b_varchar("")
            return token(0xAA, body + struct.pack("<I", 1)) + done(0x02)
    if not cur.description:
        return done(count=max(cur.rowcount, 0))
    out = struct.pack("<BH", 0x81, len(cur.description))
    for column in cur.description:  # every column goes back as a nullable NVARCHAR(4000)
        out += struct.pack("<IHBH", 0, 1, 0xE7, 8000) + COLLATION + b_varchar(column[0])
    for row in rows:
        out += b"\xd1"
        for value in map(lambda v: v if v is None else ucs2(str(v)), row):
            out += b"\xff\xff" if value is None else struct.pack("<H", len(value)) + value
    return out + done(count=len(rows))


def rpc(data):
    """sp_executesql: the statement, its declarations, then the parameters, all NVARCHAR."""
    p = struct.unpack_from("<I", data)[0]
    name = struct.unpack_from("<H", data, p)[0]
    p += 4 + (2 if name == 0xFFFF else 2 * name)
    values = []
    while p < len(data):
        name = data[p + 1:p + 1 + 2 * data[p]].decode("utf-16-le")
        p += 1 + 2 * data[p] + 2 + 2 + 5  # name, status, type, maximum length, collation
        size = struct.unpack_from("<H", data, p)[0]
        values.append((name[1:], data[p + 2:p + 2 + size].decode("utf-16-le")))
        p += 2 + size
    return run(values[0][1], dict(values[2:]))


class Session(socketserver.StreamRequestHandler):
    def handle(self):
        transaction = b""
        while True:
            kind, data = None, b""
            while kind is None or not status & 1:
                header = self.rfile.read(8)
                if len(header) < 8:
                    return
                kind, status, size = struct.unpack_from(">BBH", header)
                data += self.rfile.read(size - 8)
            if kind == 0x12:  # PRELOGIN: version, encryption not supported, instance, MARS off
                out = (b"\x00\x00\x15\x00\x06\x01\x00\x1b\x00\x01\x02\x00\x1c\x00\x01\x04\x00\x1d\x00\x01\xff"
                       + b"\x0c\x00\x00\x00\x00\x00\x02\x00\x00")
            elif kind == 0x10:  # LOGIN7
                ack = b"\x01" + struct.pack(">I", 0x74000004) + b_varchar("tds.py") + b"\x0c\x00\x00\x00"
                out = token(0xAD, ack) + token(0xE3, b"\x01" + b_varchar("WRLJOB") + b"\x00") + envchange(7, COLLATION) + done(0)
            elif kind == 0x01:  # SQL batch after its ALL_HEADERS
                out = run(data[struct.unpack_from("<I", data)[0]:].decode("utf-16-le"))
            elif kind == 0x03:
                out = rpc(data)
            elif kind == 0x0E:  # transaction manager: 5 begin, 7 commit, 8 rollback
                request = struct.unpack_from("<H", data, struct.unpack_from("<I", data)[0])[0]
                if request == 5:
                    transaction = struct.pack("<Q", id(self))
                    out = envchange(8, transaction)
                else:
                    out, transaction = envchange(9 if request == 7 else 10, b"", transaction), b""
                out += done(0)
            else:
                out = done(0x02)
            for i in range(0, len(out), 4088):
                chunk = out[i:i + 4088]
                self.wfile.write(struct.pack(">BBHHBB", 4, i + 4088 >= len(out), len(chunk) + 8, 0, 1, 0) + chunk)


if __name__ == "__main__":
    for path in sys.argv[2:]:
        db.executescript(open(path).read())
    socketserver.ThreadingTCPServer.allow_reuse_address = True
    socketserver.ThreadingTCPServer.daemon_threads = True
    socketserver.ThreadingTCPServer(("127.0.0.1", int(sys.argv[1])), Session).serve_forever()
