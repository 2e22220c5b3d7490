#!/usr/bin/env bash
# The database server of Server mode (010, 023): installs MariaDB from Debian where it is missing,
# starts it on 127.0.0.1 (Debian's default bind address) and gives the tests their user
# (SUITE_DB_USER / SUITE_DB_PASSWORD, default suite / suite). Run as root.
set -euo pipefail
user=${SUITE_DB_USER:-suite}
password=${SUITE_DB_PASSWORD:-suite}
if ! dpkg -s mariadb-server >/dev/null 2>&1; then
  apt-get update -qq
  DEBIAN_FRONTEND=noninteractive apt-get install -y -qq mariadb-server >/dev/null
fi
mysqladmin ping >/dev/null 2>&1 || service mariadb start >/dev/null
for i in $(seq 30); do mysqladmin ping >/dev/null 2>&1 && break; sleep 1; done
mysql -uroot -e "CREATE USER IF NOT EXISTS '$user'@'127.0.0.1' IDENTIFIED BY '$password';
  GRANT ALL ON *.* TO '$user'@'127.0.0.1';"
