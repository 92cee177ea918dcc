#!/bin/sh
# Serves the local MapServer as a CGI at http://localhost/cgi-bin/mapserv (the MapServer/URL
# setting in config/paths.xml), through Python's CGI web server. Starts it in the background
# unless something already answers there. Run from anywhere; needs root for port 80.
# The handler does not fork, so mapserv runs as the user who started the server (a forking
# handler started as root runs it as nobody, who can't read a checkout only its owner enters).
cd "$(dirname "$0")"
if curl -s -o /dev/null "http://127.0.0.1/cgi-bin/mapserv"; then exit 0; fi
nohup python3 -c 'import http.server as h; h.CGIHTTPRequestHandler.have_fork = False
h.test(h.CGIHTTPRequestHandler, port=80, bind="127.0.0.1")' > /tmp/mapserv-http.log 2>&1 &
for i in 1 2 3 4 5 6 7 8 9 10; do
  curl -s -o /dev/null "http://127.0.0.1/cgi-bin/mapserv" && exit 0
  sleep 0.5
done
echo "MapServer web server did not start; see /tmp/mapserv-http.log" >&2
exit 1
