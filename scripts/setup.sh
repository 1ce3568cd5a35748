#!/usr/bin/env bash
# 安装运行与测试所需的一切（Debian 包、npm 包），并编译站点、SQL Server 替身和测试
set -e
cd "$(dirname "$0")/.."
pkgs="mono-devel mono-fastcgi-server4 nginx-light postgresql python3 libreoffice-writer-nogui libreoffice-calc-nogui libreoffice-impress-nogui libarchive-tools poppler-utils fonts-arphic-gbsn00lp libgdiplus"
missing=$(for p in $pkgs; do dpkg -s "$p" >/dev/null 2>&1 || echo "$p"; done)
if [ -n "$missing" ]; then
  apt-get update -q
  DEBIAN_FRONTEND=noninteractive apt-get install -y -q $missing
fi
(cd src/edoc && npm install --no-audit --no-fund)
mkdir -p src/edoc/edoc/font src/edoc/edoc/water src/edoc/temp src/edoc/uploads
cp /usr/share/fonts/truetype/arphic-gbsn00lp/gbsn00lp.ttf src/edoc/edoc/font/simhei.ttf
dotnet build src/edoc.csproj -nologo -v q
dotnet build stubs/sqlserver -nologo -v q -o stubs/sqlserver/bin
