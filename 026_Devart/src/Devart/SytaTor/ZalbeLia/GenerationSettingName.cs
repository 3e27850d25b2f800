using System;

namespace Devart.SytaTor.ZalbeLia
{
	/// <summary>
	/// Defines setting names for generation.
	/// </summary>
	public static class GenerationSettingName
	{
		/// <summary>
		/// Determines if an AS clause should be generated.
		/// </summary>
		public const string GenerateAsClause = "GenerateAsClause";

		/// <summary>
		/// Defines sequence of local database object owners.
		/// </summary>
		public const string LocalOwners = "LocalOwners";

		/// <summary>
		/// Gets the syntax context.
		/// </summary>
		public const string SyntaxContext = "SyntaxContext";

		/// <summary>
		/// Gets Code Context.
		/// </summary>
		public const string CodeContext = "CodeContext";

		/// <summary>
		/// Gets the IZalbeLiaEnvironmentDescriptor.
		/// </summary>
		public const string Environment = "Environment";

		/// <summary>
		/// Determines if an alias should be generated.
		/// </summary>
		public const string GenerateAlias = "GenerateAlias";

		/// <summary>
		/// Setting key for forcing quotes around the generated name.
		/// </summary>
		public const string ForceQuote = "ForceQuote";

		/// <summary>
		/// Setting key for the kind of quotes to use.
		/// </summary>
		public const string QuotesKind = "QuotesKind";

		/// <summary>
		/// Setting key for generating the full name.
		/// </summary>
		public const string FullName = "FullName";

		/// <summary>
		/// Setting key spelled "AvaliableTypes"; the key text must match exactly wherever it is
		/// read.
		/// </summary>
		public const string AvaliableTypes = "AvaliableTypes";

		/// <summary>
		/// Determines if a local variable dependence should be verified.
		/// </summary>
		public const string ValidateTableVariable = "ValidateTableVariable";

		/// <summary>
		/// Defines sequence of default owners.
		/// </summary>
		public const string DefaultOwners = "DefaultOwners";

		/// <summary>
		/// Defines a value to be insterted in text for editing.
		/// </summary>
		public const string InsertMode = "InsertMode";

		/// <summary>
		/// Defines CharData for custom insert.
		/// </summary>
		public const string CharData = "CharData";
	}
}
