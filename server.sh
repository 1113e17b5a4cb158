# Sourced by test.sh and example.sh: builds, starts the Google map servers stand-in on 127.0.0.1,
# stops it by its process id on exit, and points GOOGLEMAPS_SERVER and PING_HOST at this machine.
dotnet build elbeFen.slnx -v quiet -nologo
PORT=${PORT:-8090}
mono stubs/GoogleMapsServer/bin/Debug/net48/GoogleMapsServer.exe "http://127.0.0.1:$PORT/" &
SERVER_PID=$!
trap 'kill $SERVER_PID' EXIT
for i in $(seq 100); do (exec 3<>"/dev/tcp/127.0.0.1/$PORT") 2>/dev/null && break; sleep 0.1; done
export GOOGLEMAPS_SERVER="http://127.0.0.1:$PORT/" PING_HOST=127.0.0.1
