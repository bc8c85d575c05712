#!/bin/bash
# Installs what is missing (Debian 12, as root), builds everything and runs every test.
set -e
cd "$(dirname "$0")"
missing=""
for package in mono-devel mono-4.0-service xvfb xauth; do
  dpkg -s $package >/dev/null 2>&1 || missing="$missing $package"
done
if [ -n "$missing" ]; then
  apt-get update -qq
  DEBIAN_FRONTEND=noninteractive apt-get install -y -qq $missing
fi
dotnet build PELLERIA.slnx
xvfb-run -a dotnet test tests --no-build
