#!/usr/bin/env bash
# The test command: installs what is missing, builds, starts the site on its own port with a fresh database, runs
# the NUnit tests against it, stops the site and prints "N passed, N failed".
cd "$(dirname "$0")/.."
port=8091
site=build/test-site
rm -rf "$site" && mkdir -p "$site"
bash stubs/host/start.sh $port $site > build/start.log 2>&1 || { cat build/start.log; exit 1; }
trap 'bash stubs/host/stop.sh $site' EXIT
dotnet build tests/Welririx.Tests.csproj -nologo -v q > build/tests-build.log || { cat build/tests-build.log; exit 1; }
WX_URL=http://127.0.0.1:$port WX_DB=$PWD/$site/App_Data/Welririx.db mono "$(dotnet nuget locals global-packages -l | sed "s/^[^/]*//")/nunit.consolerunner/3.16.3/tools/nunit3-console.exe" \
	tests/bin/Welririx.Tests.dll --noresult --work=build > build/tests.log 2>&1
grep -E "^[0-9]+\) |^  +(Expected|But was|Nothing)" build/tests.log
summary=$(grep -m1 "Test Count:" build/tests.log)
passed=$(sed -n 's/.*Passed: \([0-9]*\).*/\1/p' <<< "$summary")
failed=$(sed -n 's/.*Failed: \([0-9]*\).*/\1/p' <<< "$summary")
[ -n "$passed" ] || { tail -30 build/tests.log; exit 1; }
echo "$passed passed, $failed failed"
[ "$failed" = 0 ]
