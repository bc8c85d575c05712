#!/bin/bash
# Installs what is missing (Debian 12, as root), builds everything and runs every test.
set -e
cd "$(dirname "$0")"
missing=""
for package in mono-devel mono-4.0-service xvfb xauth openssh-server putty-tools; do
  dpkg -s $package >/dev/null 2>&1 || missing="$missing $package"
done
if [ -n "$missing" ]; then
  apt-get update -qq
  DEBIAN_FRONTEND=noninteractive apt-get install -y -qq $missing
fi
dotnet build PELLERIA.slnx

# The SFTP test's server: sshd on 127.0.0.1:2222, a host key and the test account's password made here.
id sftpuser >/dev/null 2>&1 || useradd -m sftpuser
password=$(openssl rand -hex 12)
echo "sftpuser:$password" | chpasswd
sshd_dir=$(mktemp -d)
ssh-keygen -q -t ed25519 -N '' -f "$sshd_dir/host_key"
mkdir -p /run/sshd
/usr/sbin/sshd -f /dev/null -o ListenAddress=127.0.0.1 -o Port=2222 -o HostKey="$sshd_dir/host_key" \
  -o PidFile="$sshd_dir/pid" -o PasswordAuthentication=yes -o UsePAM=no -o "Subsystem=sftp internal-sftp"
trap 'kill $(cat "$sshd_dir/pid"); rm -rf "$sshd_dir"' EXIT
for i in $(seq 50); do [ -s "$sshd_dir/pid" ] && break; sleep 0.1; done
export SFTP_DESTINATION="sftp://sftpuser:$password@127.0.0.1:2222/home/sftpuser"
xvfb-run -a dotnet test tests --no-build
