#!/usr/bin/env bash
# Starts the stand-in update server (nginx.conf beside this file) unless it already answers, after
# copying the npm ffmpeg here as the ffmpeg.exe that the update list offers. Run from the project's
# root after npm ci.
set -euo pipefail
cd "$(dirname "$0")"
cp -f "$(node -p "require('@ffmpeg-installer/ffmpeg').path")" ffmpeg.exe
mkdir -p run
if ! curl -sf -o /dev/null http://127.0.0.1:8089/updates.xml; then
    nginx -p "$PWD" -c nginx.conf
fi
