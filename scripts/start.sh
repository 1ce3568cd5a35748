#!/usr/bin/env bash
# 启动站点：PostgreSQL、SQL Server 替身（首次启动时建库）、SMTP 接收器、fastcgi-mono-server4 与 nginx
set -e
root=$(cd "$(dirname "$0")/.." && pwd)
bash "$root/scripts/setup.sh"
bash "$root/scripts/stop.sh"
run=$root/.run
mkdir -p "$run"
port=${EDOC_PORT:-8080}
pgver=$(ls /etc/postgresql | sort -n | tail -1)
pg_ctlcluster "$pgver" main status >/dev/null 2>&1 || { pg_ctlcluster "$pgver" main start; echo "$pgver" > "$run/pg.started"; }
until su postgres -c "psql -qtAc 'select 1'" >/dev/null 2>&1; do sleep 1; done
su postgres -c "psql -qtAc \"select 1 from pg_roles where rolname='edoc'\"" | grep -q 1 || su postgres -c "psql -qc \"create role edoc login password 'edoc'\""
fresh=0
# EDOC_FRESH=1：重建数据库（测试用）
[ "${EDOC_FRESH:-0}" = 1 ] && su postgres -c "dropdb --if-exists edoc"
su postgres -c "psql -qtAc \"select 1 from pg_database where datname='edoc'\"" | grep -q 1 || { su postgres -c "createdb -O edoc edoc"; fresh=1; }

waitport() { for i in $(seq 1 60); do (exec 3<>/dev/tcp/127.0.0.1/$1) 2>/dev/null && return 0; sleep 1; done; echo "port $1 did not open" >&2; return 1; }
standin="dotnet $root/stubs/sqlserver/bin/sqlserver-standin.dll"
[ "$fresh" = 1 ] && $standin --load "$root/src/edoc/App_Data/edoc.sql" --database edoc --user edoc --password edoc
nohup $standin > "$run/sqlserver.log" 2>&1 & echo $! > "$run/sqlserver.pid"
waitport 1433
nohup /usr/bin/python3 -m smtpd -n -c DebuggingServer 127.0.0.1:2525 > "$run/mail.log" 2>&1 & echo $! > "$run/mail.pid"

cd "$root/src/edoc"
MONO_IOMAP=all nohup fastcgi-mono-server4 /applications=/:"$root/src/edoc" /socket=tcp:127.0.0.1:9000 > "$run/fastcgi.log" 2>&1 & echo $! > "$run/fastcgi.pid"
sed -e "s#@RUN@#$run#g" -e "s#@ROOT@#$root/src/edoc#g" -e "s#@PORT@#$port#g" "$root/scripts/nginx.conf" > "$run/nginx.conf"
nginx -c "$run/nginx.conf"
waitport 9000
waitport "$port"
echo "http://127.0.0.1:$port/"
