/*
 * Helpers that walk the Windows registry through Microsoft.Win32. The two searches go depth first,
 * open subkeys read-only, skip any subkey that cannot be opened, and return the first match or
 * null. The hive helpers translate between key names and RegistryHive values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Win32;
using System.Diagnostics;

namespace VELSATO
{
	public static class RegistryFncs
	{
		/// <summary>
		/// Opens each direct subkey read-only. The returned keys stay open for the caller to
		/// dispose.
		/// </summary>
		public static List<RegistryKey> EnumerateKeys(RegistryKey regK)
		{
			List<RegistryKey> retlist = new List<RegistryKey>();
			foreach (String subKeyName in regK.GetSubKeyNames())
			{
				RegistryKey k = regK.OpenSubKey(subKeyName);
				Trace.WriteLine("subKeyNames: " + k.ToString());
				retlist.Add(k);
			}
			return retlist;
		}

		/// <summary>
		/// Looks in each subkey for a value named Name whose content equals Value, then searches
		/// beneath that subkey before moving on to the next sibling. The as string cast turns
		/// non-string values into null, so such a value matches only when Value is null.
		/// </summary>
		public static RegistryKey SearchSubKeyValue(RegistryKey regK, string Name, string Value)
		{
			RegistryKey foundkey = null;
			Trace.WriteLine("SearchSubKeyValue: " + regK.ToString());
			foreach (String subKeyName in regK.GetSubKeyNames())
			{
				RegistryKey k;
				RegistryHive hive = GetRegistryHive(regK);
				string hiveString = GetRegistryHiveReplacement(hive);
				try
				{
					k = regK.OpenSubKey(subKeyName);
				}
				catch
				{
					continue;
				}
				if (k == null)
					continue;
				Trace.WriteLine("subKey: " + k.ToString());
				for (Int32 i = 0; i < k.GetValueNames().Length; i++)
				{
					Trace.WriteLine("k.GetValueNames()[i]: " + k.GetValueNames()[i]);
					if (k.GetValueNames()[i] == Name)
					{
						string val = k.GetValue(Name) as string;
						if (val == Value)
						{
							foundkey = k;
							break;
						}
					}
				}
				if (foundkey == null)
				{
					foundkey = SearchSubKeyValue(k, Name, Value);
				}
				if (foundkey != null)
					break;
			}
			return foundkey;
		}

		/// <summary>
		/// Matches the fragment case-sensitively against the full key path, hive name included. So
		/// a fragment that is already in the starting key's path, such as "SOFTWARE" when starting
		/// at HKEY_LOCAL_MACHINE\SOFTWARE, matches the first subkey.
		/// </summary>
		public static RegistryKey SearchSubKey(RegistryKey regK, string NameFragment)
		{
			RegistryKey foundkey = null;
			Trace.WriteLine("SearchSubKeyValue: " + regK.ToString());
			foreach (String subKeyName in regK.GetSubKeyNames())
			{
				RegistryKey k;
				RegistryHive hive = GetRegistryHive(regK);
				string hiveString = GetRegistryHiveReplacement(hive);
				try
				{
					k = regK.OpenSubKey(subKeyName);
				}
				catch
				{
					continue;
				}
				if (k == null)
					continue;
				Trace.WriteLine("subKey: " + k.ToString());
				if (k != null && k.ToString().Contains(NameFragment))
				{
					foundkey = k;
					Trace.WriteLine(">>> >>> >>> SUBKEY FOUND: " + k.ToString());
					break;
				}
				if (foundkey == null)
				{
					foundkey = SearchSubKey(k, NameFragment);
				}
				if (foundkey != null)
					break;
			}
			return foundkey;
		}

		/// <summary>
		/// Any value not listed maps to an empty string.
		/// </summary>
		public static string GetRegistryHiveReplacement(RegistryHive rHive)
		{
			string retstr = "";
			switch (rHive)
			{
				case RegistryHive.ClassesRoot:
					retstr = "HKEY_CLASSES_ROOT";
					break;
				case RegistryHive.CurrentConfig:
					retstr = "HKEY_CURRENT_CONFIG";
					break;
				case RegistryHive.CurrentUser:
					retstr = "HKEY_CURRENT_USER";
					break;
				case RegistryHive.DynData:
					retstr = "HKEY_DYN_DATA";
					break;
				case RegistryHive.LocalMachine:
					retstr = "HKEY_LOCAL_MACHINE";
					break;
				case RegistryHive.PerformanceData:
					retstr = "HKEY_PERFORMANCE_DATA";
					break;
				case RegistryHive.Users:
					retstr = "HKEY_USERS";
					break;
				default:
					retstr = "";
					break;
			}
			return retstr;
		}

		/// <summary>
		/// Decides by the prefix of the key's name. A name with none of the listed prefixes also
		/// gives LocalMachine.
		/// </summary>
		public static RegistryHive GetRegistryHive(RegistryKey regK)
		{
			RegistryHive retval = RegistryHive.LocalMachine;
			if (regK.ToString().StartsWith("HKEY_LOCAL_MACHINE"))
				retval = RegistryHive.LocalMachine;
			else if (regK.ToString().StartsWith("HKEY_CLASSES_ROOT"))
				retval = RegistryHive.ClassesRoot;
			else if (regK.ToString().StartsWith("HKEY_CURRENT_CONFIG"))
				retval = RegistryHive.CurrentConfig;
			else if (regK.ToString().StartsWith("HKEY_CURRENT_USER"))
				retval = RegistryHive.CurrentUser;
			else if (regK.ToString().StartsWith("HKEY_DYN_DATA"))
				retval = RegistryHive.DynData;
			else if (regK.ToString().StartsWith("HKEY_PERFORMANCE_DATA"))
				retval = RegistryHive.PerformanceData;
			else if (regK.ToString().StartsWith("HKEY_USERS"))
				retval = RegistryHive.Users;
			return retval;
		}
	}
}
