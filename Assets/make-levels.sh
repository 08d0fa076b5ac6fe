#!/usr/bin/env bash
# Remakes the shipped level chunks the way a designer does: each is a level-design scene NN_name in
# the host, elements placed with `place`, then the Create Level button. A column of platforms at x = 0
# climbs by itself; the other kinds come in as the difficulty (NN) grows.
set -e
cd "$(dirname "$0")/.."
host=stubs/Host/bin/Debug/net48/Host.exe
column() { for y in 60 120 180 240 300 360 420 480 540 600; do case " $* " in *" $y "*) ;; *) echo "place Platform_Solid 0 $y";; esac; done; }
level() { name=$1; shift; { "$@"; echo "gui Create Level"; echo quit; } | mono "$host" "$name" --prefs "$(mktemp -u)" >/dev/null; }
l01() { column; }
l02() { column 300; printf 'place Cloud 0 300\nplace Movable_Platform 90 180\nplace Movable_Platform -90 420\n'; }
l03() { column 240 540; printf 'place TreeSpring 0 240\nplace Cloud 0 540\nplace Breakable_Platform 90 120\nplace Breakable_Platform -90 480\n'; }
l04() { column; printf 'place Shield_Icon 0 330\nplace Spider 110 240\nplace Movable_Platform -90 420\n'; }
l05() { column; printf 'place Rocket 0 270\nplace Vulture 100 450\nplace Breakable_Platform -90 120\n'; }
l06() { column 180 480; printf 'place NetSpring 0 180\nplace Cloud 0 480\nplace Spider -110 360\nplace Vulture 100 540\n'; }
l07() { column; printf 'place EagleRocket 0 270\nplace Vulture 100 300\nplace Breakable_Platform 90 420\nplace Spider 110 540\n'; }
l08() { column 240 420 540; printf 'place Cloud 0 240\nplace Cloud 0 420\nplace TreeSpring 0 540\nplace Vulture 100 180\nplace Vulture -100 480\nplace Spider -110 300\n'; }
l09() { column; printf 'place Shield_Icon 0 150\nplace Rocket 0 450\nplace Vulture 100 240\nplace Vulture -100 540\nplace Spider 110 360\nplace Spider -110 600\n'; }
l10() { column 300; printf 'place NetSpring 0 300\nplace EagleRocket 0 510\nplace Vulture 100 120\nplace Vulture -100 360\nplace Vulture 100 570\nplace Spider 110 240\nplace Spider -110 450\n'; }
for n in 01_column 02_clouds 03_springs 04_shield 05_rocket 06_net 07_eagle 08_flock 09_hunt 10_summit; do level "$n" "l${n%%_*}"; done
