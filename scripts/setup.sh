#!/bin/bash
# Sourced by start.sh and test.sh: installs what is missing, starts PostgreSQL, applies db/schema.sql,
# builds the page and serves it with fastcgi-mono-server4 behind nginx on 127.0.0.1:$PORT.
set -euo pipefail
ROOT="$(cd "$(dirname "${BASH_SOURCE[0]}")/.." && pwd)"
PORT="${PORT:-8080}"
FCGI_PORT="${FCGI_PORT:-9000}"
RUN_DIR="${RUN_DIR:-/tmp/treatment-summary-run}"
STARTED_PIDS=()
STARTED_PG=""

install_missing()
{
    local missing=()
    command -v mono > /dev/null || missing+=(mono-complete)
    command -v fastcgi-mono-server4 > /dev/null || missing+=(mono-fastcgi-server4)
    command -v nginx > /dev/null || [ -x /usr/sbin/nginx ] || missing+=(nginx-light)
    ls /usr/lib/postgresql/*/bin/pg_ctl > /dev/null 2>&1 || missing+=(postgresql)
    command -v curl > /dev/null || missing+=(curl)
    if [ ${#missing[@]} -gt 0 ]; then
        apt-get update -qq
        DEBIAN_FRONTEND=noninteractive apt-get install -y -qq "${missing[@]}" > /dev/null
    fi
}

start_database()
{
    local version
    version="$(ls /usr/lib/postgresql | sort -n | tail -1)"
    if ! pg_lsclusters -h | grep -q "^$version main"; then
        pg_createcluster "$version" main > /dev/null
    fi
    if ! pg_lsclusters -h | grep -q "^$version main .* online"; then
        pg_ctlcluster "$version" main start
        STARTED_PG="$version"
    fi
    until su postgres -c "pg_isready -q -h 127.0.0.1"; do sleep 1; done
    su postgres -c "psql -qtAc \"SELECT 1 FROM pg_roles WHERE rolname = 'cas'\"" | grep -q 1 \
        || su postgres -c "psql -qc \"CREATE ROLE cas LOGIN PASSWORD 'cas'\""
    if [ "${RESET_DB:-0}" = "1" ]; then
        su postgres -c "dropdb --if-exists --force cas"
    fi
    if ! su postgres -c "psql -qtAc \"SELECT 1 FROM pg_database WHERE datname = 'cas'\"" | grep -q 1; then
        su postgres -c "createdb -O cas cas"
        PGPASSWORD=cas psql -q -v ON_ERROR_STOP=1 -h 127.0.0.1 -U cas -d cas -f "$ROOT/db/schema.sql"
    fi
}

build_page()
{
    dotnet build "$ROOT/TreatmentSummary.csproj" -nologo -v q
}

serve_page()
{
    mkdir -p "$RUN_DIR"
    cat > "$RUN_DIR/nginx.conf" <<CONF
daemon off;
pid $RUN_DIR/nginx.pid;
error_log $RUN_DIR/nginx-error.log;
events { }
http {
    access_log $RUN_DIR/nginx-access.log;
    client_body_temp_path $RUN_DIR/client_body;
    proxy_temp_path $RUN_DIR/proxy;
    fastcgi_temp_path $RUN_DIR/fastcgi;
    uwsgi_temp_path $RUN_DIR/uwsgi;
    scgi_temp_path $RUN_DIR/scgi;
    server {
        listen 127.0.0.1:$PORT;
        root $ROOT/src;
        location / {
            include /etc/nginx/fastcgi_params;
            fastcgi_param PATH_INFO "";
            fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
            fastcgi_pass 127.0.0.1:$FCGI_PORT;
        }
    }
}
CONF
    MONO_IOMAP=all fastcgi-mono-server4 /applications=/:"$ROOT/src" /socket=tcp:127.0.0.1:"$FCGI_PORT" > "$RUN_DIR/fastcgi.log" 2>&1 &
    STARTED_PIDS+=($!)
    /usr/sbin/nginx -c "$RUN_DIR/nginx.conf" -p "$RUN_DIR" &
    STARTED_PIDS+=($!)
    local tries=0
    until curl -sf -o /dev/null "http://127.0.0.1:$PORT/EMR/TeatmentSummaryPrint.aspx"; do
        tries=$((tries + 1))
        if [ $tries -gt 120 ]; then
            echo "The page did not start; see $RUN_DIR" >&2
            return 1
        fi
        sleep 1
    done
}

stop_all()
{
    for pid in "${STARTED_PIDS[@]:-}"; do
        [ -n "$pid" ] && kill "$pid" 2> /dev/null || true
    done
    if [ -n "$STARTED_PG" ]; then
        pg_ctlcluster "$STARTED_PG" main stop || true
    fi
}

install_missing
trap stop_all EXIT
start_database
build_page
serve_page
