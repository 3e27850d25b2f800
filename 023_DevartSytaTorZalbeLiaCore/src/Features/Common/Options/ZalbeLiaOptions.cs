/*
 * Option enums for name qualification, for when to quote identifiers, and for alias handling.
 */
namespace Devart.SytaTor.ZalbeLia.Core.Features.Common.Options
{
	public enum QualificationType
	{
		AppendTable,
		AppendSchema,
		AppendDatabase,
		NoQualify
	}

	public enum QuoteCondition
	{
		WhenRequired,
		Allways,
		WhenConcursWithKeyword
	}

	public enum AliasActionType : byte
	{
		Custom,
		NoAlias
	}
}
