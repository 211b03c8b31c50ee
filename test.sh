#!/usr/bin/env bash
# Runs the program against the stand-ins in stubs/ on a few entities.
dotnet build src || exit 1
t=$(mktemp -d) pass=0 fail=0
sqlite3 $t/db 'create table entities (id int); insert into entities values (30), (4), (12);'
python3 stubs/sqlserver.py $t/db > $t/sql & S=$!
python3 stubs/fuser.py 8719 > $t/jobs 2> /dev/null & F=$!
for i in {1..300}; do [ -s $t/sql ] && (: < /dev/tcp/127.0.0.1/8719) 2> /dev/null && break; sleep 0.1; done
check() { [ "$1" = "$2" ] && pass=$((pass + 1)) || { fail=$((fail + 1)); echo "FAIL $3: $1"; }; }
run="dotnet src/bin/Debug/net10.0/Program.dll"
check "$($run http://127.0.0.1:8719)" "$(printf '%s\n' 4 12 30)" ids
check "$(cat $t/jobs)" "$(printf 'enqueue_researcgjob %s\n' 4 12 30)" jobs
check "$($run http://127.0.0.1:1 | sed 's/ err: .*/ err/'; echo ${PIPESTATUS[0]})" "$(printf '%s\n' 4 '4 err' 12 '12 err' 30 '30 err' 0)" errors
kill $S $F; rm -r $t
echo "$pass passed, $fail failed"
[ $fail = 0 ]
