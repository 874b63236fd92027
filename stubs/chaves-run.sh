#!/bin/sh
# Stand-in for the Run keys that every Windows registry has: creates HKCU and HKLM
# SOFTWARE\Microsoft\Windows\CurrentVersion\Run in Mono's registry, where a key is a folder with
# its name in lower case. MiroNiaManager registers itself there; HKLM only for an administrator.
mkdir -p "$HOME/.mono/registry/CurrentUser/software/microsoft/windows/currentversion/run"
mkdir -p /etc/mono/registry/LocalMachine/software/microsoft/windows/currentversion/run 2>/dev/null || true
