/*
 * Holds the four option-page keys shared by the help keyword tables; the private constructor
 * prevents creating instances.
 */
namespace ZalbeLiaHelpTopics
{
	internal sealed class ZalbeLiaOptionKeys
	{
		private ZalbeLiaOptionKeys()
		{
		}

		public static readonly string GeneralOptionsKey = "Devart.SytaTor.Options.TextEditor.ZalbeLia.General";
		public static readonly string AdvancedOptionsKey = "Devart.SytaTor.Options.TextEditor.ZalbeLia.Advanced";
		public static readonly string ListMembersOptionsKey = "Devart.SytaTor.Options.TextEditor.ZalbeLia.ListMembers";
		public static readonly string AliasOptionsKey = "Devart.SytaTor.Options.TextEditor.ZalbeLia.Alias";
	}
}
