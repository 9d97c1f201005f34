#!/usr/bin/env bash
# Starts the MariaDB server that the plug-in uses, creates database gardelor and user pos,
# and loads the schema and POS_INTERFACE row 1. Safe to run again.
set -euo pipefail
cd "$(dirname "$0")"
if ! command -v mysqld_safe >/dev/null; then
    apt-get update -qq
    DEBIAN_FRONTEND=noninteractive apt-get install -y -qq mariadb-server >/dev/null
fi
if ! mariadb-admin ping --silent >/dev/null 2>&1; then
    mkdir -p /run/mysqld && chown mysql:mysql /run/mysqld
    nohup mysqld_safe >/dev/null 2>&1 &
    for i in $(seq 60); do mariadb-admin ping --silent >/dev/null 2>&1 && break; sleep 1; done
fi
mariadb -e "CREATE DATABASE IF NOT EXISTS gardelor;
CREATE USER IF NOT EXISTS 'pos'@'localhost' IDENTIFIED BY 'pos';
GRANT ALL ON gardelor.* TO 'pos'@'localhost';"
mariadb gardelor < schema.sql
mariadb gardelor < pos_interface.sql
