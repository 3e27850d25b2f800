/*
 * Holds settings for a rename and stores its four flags in a registry key as one DWORD named
 * "Options", where each set bit turns a flag off. OldName and NewName are not stored.
 */
using Microsoft.Win32;

namespace Devart.SytaTor
{
	public class RenameOptions
	{
		public string OldName;
		public string NewName;
		public bool ShowPreview;
		public bool LookInStrings;
		public bool LookInComments;
		public bool RenameOverloads;

		public void SaveToRegistry(RegistryKey key)
		{
			// Example: ShowPreview false and the rest true gives 1. All true gives 0, which is
			// also what loading a missing value produces.
			uint options = 0;
			if (!ShowPreview)
				options |= 1;
			if (!LookInStrings)
				options |= 2;
			if (!LookInComments)
				options |= 4;
			if (!RenameOverloads)
				options |= 8;
			key.SetValue("Options", options, RegistryValueKind.DWord);
		}

		public void LoadFromRegistry(RegistryKey key)
		{
			object val = key.GetValue("Options", 0);
			if (val is int) {
				int options = (int)val;
				ShowPreview = (options & 1) == 0;
				LookInStrings = (options & 2) == 0;
				LookInComments = (options & 4) == 0;
				RenameOverloads = (options & 8) == 0;
			}
		}
	}
}
