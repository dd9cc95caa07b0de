#!/bin/sh
# Stand-in for the RAPID installer: registers a RAPID installation the way the installer does, as
# the values InstallationType and Version under HKLM\SOFTWARE\RENDARIO\RAPID in Mono's registry
# (/etc/mono/registry/LocalMachine, so it needs root).
# Usage: rapid-install.sh <Viewer|Server|Microscope|Supervisor> <version>
#        rapid-install.sh --remove
set -e
if [ "$1" = "--remove" ]; then
    csharp -e 'Microsoft.Win32.Registry.LocalMachine.DeleteSubKeyTree(@"SOFTWARE\RENDARIO\RAPID", false);'
    exit 0
fi
if [ $# -ne 2 ]; then
    echo "usage: $0 <Viewer|Server|Microscope|Supervisor> <version> | --remove" >&2
    exit 2
fi
csharp -e "Microsoft.Win32.Registry.SetValue(@\"HKEY_LOCAL_MACHINE\\SOFTWARE\\RENDARIO\\RAPID\", \"InstallationType\", \"$1\");
Microsoft.Win32.Registry.SetValue(@\"HKEY_LOCAL_MACHINE\\SOFTWARE\\RENDARIO\\RAPID\", \"Version\", \"$2\");"
echo "Registered a RAPID $2 installation of type $1"
