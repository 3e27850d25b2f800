/*
 * Shared vocabulary for completion text generation: how a typed character is handled, a generator
 * contract that turns a completion item and settings into a result or a simple name, and string
 * keys naming generation settings.
 */
using System;
using Devart.SytaTor;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.LanguageService.Lexer;

namespace Devart.SytaTor.ZalbeLia.Core.Features.Common.Generators
{
	public enum CharBehaviour
	{
		Block,
		BlockAndMove,
		BlockIfLast,
		Cancel
	}

	public interface ICompletionTextGenerator
	{
		CompletionResult Generate(ICompletionItem item, GenerationSettings settings);

		string GenerateSimpleName(ICompletionItem item);
	}

	/// <summary>
	/// Each key's value equals its own name exactly, spelling included, so a key and a literal of
	/// the same text match.
	/// </summary>
	public static class GenerationSettingName
	{
		public const string GenerateAsClause = "GenerateAsClause";
		public const string LocalOwners = "LocalOwners";
		public const string CodeContext = "CodeContext";
		public const string Environment = "Environment";
		public const string SearchCriteria = "SearchCriteria";
		public const string GenerateAlias = "GenerateAlias";
		public const string ForceQuote = "ForceQuote";
		public const string QuotesKind = "QuotesKind";
		public const string FullName = "FullName";
		public const string AvaliableTypes = "AvaliableTypes";
		public const string ValidateTableVariable = "ValidateTableVariable";
		public const string DefaultOwners = "DefaultOwners";
		public const string NextWord = "NextWord";
		public const string InsertMode = "InsertMode";
		public const string CharData = "CharData";
		public const string QuoteFullName = "QuoteFullName";
	}
}
