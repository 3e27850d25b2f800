/*
 * Builds two case-tagged keyword tables used when splitting MySQL scripts. escapeCommands maps
 * escape sequences and quote or comment markers to codes, and clientCommands maps client command
 * words to codes. The static constructor copies entries from CommonKeywords and then adds its own.
 * ResolveEscapeCommand refines a token's code by its exact text, and the constants name the codes
 * used in both tables.
 */
using System.Collections;
using Devart.Common;
using CommonKeywords = Devart.Common.Devart.Data.MySql98838.a;

namespace Devart.Data.MySql.Devart.Data.MySql98838
{
  internal class CommandKeywords
  {
		public static Hashtable escapeCommands;
		public static Hashtable clientCommands;
    /// <summary>
    /// The code stored under ";" in escapeCommands.
    /// </summary>
    public const int StatementEndToken = 10010;
		public const int BeginKeyword = 3001;
		public const int CallKeyword = 3002;
		public const int EscapeFormat = 4001;
		public const int CharsetKeyword = 4002;
		public const int ClearKeyword = 4003;
		public const int ConnectKeyword = 4004;
		public const int DelimiterKeyword = 4005;
		public const int EditKeyword = 4006;
		public const int EgoKeyword = 4007;
		public const int ExitKeyword = 4008;
		public const int GoKeyword = 4009;
		public const int HelpKeyword = 4010;
		public const int NoPagerKeyword = 4011;
		public const int NoTeeKeyword = 4012;
		public const int PagerKeyword = 4013;
		public const int PrintKeyword = 4014;
		public const int PromptKeyword = 4015;
		public const int QuitKeyword = 4016;
		public const int RehashKeyword = 4017;
		public const int SourceKeyword = 4018;
		public const int StatusKeyword = 4019;
		public const int SystemKeyword = 4020;
		public const int TeeKeyword = 4021;
		public const int UseKeyword = 4022;
		public const int WarningsKeyword = 4023;
		public const int NoWarningKeyword = 4024;
		public const int DoCommandCode = 4025;
		/// <summary>
		/// Shares 4025 with DoCommandCode.
		/// </summary>
		public const int DoKeyword = 4025;
		public const int TableKeyword = 220;

		/// <summary>
		/// Runs once, before first use. Hashtable.Add throws ArgumentException on a key that is
		/// already present, so the added entries must not repeat copied ones. The exception is ";",
		/// which is set through the indexer so that it overwrites any copied entry.
		/// </summary>
		static CommandKeywords()
    {
			CommandKeywords.escapeCommands = SqlStringHelper.a(true);
			foreach (DictionaryEntry entry in CommonKeywords.bve)
				CommandKeywords.escapeCommands.Add(entry.Key,entry.Value);
			CommandKeywords.clientCommands = SqlStringHelper.a(true);
			foreach (DictionaryEntry entry in CommonKeywords.b)
				CommandKeywords.clientCommands.Add(entry.Key,entry.Value);
			CommandKeywords.escapeCommands.Add("`",10002);
			CommandKeywords.escapeCommands.Add( "--",10005);
			CommandKeywords.escapeCommands.Add( "#",10005);
			CommandKeywords.escapeCommands.Add( "/*!",10009);
			CommandKeywords.escapeCommands[";"] = 10010;
			// "\\c", "\\p", "\\r", "\\t" and "\\w" all get 4001 (EscapeFormat) here, and
			// ResolveEscapeCommand then tells them apart by their exact text.
			CommandKeywords.escapeCommands.Add( "\\c",4001);
			CommandKeywords.escapeCommands.Add( "\\p",4001);
			CommandKeywords.escapeCommands.Add( "\\r",4001);
			CommandKeywords.escapeCommands.Add( "\\t",4001);
			CommandKeywords.escapeCommands.Add( "\\w",4001);
			CommandKeywords.escapeCommands.Add( "\\d",4005);
			CommandKeywords.escapeCommands.Add( "\\e",4006);
			CommandKeywords.escapeCommands.Add( "\\q",4008);
			CommandKeywords.escapeCommands.Add( "\\g",4009);
			CommandKeywords.escapeCommands.Add( "\\h",4010);
			CommandKeywords.escapeCommands.Add( "\\n",4011);
			CommandKeywords.escapeCommands.Add( "\\#",4017);
			CommandKeywords.escapeCommands.Add( "\\.",4018);
			CommandKeywords.escapeCommands.Add( "\\s",4019);
			CommandKeywords.escapeCommands.Add( "\\!",4020);
			CommandKeywords.escapeCommands.Add( "\\u",4022);
			CommandKeywords.clientCommands.Add( "BEGIN",3001);
			CommandKeywords.clientCommands.Add( "CALL",3002);
			CommandKeywords.clientCommands.Add( "CHARSET",4002);
			CommandKeywords.clientCommands.Add( "CLEAR",4003);
			CommandKeywords.clientCommands.Add( "CONNECT",4004);
			CommandKeywords.clientCommands.Add( "DELIMITER",4005);
			CommandKeywords.clientCommands.Add( "EDIT",4006);
			CommandKeywords.clientCommands.Add( "EGO",4007);
			CommandKeywords.clientCommands.Add( "EXIT",4008);
			CommandKeywords.clientCommands.Add( "GO",4009);
			CommandKeywords.clientCommands.Add( "HELP",4010);
			CommandKeywords.clientCommands.Add( "NOPAGER",4011);
			CommandKeywords.clientCommands.Add( "NOTEE",4012);
			CommandKeywords.clientCommands.Add( "PAGER",4013);
			CommandKeywords.clientCommands.Add( "PRINT",4014);
			CommandKeywords.clientCommands.Add( "PROMPT",4015);
			CommandKeywords.clientCommands.Add( "QUIT",4016);
			CommandKeywords.clientCommands.Add( "REHASH",4017);
			CommandKeywords.clientCommands.Add( "SOURCE",4018);
			CommandKeywords.clientCommands.Add( "STATUS",4019);
			CommandKeywords.clientCommands.Add( "SYSTEM",4020);
			CommandKeywords.clientCommands.Add( "TEE",4021);
			CommandKeywords.clientCommands.Add( "USE",4022);
			CommandKeywords.clientCommands.Add( "WARNINGS",4023);
			CommandKeywords.clientCommands.Add( "NOWARNING",4024);
			CommandKeywords.clientCommands.Add( "DO",4025);
			// TABLE is the only word mapped outside the 3000 and 4000 ranges.
			CommandKeywords.clientCommands.Add( "TABLE",220);
		}

		/// <summary>
		/// Starts from the token's c code and overrides it for the listed texts. The switch is
		/// case-sensitive, so "\\c" gives 4003 (ClearKeyword) while "\\C" gives 4002
		/// (CharsetKeyword). Any other text, such as "\\d", keeps the token's own code.
		/// </summary>
		public static int ResolveEscapeCommand(StatementToken token)
    {
			int code = token.c;
			switch (token.b.ToString())
      {
        case "\\C":
					code = 4002;
					break;

        case "\\c":
					code = 4003;
					break;

        case "\\r":
					code = 4004;
					break;

        case "\\t":
					code = 4012;
					break;

        case "\\G":
					code = 4007;
					break;

        case "\\P":
					code = 4013;
					break;

        case "\\p":
					code = 4014;
					break;

        case "\\R":
					code = 4015;
					break;

        case "\\T":
					code = 4021;
					break;

        case "\\W":
					code = 4023;
					break;

        case "\\w":
					code = 4024;
					break;

        default:
					break;
			}
			return code;
		}
	}
}
