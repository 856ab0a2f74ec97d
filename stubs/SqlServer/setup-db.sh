#!/bin/bash
# Stand-in for SQL Server on PostgreSQL: starts Debian's PostgreSQL 15 (cluster 15/main) and makes what the
# stand-in connects to (settings.json "PostgreSql"): role velvatix (password velvatix), database velvatix, and the
# back-office tables and procedures of schema.sql. Safe to run again: existing tables and rows are kept.
# Needs root (it runs psql as the postgres user).
set -euo pipefail
here="$(cd "$(dirname "$0")" && pwd)"

if ! pg_lsclusters -h 15 main | grep -q online; then
    pg_ctlcluster 15 main start
fi

psql_pg() { runuser -u postgres -- psql -v ON_ERROR_STOP=1 -qAt "$@"; }
if [ -z "$(psql_pg -c "SELECT 1 FROM pg_roles WHERE rolname = 'velvatix'")" ]; then
    psql_pg -c "CREATE ROLE velvatix LOGIN PASSWORD 'velvatix'"
fi
if [ -z "$(psql_pg -c "SELECT 1 FROM pg_database WHERE datname = 'velvatix'")" ]; then
    psql_pg -c "CREATE DATABASE velvatix OWNER velvatix ENCODING 'UTF8' TEMPLATE template0"
fi
# The schema is applied as the owner, so the stand-in (logged in as velvatix) owns every object.
PGPASSWORD=velvatix psql -h 127.0.0.1 -U velvatix -d velvatix -v ON_ERROR_STOP=1 -q -f "$here/schema.sql"
echo "PostgreSQL ready: database velvatix (schema dbo) for the SQL Server stand-in"
