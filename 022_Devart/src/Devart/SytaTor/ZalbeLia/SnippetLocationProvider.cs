/*
 * Stores and reads each snippet provider's folder in the current user's registry, under the
 * shell's registry root, a CodeSnippets key and the provider's name. Reading falls back to a
 * default folder under common application data, and the default is written back to the registry so
 * later reads find it. Subclasses supply only the provider id and the name that selects their key.
 */
using System;
using Microsoft.Win32;
using Devart.Shell;
using Devart.Shell.Common;

namespace Devart.SytaTor.ZalbeLia
{
	public abstract class SnippetLocationProvider : ISnippetLocationProvider
	{
		private const string DirectoryPathValueName = "DirectoryPath";
		private const string CodeSnippetsKeyName = "CodeSnippets";

		public abstract Guid ProviderId { get; }

		protected abstract string ProviderName { get; }

		public string Path
		{
			get { return GetPath(); }
			// A null or empty value is ignored, so the stored path stays as it was.
			set
			{
				if (!string.IsNullOrEmpty(value))
					SetPath(value);
			}
		}

		private void SetPath(string path)
		{
			using (RegistryKey key = OpenProviderKey(true))
			{
				if (key == null)
				{
					// Creates the key with the default path, then tries once more. If the key still
					// cannot be opened, for example because the root key is missing, the path is
					// not stored.
					WriteDefaultPath();
					using (RegistryKey retryKey = OpenProviderKey(true))
						retryKey?.SetValue(DirectoryPathValueName, path);
					return;
				}

				key.SetValue(DirectoryPathValueName, path);
			}
		}

		private string GetPath()
		{
			string path = ReadPath();
			// For example, when the provider key does not exist, ReadPath returns null, and the
			// default folder is built, stored and returned.
			if (string.IsNullOrEmpty(path))
				path = WriteDefaultPath();

			return path;
		}

		private string WriteDefaultPath()
		{
			string path = GetDefaultPath();
			// Registry failures are traced and swallowed, so the caller still receives the default
			// path even when it could not be stored.
			try
			{
				// The shell root is only opened, not created; if it is missing, the
				// null-conditional chain skips the sub-keys and the value.
				using (RegistryKey rootKey = Registry.CurrentUser.OpenSubKey(ServiceManager.Shell.GetRegistryRoot(), true))
				using (RegistryKey snippetsKey = rootKey?.CreateSubKey(CodeSnippetsKeyName))
				using (RegistryKey providerKey = snippetsKey?.CreateSubKey(ProviderName))
				{
					providerKey?.SetValue(DirectoryPathValueName, path);
				}
			}
			catch (Exception ex)
			{
				Tracer.WriteException(ex);
			}

			return path;
		}

		private string GetDefaultPath()
		{
			return System.IO.Path.Combine(
				Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
				ServiceManager.Shell.ProductInfo.GetString(ProductInfoString.CompanyName),
				ServiceManager.Shell.ProductInfo.GetString(ProductInfoString.ConfigFolderName),
				"Snippets");
		}

		private string ReadPath()
		{
			using (RegistryKey key = OpenProviderKey(false))
			{
				// Yields null when the key is absent; a stored value that is not a string makes
				// the cast throw.
				return (string)key?.GetValue(DirectoryPathValueName);
			}
		}

		private RegistryKey OpenProviderKey(bool writable = false)
		{
			// This path has to match the chain of keys that WriteDefaultPath creates, or a stored
			// path would never be read back.
			string keyPath = ServiceManager.Shell.GetRegistryRoot() + "\\" + CodeSnippetsKeyName + "\\" + ProviderName;
			return Registry.CurrentUser.OpenSubKey(keyPath, writable);
		}
	}
}
