/*
 * Holds the string keys of the four ZalbeLia options pages as static fields. The private
 * constructor stops anyone from creating an instance.
 */
using System.Runtime.CompilerServices;

namespace App.Options
{
	internal sealed class SettingsKeys
	{
		public static readonly string GeneralPage = "Devart.SytaTor.Options.TextEditor.ZalbeLia.General";
		public static readonly string AdvancedPage = "Devart.SytaTor.Options.TextEditor.ZalbeLia.Advanced";
		public static readonly string ListMembersPage = "Devart.SytaTor.Options.TextEditor.ZalbeLia.ListMembers";
		public static readonly string AliasPage = "Devart.SytaTor.Options.TextEditor.ZalbeLia.Alias";

		[MethodImpl(MethodImplOptions.NoInlining)]
		private SettingsKeys()
		{
		}
	}
}
