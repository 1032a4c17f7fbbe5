#!/usr/bin/env bash
# Installs the stand-ins for what this machine lacks: builds them with mcs and lays out under DIR
# what the program looks up on Windows, registered in the registry in force (MONO_REGISTRY_PATH):
#  - IDE versions 2008 and 2010 (devenv.exe stand-in, devenv.log beside it records each start),
#  - suite versions 9.3.5 and 10.2.4 (stand-in Data and Web assemblies, ProjectConverter-console.exe),
#  - DIR/E1234.dxsample, the example sample zipped from stubs/sample.
# Usage: bash stubs/install.sh DIR
set -eu
mkdir -p "$1"
dir=$(cd "$1" && pwd)
here=$(cd "$(dirname "$0")" && pwd)
bin="$dir/stubs-bin"
mkdir -p "$bin"
mcs -nologo -out:"$bin/reg.exe" "$here/reg.cs"
for vs in 9.0 10.0; do
	ide="$dir/VisualStudio/$vs/Common7/IDE"
	mkdir -p "$ide"
	mcs -nologo -out:"$ide/devenv.exe" "$here/devenv.cs"
	mono "$bin/reg.exe" "SOFTWARE\\Microsoft\\VisualStudio\\$vs" "InstallDir=$ide/"
done
for version in 9.3.5 10.2.4; do
	major=${version%.*}
	root="$dir/Suite/v$major"
	dlls="$root/Components/Sources/DevExpress.DLL"
	tools="$root/Components/Tools/DXperience"
	mkdir -p "$dlls" "$tools"
	echo "[assembly: System.Reflection.AssemblyVersion(\"$version.0\")] [assembly: System.Reflection.AssemblyFileVersion(\"$version.0\")]" > "$bin/version.cs"
	mcs -nologo -target:library -out:"$dlls/DevExpress.Data.v$major.dll" "$here/Data.cs" "$bin/version.cs"
	mcs -nologo -target:library -out:"$dlls/DevExpress.Web.v$major.dll" -r:"$dlls/DevExpress.Data.v$major.dll" "$here/Web.cs" "$bin/version.cs"
	mcs -nologo -out:"$tools/ProjectConverter-console.exe" "$here/ProjectConverter-console.cs" "$bin/version.cs"
	mono "$bin/reg.exe" "SOFTWARE\\DevExpress\\Components\\v$major" "RootDirectory=$root" "Build=${version##*.}"
done
rm -f "$dir/E1234.dxsample"
(cd "$here/sample" && python3 -m zipfile -c "$dir/E1234.dxsample" *)
