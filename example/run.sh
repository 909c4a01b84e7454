#!/bin/sh
# Starts the mirror of stand-in installers on 127.0.0.1, builds a package of prerequisites from it,
# then installs from that package twice: the second run finds everything installed.
set -e
cd "$(dirname "$0")/.."
dotnet build SharpSetup.slnx -c Release -v q -nologo
out=example/bin/Release/net48
rm -rf "$out/mirror" "$out/archive"
mkdir -p "$out/mirror"
for n in dotnet20sp2_x86 dotnet20sp2_x64 dotnet35sp1 dotnet40full dotnet40client; do
    cp stubs/DotNetFxSetup/bin/Release/net48/DotNetFxSetup.exe "$out/mirror/$n.exe"
done
cp stubs/DokanInstall/bin/Release/net48/DokanInstall.exe "$out/mirror/DokanInstall_0.6.0.exe"
port=${SHARPSETUP_MIRROR_PORT:-8765}
python3 -m http.server "$port" --bind 127.0.0.1 --directory "$out/mirror" >/dev/null 2>&1 &
trap 'kill $!' EXIT
sleep 1
cd "$out"
# The kernel32 stand-in serves the plug-ins that the install run loads from the archive.
export LD_LIBRARY_PATH="$PWD${LD_LIBRARY_PATH:+:$LD_LIBRARY_PATH}"
run="mono Example.exe"
[ -n "$DISPLAY" ] || run="xvfb-run -a $run"
$run build archive "http://127.0.0.1:$port/"
$run install archive
$run install archive
