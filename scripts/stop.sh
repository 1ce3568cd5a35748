#!/usr/bin/env bash
# 停止 start.sh 启动的服务
run=$(cd "$(dirname "$0")/.." && pwd)/.run
[ -f "$run/nginx.pid" ] && nginx -c "$run/nginx.conf" -s stop 2>/dev/null
for s in fastcgi mail sqlserver; do
  [ -f "$run/$s.pid" ] && kill "$(cat "$run/$s.pid")" 2>/dev/null
  rm -f "$run/$s.pid"
done
pkill -f "fastcgi-mono-server4.exe /applications=/:$(dirname "$run")" 2>/dev/null
pkill -f "$(dirname "$run")/stubs/sqlserver/bin/sqlserver-standin.dll" 2>/dev/null
[ -f "$run/pg.started" ] && pg_ctlcluster "$(cat "$run/pg.started")" main stop && rm -f "$run/pg.started"
exit 0
