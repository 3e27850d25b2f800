/*
 * Holds the help keyword strings as static fields, each built by prepending the shared
 * "Devart.SytaTor." prefix, so General becomes
 * "Devart.SytaTor.Options.TextEditor.ZalbeLia.General"; the private constructor keeps the class
 * from being instantiated.
 */
namespace Devart.SytaTor.ZalbeLia
{
    internal sealed class HelpKeywords
    {
        private HelpKeywords()
        {
        }

        private const string Prefix = "Devart.SytaTor.";

        public static readonly string OptionsZalbeLiaGeneral = Prefix + "Options.TextEditor.ZalbeLia.General";
        public static readonly string OptionsZalbeLiaAdvanced = Prefix + "Options.TextEditor.ZalbeLia.Advanced";
        public static readonly string OptionsZalbeLiaListMembers = Prefix + "Options.TextEditor.ZalbeLia.ListMembers";
        public static readonly string OptionsZalbeLiaAlias = Prefix + "Options.TextEditor.ZalbeLia.Alias";
        public static readonly string OptionZalbeLiaCaption = Prefix + "Options.TextEditor.ZalbeLia.Caption";
    }
}
