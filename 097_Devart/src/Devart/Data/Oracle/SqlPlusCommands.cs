/*
 * Static lookup tables that map SQL*Plus command words, their abbreviations and a set of SQL and
 * PL/SQL keywords to integer codes, filled once in the static constructor. Codes in the 3000s mark
 * keywords such as SYSDATE, BEGIN or PROCEDURE; codes in the 5000s mark SQL*Plus commands.
 * Prefixes holds the script-run prefixes @ and @@. Commands holds whole words, with short and full
 * forms sharing one code.
 */
using System;
using Devart.Data.Oracle;

namespace Devart.Data.Oracle
{
	internal class SqlPlusCommands
	{
		/// <summary>
		/// Keyed by leading characters: @ maps to RunScript and @@ to RunRelativeScript.
		/// </summary>
		public static System.Collections.Hashtable Prefixes;
		/// <summary>
		/// Keyed by whole words; abbreviations map to the code of their full command, so DESC and
		/// DESCRIBE both give Describe (5016).
		/// </summary>
		public static System.Collections.Hashtable Commands;
		/// <summary>
		/// Keyword codes 3001 to 3021 cover names that are recognised but are not SQL*Plus
		/// commands.
		/// </summary>
		public const int SysDate = 3001;
		public const int User = 3002;
		public const int SysTimestamp = 3003;
		public const int Uid = 3004;
		public const int Begin = 3005;
		public const int End = 3006;
		public const int Declare = 3007;
		public const int Procedure = 3008;
		public const int Function = 3009;
		public const int Package = 3010;
		public const int Trigger = 3011;
		public const int Replace = 3012;
		public const int Body = 3013;
		public const int TypeKeyword = 3014;
		public const int Timestamp = 3015;
		public const int Java = 3016;
		public const int Compile = 3017;
		public const int Resolve = 3018;
		public const int NoForce = 3019;
		public const int Editionable = 3020;
		public const int NonEditionable = 3021;
		/// <summary>
		/// Unknown (5001) is not added to either table.
		/// </summary>
		public const int Unknown = 5001;
		public const int Accept = 5002;
		public const int Append = 5003;
		public const int Archive = 5004;
		public const int Attribute = 5005;
		public const int Break = 5006;
		public const int BTitle = 5007;
		public const int Change = 5008;
		public const int Clear = 5009;
		public const int Column = 5010;
		public const int Compute = 5011;
		public const int Connect = 5012;
		public const int Copy = 5013;
		public const int Define = 5014;
		public const int Delete = 5015;
		public const int Describe = 5016;
		public const int Disconnect = 5017;
		public const int Edit = 5018;
		public const int Execute = 5019;
		public const int Get = 5020;
		public const int Help = 5021;
		public const int Host = 5022;
		public const int Input = 5023;
		public const int List = 5024;
		public const int Password = 5025;
		public const int Pause = 5026;
		public const int Print = 5027;
		public const int Prompt = 5028;
		public const int Exit = 5029;
		public const int Recover = 5030;
		public const int Remark = 5031;
		public const int RepFooter = 5032;
		public const int RepHeader = 5033;
		public const int Run = 5034;
		public const int Save = 5035;
		public const int Set = 5036;
		public const int Show = 5037;
		public const int Shutdown = 5038;
		public const int Spool = 5039;
		/// <summary>
		/// Reached both from the @ prefix and from the START and STA words.
		/// </summary>
		public const int RunScript = 5040;
		/// <summary>
		/// Only the @@ prefix maps here; no word in Commands does.
		/// </summary>
		public const int RunRelativeScript = 5041;
		public const int StartUp = 5042;
		public const int Store = 5043;
		public const int Timing = 5044;
		public const int TTitle = 5045;
		public const int Undefine = 5046;
		public const int Variable = 5047;
		public const int Whenever = 5048;
		/// <summary>
		/// Shares 5048 with Whenever, so both names stand for the same code.
		/// </summary>
		public const int WheneverAlias = 5048;
		/// <summary>
		/// Runs once, before the class is first used. Hashtable.Add throws ArgumentException on a
		/// repeated key, and under case-insensitive comparison, keys that differ only in case count
		/// as repeats, so a duplicate entry here makes the type fail to initialise.
		/// </summary>
		static SqlPlusCommands()
		{
			// Both tables match keys without regard to case, as the other providers' token tables do.
			SqlPlusCommands.Prefixes = new System.Collections.Hashtable(System.StringComparer.OrdinalIgnoreCase);
			SqlPlusCommands.Commands = new System.Collections.Hashtable(System.StringComparer.OrdinalIgnoreCase);
			// @@ is a separate key from @, so a lookup has to use the whole prefix: @@ returns
			// 5041, not 5040.
			SqlPlusCommands.Prefixes.Add("@", 5040);
			SqlPlusCommands.Prefixes.Add("@@", 5041);
			// Keyword entries: built-in names such as SYSDATE and USER, block words such as BEGIN
			// and DECLARE, and object words such as PROCEDURE, PACKAGE and TYPE, each with its own
			// code.
			SqlPlusCommands.Commands.Add("SYSDATE", 3001);
			SqlPlusCommands.Commands.Add("USER", 3002);
			SqlPlusCommands.Commands.Add("SYSTIMESTAMP", 3003);
			SqlPlusCommands.Commands.Add("UID", 3004);
			SqlPlusCommands.Commands.Add("BEGIN", 3005);
			SqlPlusCommands.Commands.Add("END", 3006);
			SqlPlusCommands.Commands.Add("DECLARE", 3007);
			SqlPlusCommands.Commands.Add("PROCEDURE", 3008);
			SqlPlusCommands.Commands.Add("FUNCTION", 3009);
			SqlPlusCommands.Commands.Add("PACKAGE", 3010);
			SqlPlusCommands.Commands.Add("TRIGGER", 3011);
			SqlPlusCommands.Commands.Add("REPLACE", 3012);
			SqlPlusCommands.Commands.Add("BODY", 3013);
			SqlPlusCommands.Commands.Add("TYPE", 3014);
			SqlPlusCommands.Commands.Add("TIMESTAMP", 3015);
			SqlPlusCommands.Commands.Add("JAVA", 3016);
			SqlPlusCommands.Commands.Add("COMPILE", 3017);
			SqlPlusCommands.Commands.Add("RESOLVE", 3018);
			SqlPlusCommands.Commands.Add("NOFORCE", 3019);
			SqlPlusCommands.Commands.Add("EDITIONABLE", 3020);
			SqlPlusCommands.Commands.Add("NONEDITIONABLE", 3021);
			// SQL*Plus commands follow, usually as an abbreviation paired with the full word under
			// one code; for example, ACC and ACCEPT both give Accept (5002).
			SqlPlusCommands.Commands.Add("ACC", 5002);
			SqlPlusCommands.Commands.Add("ACCEPT", 5002);
			SqlPlusCommands.Commands.Add("A", 5003);
			SqlPlusCommands.Commands.Add("APPEND", 5003);
			SqlPlusCommands.Commands.Add("ARCHIVE", 5004);
			SqlPlusCommands.Commands.Add("ATTRIBUTE", 5005);
			SqlPlusCommands.Commands.Add("BRE", 5006);
			SqlPlusCommands.Commands.Add("BREAK", 5006);
			SqlPlusCommands.Commands.Add("BTI", 5007);
			SqlPlusCommands.Commands.Add("BTITLE", 5007);
			// Single letters are keys too: A, C, I, L and R give Append, Change, Input, List and
			// Run, and since lookups ignore case, c also gives Change.
			SqlPlusCommands.Commands.Add("C", 5008);
			SqlPlusCommands.Commands.Add("CHANGE", 5008);
			SqlPlusCommands.Commands.Add("CL", 5009);
			SqlPlusCommands.Commands.Add("CLEAR", 5009);
			SqlPlusCommands.Commands.Add("COL", 5010);
			SqlPlusCommands.Commands.Add("COLUMN", 5010);
			SqlPlusCommands.Commands.Add("COMP", 5011);
			SqlPlusCommands.Commands.Add("COMPUTE", 5011);
			SqlPlusCommands.Commands.Add("CONN", 5012);
			SqlPlusCommands.Commands.Add("CONNECT", 5012);
			SqlPlusCommands.Commands.Add("COPY", 5013);
			SqlPlusCommands.Commands.Add("DEF", 5014);
			SqlPlusCommands.Commands.Add("DEFINE", 5014);
			// DEL is stored alone, with no longer word mapped to Delete.
			SqlPlusCommands.Commands.Add("DEL", 5015);
			SqlPlusCommands.Commands.Add("DESC", 5016);
			SqlPlusCommands.Commands.Add("DESCRIBE", 5016);
			SqlPlusCommands.Commands.Add("DISC", 5017);
			SqlPlusCommands.Commands.Add("DISCONNECT", 5017);
			SqlPlusCommands.Commands.Add("ED", 5018);
			SqlPlusCommands.Commands.Add("EDIT", 5018);
			SqlPlusCommands.Commands.Add("EXEC", 5019);
			SqlPlusCommands.Commands.Add("EXECUTE", 5019);
			SqlPlusCommands.Commands.Add("GET", 5020);
			SqlPlusCommands.Commands.Add("HELP", 5021);
			SqlPlusCommands.Commands.Add("HO", 5022);
			SqlPlusCommands.Commands.Add("HOST", 5022);
			SqlPlusCommands.Commands.Add("I", 5023);
			SqlPlusCommands.Commands.Add("INPUT", 5023);
			SqlPlusCommands.Commands.Add("L", 5024);
			SqlPlusCommands.Commands.Add("LIST", 5024);
			SqlPlusCommands.Commands.Add("PASSW", 5025);
			SqlPlusCommands.Commands.Add("PASSWORD", 5025);
			SqlPlusCommands.Commands.Add("PAU", 5026);
			SqlPlusCommands.Commands.Add("PAUSE", 5026);
			SqlPlusCommands.Commands.Add("PRI", 5027);
			SqlPlusCommands.Commands.Add("PRINT", 5027);
			SqlPlusCommands.Commands.Add("PRO", 5028);
			SqlPlusCommands.Commands.Add("PROMPT", 5028);
			SqlPlusCommands.Commands.Add("RECOVER", 5030);
			SqlPlusCommands.Commands.Add("REM", 5031);
			SqlPlusCommands.Commands.Add("REMARK", 5031);
			SqlPlusCommands.Commands.Add("REPF", 5032);
			SqlPlusCommands.Commands.Add("REPFOOTER", 5032);
			SqlPlusCommands.Commands.Add("REPH", 5033);
			SqlPlusCommands.Commands.Add("REPHEADER", 5033);
			SqlPlusCommands.Commands.Add("R", 5034);
			SqlPlusCommands.Commands.Add("RUN", 5034);
			SqlPlusCommands.Commands.Add("SAV", 5035);
			SqlPlusCommands.Commands.Add("SAVE", 5035);
			SqlPlusCommands.Commands.Add("SET", 5036);
			SqlPlusCommands.Commands.Add("SHO", 5037);
			SqlPlusCommands.Commands.Add("SHOW", 5037);
			SqlPlusCommands.Commands.Add("SHUTDOWN", 5038);
			SqlPlusCommands.Commands.Add("SPO", 5039);
			SqlPlusCommands.Commands.Add("SPOOL", 5039);
			// START and STA share the RunScript code with the @ prefix, so any of the three yields
			// 5040.
			SqlPlusCommands.Commands.Add("STA", 5040);
			SqlPlusCommands.Commands.Add("START", 5040);
			SqlPlusCommands.Commands.Add("STARTUP", 5042);
			SqlPlusCommands.Commands.Add("STORE", 5043);
			SqlPlusCommands.Commands.Add("TIMI", 5044);
			SqlPlusCommands.Commands.Add("TIMING", 5044);
			SqlPlusCommands.Commands.Add("TTI", 5045);
			SqlPlusCommands.Commands.Add("TTITLE", 5045);
			SqlPlusCommands.Commands.Add("UNDEF", 5046);
			SqlPlusCommands.Commands.Add("UNDEFINE", 5046);
			SqlPlusCommands.Commands.Add("VAR", 5047);
			SqlPlusCommands.Commands.Add("VARIABLE", 5047);
			SqlPlusCommands.Commands.Add("WHENEVER", 5048);
			// EXIT and QUIT both give Exit (5029).
			SqlPlusCommands.Commands.Add("EXIT", 5029);
			SqlPlusCommands.Commands.Add("QUIT", 5029);
		}
	}
}
