#!/bin/bash
# Starts a MariaDB server for sySan's statistics on 127.0.0.1:3316 (or the port in $2) with its data
# in $1 (default /tmp/sysan-db) and loads sySan.sql. Prints nothing on success; stop it with
# kill $(cat $1/mariadb.pid).
set -e
dir=${1:-/tmp/sysan-db}
here=$(cd "$(dirname "$0")" && pwd)
mkdir -p "$dir"
if [ ! -d "$dir/data/mysql" ]; then
  mariadb-install-db --no-defaults --datadir="$dir/data" --user="$(id -un)" --skip-test-db >"$dir/install.log" 2>&1
fi
mariadbd --no-defaults --datadir="$dir/data" --socket="$dir/mariadb.sock" --pid-file="$dir/mariadb.pid" \
  --port=${2:-3316} --bind-address=127.0.0.1 --user="$(id -un)" >"$dir/mariadb.log" 2>&1 &
for i in $(seq 1 60); do
  mariadb --no-defaults -S "$dir/mariadb.sock" -uroot -e "select 1" >/dev/null 2>&1 && break
  sleep 0.5
done
mariadb --no-defaults -S "$dir/mariadb.sock" -uroot < "$here/sySan.sql"
