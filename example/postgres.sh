#!/bin/bash
# Starts the PostgreSQL server that the DSN ODBCTest (example/odbc.ini) stands on, unless it runs already: a cluster
# of its own in /tmp/backend-odbctest, on 127.0.0.1:54329, user odbc without password, database odbctest.
# example/run.sh and tests/run.sh start it; it goes on running after them.
set -e
bin=$(ls -d /usr/lib/postgresql/*/bin | sort -V | tail -1)
dir=/tmp/backend-odbctest
as() { if [ "$(id -u)" = 0 ]; then runuser -u postgres -- "$@"; else "$@"; fi; }
"$bin/pg_isready" -q -h 127.0.0.1 -p 54329 -U odbc && exit 0
if [ ! -d "$dir/data" ]; then
  mkdir -p "$dir"
  [ "$(id -u)" != 0 ] || chown postgres "$dir"
  as "$bin/initdb" -D "$dir/data" -A trust -U odbc -E UTF8 --locale=C >/dev/null
  new=1
fi
as "$bin/pg_ctl" -D "$dir/data" -l "$dir/log" -o "-p 54329 -k $dir -c listen_addresses=127.0.0.1" -w start >/dev/null
[ -z "$new" ] || as "$bin/createdb" -h 127.0.0.1 -p 54329 -U odbc odbctest
