#!/usr/bin/env bash
# MariaDB：没有就安装，启动，建库 pos 与用户 pos/pos（可建库，供测试用），第一次时载入 db/schema.sql。
set -e
cd "$(dirname "$0")"
if ! dpkg -s mariadb-server >/dev/null 2>&1; then
    apt-get update
    DEBIAN_FRONTEND=noninteractive apt-get install -y mariadb-server
fi
mariadb-admin ping >/dev/null 2>&1 || service mariadb start
mariadb <<'SQL'
CREATE DATABASE IF NOT EXISTS pos CHARACTER SET utf8mb4;
CREATE USER IF NOT EXISTS 'pos'@'localhost' IDENTIFIED BY 'pos';
CREATE USER IF NOT EXISTS 'pos'@'127.0.0.1' IDENTIFIED BY 'pos';
GRANT ALL PRIVILEGES ON `pos%`.* TO 'pos'@'localhost';
GRANT ALL PRIVILEGES ON `pos%`.* TO 'pos'@'127.0.0.1';
SQL
if ! mariadb pos -e "SELECT 1 FROM POS_INTERFACE LIMIT 1" >/dev/null 2>&1; then
    mariadb pos < schema.sql
fi
