#!/bin/bash
# Starts, when not running, what Caffe_Kasa needs on this machine: MariaDB with the caffe database,
# CUPS with the printer queue PDF (cups-pdf, pages land in $HOME/PDF) and the fiscal processor stand-in (stubs/lpfr).
set -e
cd "$(dirname "$0")"

printf '[mysqld]\nlower_case_table_names=1\n' > /etc/mysql/mariadb.conf.d/90-caffe.cnf
if ! mysqladmin ping --silent > /dev/null 2>&1; then
  service mariadb start < /dev/null >> /tmp/caffe-services.log 2>&1
elif [ "$(mysql -N -e 'SELECT @@lower_case_table_names')" != 1 ]; then
  service mariadb restart < /dev/null >> /tmp/caffe-services.log 2>&1
fi
mysql -e "CREATE DATABASE IF NOT EXISTS caffe CHARACTER SET utf8mb4;
  CREATE USER IF NOT EXISTS 'caffe'@'localhost' IDENTIFIED BY 'caffe'; GRANT ALL ON caffe.* TO 'caffe'@'localhost';"
[ -n "$(mysql -N caffe -e "SHOW TABLES LIKE 'system'")" ] || mysql caffe < db/schema.sql

lpstat -r 2>/dev/null | grep -q "is running" || service cups start < /dev/null >> /tmp/caffe-services.log 2>&1
lpstat -p PDF >/dev/null 2>&1 || lpadmin -p PDF -v cups-pdf:/ -m lsb/usr/cups-pdf/CUPS-PDF_opt.ppd -E

if ! (exec 3<>/dev/tcp/127.0.0.1/8731) 2>/dev/null; then
  dotnet build stubs/lpfr/lpfr.csproj -v q -nologo --disable-build-servers < /dev/null >> /tmp/caffe-services.log 2>&1
  (cd stubs/lpfr && nohup mono bin/lpfr.exe . < /dev/null >> /tmp/caffe-services.log 2>&1 &)
  for i in $(seq 50); do (exec 3<>/dev/tcp/127.0.0.1/8731) 2>/dev/null && break; sleep 0.2; done
fi
