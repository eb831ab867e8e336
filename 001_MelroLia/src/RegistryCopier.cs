/*
 * Copies a registry key tree from one full path to another, and checks whether a destination key
 * exists. Paths are a hive name or abbreviation, then a backslash, then a subkey path.
 * ParseRegistryPath turns each path into a root key and a subkey, and the public methods close
 * that root key when they finish.
 */
using Microsoft.Win32;
using System;
using System.IO;
using System.Runtime.Versioning;

namespace MelroLia
{
	[SupportedOSPlatform("windows")] 
	public static class RegistryCopier
	{
		/// <summary>
		/// Returns true when the check completed, with destinationExists holding the answer;
		/// returns false with errorMessage set for empty input, a bad path or any exception.
		/// </summary>
		public static bool TryGetDestinationExists(
			string destinationPath,
			out bool destinationExists,
			out string errorMessage)
		{
			destinationExists = false;
			errorMessage = null;

			if (string.IsNullOrEmpty(destinationPath))
			{
				errorMessage = $"destination path is null or empty";
				return false;
			}

			RegistryKey destinationRootKey = null;
			try
			{
				var (rootKey, subKeyPath) = ParseRegistryPath(destinationPath);

				destinationRootKey = rootKey;

				// Opened read-only; a missing key yields null rather than an exception, giving
				// destinationExists = false.
				using var destinationKey = destinationRootKey.OpenSubKey(subKeyPath, false);
				destinationExists = destinationKey != null;

				return true;
			}
			catch (ArgumentException exception)
			{
				errorMessage = $"invalid registry path format. Error: {exception.Message}";
				return false;
			}
			catch (System.Security.SecurityException securityException)
			{
				errorMessage = $"no permission to access registry. Error: {securityException.Message}";
				return false;
			}
			catch (Exception exception)
			{
				errorMessage = $"error checking registry destination: {exception.Message}";
				return false;
			}
			finally
			{
				destinationRootKey?.Close();
			}
		}

		public static void CopyKeyByPath(
			string sourcePath,
			string destinationPath,
			bool sourceMustExist)
		{
			if (string.IsNullOrEmpty(sourcePath) || string.IsNullOrEmpty(destinationPath))
				throw new ArgumentException("path cannot be null or empty");

			// Parsed outside the try, so a malformed path throws ArgumentException to the caller
			// before any key is opened.
			var (sourceRootKey, sourceSubKeyPath) = ParseRegistryPath(sourcePath);
			var (destinationRootKey, destinationSubKeyPath) = ParseRegistryPath(destinationPath);

			try
			{
				using var sourceKey = sourceRootKey.OpenSubKey(sourceSubKeyPath, false);
				if (sourceKey == null)
				{
					if (sourceMustExist)
						throw new DirectoryNotFoundException($"source registry path not found: {sourcePath}");
					
					// With sourceMustExist false, a missing source does nothing and creates no
					// destination key.
					return;
				}

				// Opens or creates the destination writable; same-named values are overwritten,
				// and values absent from the source stay.
				using var destinationKey = destinationRootKey.CreateSubKey(destinationSubKeyPath, true);
				CopyKeyRecursive(sourceKey, destinationKey);
			}
			finally
			{
				sourceRootKey?.Close();
				destinationRootKey?.Close();
			}
		}

		private static void CopyKeyRecursive(RegistryKey sourceKey, RegistryKey destinationKey)
		{
			foreach (var valueName in sourceKey.GetValueNames())
			{
				// DoNotExpandEnvironmentNames keeps %VAR% text literal, and GetValueKind keeps the
				// original type, so copied data matches the source.
				var value = sourceKey.GetValue(valueName, null, RegistryValueOptions.DoNotExpandEnvironmentNames);
				var valueKind = sourceKey.GetValueKind(valueName);
				destinationKey.SetValue(valueName, value, valueKind);
			}

			foreach (var subKeyName in sourceKey.GetSubKeyNames())
			{
				using var sourceSubKey = sourceKey.OpenSubKey(subKeyName, false);
				using var destinationSubKey = destinationKey.CreateSubKey(subKeyName, true);
				CopyKeyRecursive(sourceSubKey, destinationSubKey);
			}
		}

		public static (RegistryKey rootKey, string subKeyPath) ParseRegistryPath(string fullPath)
		{
			// Splits at the first backslash only: "hklm\SOFTWARE\A" gives "hklm" and "SOFTWARE\A";
			// a bare "HKLM" yields one part and throws.
			var parts = fullPath.Split(new[] { '\\' }, 2);
			if (parts.Length < 2)
				throw new ArgumentException(
					"invalid registry path format. Expected: HKEY_LOCAL_MACHINE\\SOFTWARE\\...",
					nameof(fullPath));

			// Upper-casing makes root names case-insensitive; HKEY_CURRENT_CONFIG has no short
			// alias below.
			var rootName = parts[0].ToUpperInvariant();
			var subKeyPath = parts[1];

			var rootKey = rootName switch
			{
				"HKEY_CLASSES_ROOT" or "HKCR" => Registry.ClassesRoot,
				"HKEY_CURRENT_USER" or "HKCU" => Registry.CurrentUser,
				"HKEY_LOCAL_MACHINE" or "HKLM" => Registry.LocalMachine,
				"HKEY_USERS" or "HKU" => Registry.Users,
				"HKEY_CURRENT_CONFIG" => Registry.CurrentConfig,
				_ => throw new ArgumentException($"unknown registry root: {rootName}", nameof(fullPath)),
			};

			return (rootKey, subKeyPath);
		}
	}
}
