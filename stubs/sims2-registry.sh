#!/bin/sh
# Stand-in for the game installer's registry entry: writes HKLM "Software\EA Games\The Sims 2",
# value DisplayName, into Mono's registry, where GetPath reads the game's folder name.
# Usage: sh stubs/sims2-registry.sh ["display name"]   (default: The Sims 2)
NAME="${1:-The Sims 2}" csharp -e 'Microsoft.Win32.Registry.LocalMachine.CreateSubKey(@"Software\EA Games\The Sims 2").SetValue("DisplayName", System.Environment.GetEnvironmentVariable("NAME"));'
