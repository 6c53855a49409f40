#!/usr/bin/env bash
# ./run.sh start: starts the database stand-in, the mail server, the FastCGI server and nginx.
# ./run.sh test: starts the same, runs the tests against the site, and stops what it started.
set -eu
cd "$(dirname "$0")"
work=$(mktemp -d)
export MAILDIR=$work/mail
trap 'kill $(jobs -p) 2>/dev/null' EXIT
python3 stubs/tds.py 1433 db/schema.sql stubs/sample.sql &
/usr/bin/python3 -m aiosmtpd -n -l 127.0.0.1:2525 -c aiosmtpd.handlers.Mailbox "$MAILDIR" &
fastcgi-mono-server4 /applications=/:"$PWD/src" /socket=tcp:127.0.0.1:9000 > "$work/fastcgi.log" 2>&1 &
nginx -p "$PWD" -c nginx.conf -g "daemon off; pid $work/nginx.pid; error_log stderr;" &
# the site compiles on its first request
for i in $(seq 120); do
    curl -sf -o /dev/null http://127.0.0.1:8080/Home.aspx && break
    sleep 1
done
echo "Home.aspx: http://127.0.0.1:8080/Home.aspx (mail lands in $MAILDIR/new)"
if [ "${1:-}" = test ]; then
    dotnet test tests
else
    wait
fi
