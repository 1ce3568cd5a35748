#!/usr/bin/env bash
# 安装、编译、以新建的数据库启动站点，运行全部测试，然后停止所启动的服务
set -e -o pipefail
root=$(cd "$(dirname "$0")/.." && pwd)
trap 'bash "$root/scripts/stop.sh"' EXIT
EDOC_FRESH=1 bash "$root/scripts/start.sh"
dotnet build "$root/tests/Edoc.Tests.csproj" -nologo -v q
runner=$(ls ~/.nuget/packages/xunit.runner.console/2.9.3/tools/net472/xunit.console.exe)
rc=0
MONO_IOMAP=all mono "$runner" "$root/tests/bin/Edoc.Tests.dll" -noshadow -parallel none "$@" | tee "$root/.run/tests.log" || rc=$?
sed -n 's/.*Total: \([0-9]*\), Errors: \([0-9]*\), Failed: \([0-9]*\).*/\1 \2 \3/p' "$root/.run/tests.log" | while read t e f; do echo "$((t - e - f)) passed, $((e + f)) failed"; done
exit $rc
