#!/usr/bin/env bash
# The site on 127.0.0.1:8080: Debian's mono-fastcgi-server4 serves WebConsole behind nginx.
#   ./site.sh start   builds the site and starts it
#   ./site.sh stop    stops what start started
#   ./site.sh test    builds, starts the site, runs every test, stops the site
set -euo pipefail
cd "$(dirname "$0")"
top=$(pwd)
run=${SITE_RUN:-/tmp/webconsole-site}
# Encryption and Logger build paths with backslashes, which Mono maps only with MONO_IOMAP.
export MONO_IOMAP=all

start() {
    dotnet build WebConsole/Web.csproj
    stop
    mkdir -p "$run"
    sed -e "s#@ROOT@#$top/WebConsole#g" -e "s#@RUN@#$run#g" host/nginx.conf > "$run/nginx.conf"
    nohup fastcgi-mono-server4 /applications=/:"$top/WebConsole" /socket=tcp:127.0.0.1:9000 > "$run/fastcgi.log" 2>&1 &
    echo $! > "$run/fastcgi.pid"
    nginx -c "$run/nginx.conf"
    for _ in $(seq 60); do
        curl -sf -o /dev/null http://127.0.0.1:8080/Service.aspx && return 0
        sleep 1
    done
    echo "the site did not answer; see $run/fastcgi.log" >&2
    return 1
}

stop() {
    [ -f "$run/nginx.pid" ] && nginx -c "$run/nginx.conf" -s stop 2>/dev/null || true
    [ -f "$run/fastcgi.pid" ] && kill "$(cat "$run/fastcgi.pid")" 2>/dev/null || true
    rm -f "$run/nginx.pid" "$run/fastcgi.pid"
}

case "${1:-}" in
    start) start ;;
    stop) stop ;;
    test)
        trap stop EXIT
        dotnet build GARMETO_ARGENT_JOB_SCHEDULER.slnx
        start
        dotnet test --no-build GARMETO_ARGENT_JOB_SCHEDULER.slnx
        ;;
    *) echo "usage: $0 start|stop|test" >&2; exit 2 ;;
esac
