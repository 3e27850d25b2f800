using System;
using System.Threading.Tasks;
using Devart.Shell.Common;

namespace Devart.SytaTor.ZalbeLia
{
	public enum ObjectProviderTextType
	{
		None,
		Alter,
		Ddl,
		AlterFromExec
	}
	
	/// <summary>
	/// Bit flags, so one match can combine several kinds; for example FullMatch with StartEntry is
	/// 0x41.
	/// </summary>
	[Flags]
	public enum MatchType
	{
		None = 0,
		StartEntry = 0x1,
		MiddleEntryCapitalFirst = 0x2,
		MiddleEntryLowerFirst = 0x4,
		CapitalLetters = 0x8,
		FirstLetters = 0x10,
		ContainsIgnoredSymbols = 0x20,
		FullMatch = 0x40,
		PartialMatch = 0x80,
		LowPriority = 0x100,
		// The whole name typed from its first letter (the names filter's match of the full text).
		FullMatchLowerFirst = FullMatch | StartEntry
	}
	
	public interface ISqlObjectProvider
	{
		Guid ProviderId { get; }
		string DatabaseName { get; }
		/// <summary>
		/// The optional textType defaults to None, so calls without an argument request plain
		/// object text.
		/// </summary>
		Task<string> GetObjectTextByPos(ObjectProviderTextType textType = ObjectProviderTextType.None);
		/// <summary>
		/// A null type argument is the default, so callers may omit the filter.
		/// </summary>
		Task<IDbObjectModel> GetObjectModelByPos(BitSet type = null);
	}
}
