#!/usr/bin/env bash
# 安装、编译、以新建的数据库启动站点，运行全部测试，然后停止所启动的服务
set -e
root=$(cd "$(dirname "$0")/.." && pwd)
trap 'bash "$root/scripts/stop.sh"' EXIT
EDOC_FRESH=1 bash "$root/scripts/start.sh"
dotnet build "$root/tests/Edoc.Tests.csproj" -nologo -v q
runner=$(ls ~/.nuget/packages/xunit.runner.console/2.9.3/tools/net472/xunit.console.exe)
MONO_IOMAP=all mono "$runner" "$root/tests/bin/Edoc.Tests.dll" -noshadow -parallel none "$@"
