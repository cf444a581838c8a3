/*
 * Exposes the 32-bit registry view of HKEY_LOCAL_MACHINE, opened explicitly in 64-bit processes
 * and taken from Registry.LocalMachine in 32-bit ones.
 */
using Microsoft.Win32;
using System;
using System.Security.AccessControl;

namespace qualelia.Utility
{
public static class RegistryEx
	{
		static RegistryEx()
		{
			if (Environment.Is64BitProcess)
			{
				LocalMachine32 = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32);
			}
			else
			{
				LocalMachine32 = Registry.LocalMachine;
			}
		}
		
		public static RegistryKey LocalMachine32 { get; }
	}
}
