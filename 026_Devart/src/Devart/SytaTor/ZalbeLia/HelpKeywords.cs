/*
 * Holds the string keys that name the code completion options pages in help lookups, as static
 * readonly fields.
 */
namespace Devart.SytaTor.ZalbeLia
{
	internal sealed class HelpKeywords
	{
		/// <summary>
		/// Private, so no instance can be created and callers use only the static fields.
		/// </summary>
		private HelpKeywords()
		{
		}

		public static readonly string OptionsZalbeLiaGeneral = "Devart.SytaTor.Options.TextEditor.ZalbeLia.General";
		public static readonly string OptionsZalbeLiaAdvanced = "Devart.SytaTor.Options.TextEditor.ZalbeLia.Advanced";
		public static readonly string OptionsZalbeLiaListMembers = "Devart.SytaTor.Options.TextEditor.ZalbeLia.ListMembers";
		public static readonly string OptionsZalbeLiaAlias = "Devart.SytaTor.Options.TextEditor.ZalbeLia.Alias";
		public static readonly string OptionZalbeLiaCaption = "Devart.SytaTor.Options.TextEditor.ZalbeLia.Caption";
	}
}
