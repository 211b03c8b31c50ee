# Stands in for the SQL Server instance .\Prod1: answers its lookup on UDP 1434, then speaks enough TDS
# to run each SQL batch on the SQLite file FILE and send its rows back. Prints its TCP port when ready.
# Usage: python3 stubs/sqlserver.py FILE
import socket, socketserver, sqlite3, struct, sys, threading


def done(count):
    return struct.pack('<BHHQ', 0xFD, 16, 0, count)


def text(value):
    value = str(value).encode('utf-16-le')
    return struct.pack('<H', len(value)) + value


class Tds(socketserver.StreamRequestHandler):
    def handle(self):
        while head := self.rfile.read(8):  # each message fits in one packet
            data = self.rfile.read(struct.unpack('>H', head[2:4])[0] - 8)
            if head[0] == 0x12:  # prelogin: VERSION, no ENCRYPTION
                out = bytes([0, 0, 11, 0, 6, 1, 0, 17, 0, 1, 255, 10, 0, 0, 0, 0, 0, 2])
            elif head[0] == 0x10:  # login7: LOGINACK for TDS 7.4
                out = bytes([0xAD, 10, 0, 1, 0x74, 0, 0, 4, 0, 0, 0, 0, 0]) + done(0)
            else:  # SQL batch: ALL_HEADERS, then the SQL
                rows = sqlite3.connect(sys.argv[1]).execute(data[struct.unpack('<I', data[:4])[0]:].decode('utf-16-le'))
                out = b'\x81' + struct.pack('<H', len(rows.description))
                for column in rows.description:
                    out += bytes([0, 0, 0, 0, 1, 0, 0xE7, 64, 31, 9, 4, 0xD0, 0, 0x34, len(column[0])]) + text(column[0])[2:]
                rows = rows.fetchall()
                out += b''.join(b'\xd1' + b''.join(map(text, row)) for row in rows) + done(len(rows))
            for i in range(0, len(out), 4000):
                part = out[i:i + 4000]
                self.wfile.write(struct.pack('>BBHI', 4, i + 4000 >= len(out), len(part) + 8, 256) + part)


server = socketserver.ThreadingTCPServer(('127.0.0.1', 0), Tds)
threading.Thread(target=server.serve_forever, daemon=True).start()
browser = socket.socket(socket.AF_INET, socket.SOCK_DGRAM)
browser.bind(('127.0.0.1', 1434))
print(server.server_address[1], flush=True)
while True:
    client = browser.recvfrom(256)[1]
    reply = f'ServerName;x;InstanceName;Prod1;IsClustered;No;Version;10.0;tcp;{server.server_address[1]};;'.encode()
    browser.sendto(b'\x05' + struct.pack('<H', len(reply)) + reply, client)
