#!/usr/bin/env bash
# Stand-in host's database: starts MariaDB on its own data folder (.run/db, port 3307, the two
# flags that let it run the plug-in's SQL Server SQL), then loads the host's tables, the package's
# tables and the example content into the database umbraco, afresh.
set -e
cd "$(dirname "$0")/.."
run=$PWD/.run
mkdir -p "$run"
client="mariadb --no-defaults --socket=$run/db.sock -uroot"
if ! $client -e 'select 1' >/dev/null 2>&1; then
    [ -d "$run/db/mysql" ] || mariadb-install-db --no-defaults --datadir="$run/db" --user=root \
        --auth-root-authentication-method=socket --lower-case-table-names=1 > "$run/db-install.log" 2>&1
    setsid mariadbd --no-defaults --datadir="$run/db" --socket="$run/db.sock" --pid-file="$run/db.pid" \
        --port=3307 --bind-address=127.0.0.1 --skip-name-resolve --user=root \
        --sql-mode=MSSQL --lower-case-table-names=1 < /dev/null > "$run/db.log" 2>&1 &
    for i in $(seq 60); do $client -e 'select 1' >/dev/null 2>&1 && break; sleep 0.5; done
fi
$client -e "drop database if exists umbraco; create database umbraco;
    create user if not exists 'umbraco'@'127.0.0.1' identified by 'umbraco';
    grant all on umbraco.* to 'umbraco'@'127.0.0.1';"
cat stubs/sql/host.sql src/ExtendedWorkFlow.sql stubs/sql/example.sql | $client umbraco
