# Stands in for the crawler server's Fuser.ashx: prints "ACTION ENTITYID" for each GET, answers 200.
# Usage: python3 stubs/fuser.py PORT
import http.server, sys, urllib.parse


class Fuser(http.server.BaseHTTPRequestHandler):
    def do_GET(self):
        query = urllib.parse.parse_qs(urllib.parse.urlsplit(self.path).query)
        print(query['action'][0], query['entityid'][0], flush=True)
        self.send_response(200)
        self.end_headers()


http.server.HTTPServer(('127.0.0.1', int(sys.argv[1])), Fuser).serve_forever()
