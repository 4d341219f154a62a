#!/usr/bin/env bash
# Builds and starts the server with its stand-ins (SQL Server, integrity service, VIGIL Connect,
# mailer, systemctl/sudo, native libraries). The server is started again whenever it exits on its
# own (a restart asked through the integrity service); Ctrl-C (or SIGTERM to its process group)
# stops it and the stand-ins.
set -u
root=$(cd "$(dirname "$0")" && pwd)
export ZENTADEX_HOME=${ZENTADEX_HOME:-/tmp/zentadex}
export ZENTADEX_STORE=${ZENTADEX_STORE:-$ZENTADEX_HOME/store}
export ZENTADEX_SQL_DATA=${ZENTADEX_SQL_DATA:-$ZENTADEX_HOME/sql}
export ZENTADEX_RUN=${ZENTADEX_RUN:-$ZENTADEX_HOME/run}
export ZENTADEX_VC_PORT=${ZENTADEX_VC_PORT:-22700}
export LD_LIBRARY_PATH="$root/stubs/native/build/lib${LD_LIBRARY_PATH:+:$LD_LIBRARY_PATH}"
export PATH="$root/stubs/bin:$PATH"
mkdir -p "$ZENTADEX_STORE" "$ZENTADEX_SQL_DATA" "$ZENTADEX_RUN" /opt/belbeTec/VIGIL/.3x/Diagnostics

if [ "${ZENTADEX_NO_BUILD:-}" != 1 ]; then
  cmake -S "$root/stubs/native" -B "$root/stubs/native/build" >/dev/null &&
  cmake --build "$root/stubs/native/build" -j2 >/dev/null &&
  dotnet build "$root/ZentaDex.sln" -v q -nologo >/dev/null || { echo "build failed"; exit 1; }
fi

bin=bin/Debug/net10.0
# Registry values, appended to the native store (the last line of a value wins): the mailer program and
# the VIGIL Connect relay the server reports to. The client's relay list points at the same stand-in.
reg() { printf 'V\tHKLM\\\\%s\t%s\t%s\n' "$1" "$2" "$3" >> "$ZENTADEX_STORE/store.txt"; }
reg 'Vigil DVR' VigilMailerExe "$root/stubs/mailer/$bin/MailerStandIn"
reg 'Vigil DVR\\EasyLink' LastWorkingIP 127.0.0.1
reg 'Vigil DVR\\EasyLink' LastWorkingPort "$ZENTADEX_VC_PORT"
echo "127.0.0.1:$ZENTADEX_VC_PORT" > /opt/belbeTec/VIGIL/.3x/vigilconnectservers.txt
# The stand-ins run in their own sessions, so a signal to this group stops the server before them.
setsid dotnet "$root/stubs/sqlserver/$bin/SqlServerStandIn.dll" & sql=$!
setsid dotnet "$root/stubs/integrity/$bin/IntegrityStandIn.dll" & integrity=$!
setsid dotnet "$root/stubs/vigilconnect/$bin/VigilConnectStandIn.dll" & vigilconnect=$!
trap 'kill $sql $integrity $vigilconnect 2>/dev/null' EXIT
stop=0
trap 'stop=1' INT TERM
while [ $stop = 0 ]; do
  ( echo $BASHPID > "$ZENTADEX_RUN/server.pid"; exec dotnet "$root/ZentaDexSvc/$bin/ZentaDexSvc.dll" )
  [ $stop = 0 ] && sleep 1
done
