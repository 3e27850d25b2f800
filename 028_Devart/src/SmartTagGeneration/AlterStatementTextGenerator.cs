/*
 * Turns the stored source text of a function, procedure, trigger or view into ALTER statements for
 * a smart tag. GenerateSourceText reads the SourceText property as an array of parts.
 * GeneratorCustomText tokenizes each part, finds CREATE and the object name after the object-kind
 * keyword, puts the converter's qualified name in place of that name and ALTER in place of CREATE,
 * and reports a caret offset. The converted parts are joined, each one followed by GO. Columns
 * without type info and timestamp columns are excluded.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Linq;

using Antlr.Runtime;

using Devart.SytaTor;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.ZalbeLia;
using Devart.SytaTor.LanguageService.SqlServer;
using Devart.Shell;
using Devart.Shell.Common;
using Devart.SytaTor.LanguageService.Lexer;
using Devart.Shell.LanguageService;

using SqlDmlOptionGroup = Devart.SytaTor.ZalbeLia.SqlServer.SqlServerCompleteOptionGroup;
using Devart.SytaTor.ZalbeLia.SqlServer;

namespace SmartTagGeneration
{
	internal class AlterStatementTextGenerator : SmartTagTextGenerator
	{
		private const int CreateTokenType = 390;
		private const int FunctionTokenType = 850;
		private const int ProcTokenType = 1263;
		private const int ProcedureTokenType = 1261;
		private const int TriggerTokenType = 1632;
		private const int ViewTokenType = 1703;
		private const int SemicolonTokenType = 59;

		private const int SourceTextInsertType = 4;
		private const int TableViewPriorityInsertType = 2;
		private const string SourceTextProperty = "SourceText";
		private const ValidateOptions NameValidateOptions = (ValidateOptions)40;

		public AlterStatementTextGenerator(IIocContainer container, IZalbeLiaWindowHost outputWindow, ICodeFormatter codeFormatter)
                    : base(container, outputWindow, codeFormatter)
		{
		}

		private CompletionResult GeneratorCustomText(string text, IDeclaration declaration)
		{
			// All offsets below refer to the trimmed text, so trimming must happen before
			// tokenizing; an empty or whitespace-only part yields null.
			string trimmedText = text.Trim();
			if (string.IsNullOrEmpty(trimmedText))
				return null;

			var tokenSource = Container.Resolve<ITokenSourceProvider>().GetTokens(trimmedText, true);
			// -1 marks each offset as not yet found.
			int createOffset = -1;
			int wait_startOffset = -1;
			int wait_finishOffset = -1;
			bool second_stage = false;

			while (tokenSource.NextToken())
			{
				int tokenType = ((ICodeToken)(tokenSource.CurrentToken)).Type;
				if (tokenType == CreateTokenType)
				{
					// If CREATE appears more than once before the name scan stops, the last one is
					// used.
					createOffset = tokenSource.TextSource.GetOffset(tokenSource.CurrentToken.Start);
					continue;
				}
				// The object-kind keyword (PROCEDURE, VIEW and so on) starts the name scan.
				// Identifier and string tokens after it extend the name, semicolons and dots are skipped,
				// and the first other token ends it.
				if (IsObjectKindKeyword(declaration.Type, tokenType))
				{
					second_stage = true;
					continue;
				}
				if (second_stage)
				{
					// The name starts at the first token after the keyword, even a token that then
					// stops the scan; in that case the finish offset stays -1 and the part yields
					// null.
					if (wait_startOffset < 0)
						wait_startOffset = tokenSource.TextSource.GetOffset(tokenSource.CurrentToken.Start);

					// Both identifier and string tokens extend the name, so the finish offset
					// moves to the end of the last one seen.
					if (SqlServerSyntaxSchema.Instance.IsIdentifier(tokenType, true) || TokenInfo.IsString(tokenType))
					{
						wait_finishOffset = tokenSource.TextSource.GetOffset(tokenSource.CurrentToken.End);
					}
					else
						if (tokenType == SemicolonTokenType || trimmedText[tokenSource.TextSource.GetOffset(tokenSource.CurrentToken.Start)] == '.')
						{
							// The dot test reads the character at the token's start in
							// trimmedText, so a name such as s.p keeps extending across its dot.
							continue;
						}
						else break;
				}
			}
			// Null when the keyword never appeared or no identifier or string token followed it.
			if (wait_startOffset < 0 || wait_finishOffset < 0)
				return null;
	
			// Example: a name spanning offsets 17 to 24 gives len 7. If it is replaced by a
			// 9-character name, the caret is 24 - (7 - 9) - 1 = 25. That is 17 + 9, moved left by
			// one for ALTER, which is the end of the new name.
			int len = wait_finishOffset - wait_startOffset;
			string qualifiedName = string.Empty;
			// For a schema parent, the name is built from both names in Normal format; otherwise
			// only the declaration's own name is validated with NameValidateOptions.
			if (declaration.Parent != null && declaration.Parent.Type == DeclarationType.Schema)
				qualifiedName = nameConverter.Build(SchemaObjectNameFormat.Normal, declaration.Parent.Name, declaration.Name);		
			else
				qualifiedName = nameConverter.Validate(declaration.Name, NameValidateOptions);

			// The name is replaced first because it comes after CREATE, so createOffset is still valid.
			// The caret moves back by the change in name length and by one more for CREATE (6)
			// becoming ALTER (5).
			return new CompletionResult(trimmedText.Remove(wait_startOffset, len).Insert(wait_startOffset, qualifiedName)						.Remove(createOffset, 6).Insert(createOffset, "ALTER"), wait_finishOffset - (len - qualifiedName.Length) - (6 - "ALTER".Length));
		}

		private bool IsObjectKindKeyword(BitSet type, int tokenType)
		{
			if (type == DeclarationType.Function || type == DeclarationType.TableValuedFunction)
			{
				return tokenType == FunctionTokenType;
			}
			else if (type == DeclarationType.Procedure)
			{
				// Procedures accept either of two keyword token types. Declaration types not
				// listed here give false, so their parts never convert.
				return tokenType == ProcTokenType || tokenType == ProcedureTokenType;
			}
			else if (type == DeclarationType.Trigger)
				return tokenType == TriggerTokenType;
			else if (type == DeclarationType.View)
				return tokenType == ViewTokenType;
			return false;
		}

		protected override CompletionResult GenerateSourceText(int insertType, IDeclaration declaration, EntireContext context)
		{
			string[] code = null;
			// Only SourceTextInsertType asks for source text. Any other insert type, a null
			// declaration, or a missing or null SourceText property yields null.
			if ((insertType != SourceTextInsertType) || (declaration == null))
				return null;
			if (!declaration.Properties.IsPropertySupported(SourceTextProperty))
				return null;
			if ((code = declaration.Properties.GetProperty<string[]>(SourceTextProperty)) == null)
				return null;
			StringBuilder sb = new StringBuilder();
			int caretOffset = 0;
			for (int i = 0; i < code.Length; ++i)
			{
				// Parts that fail to convert are skipped and add no separator.
				var partResult = GeneratorCustomText(code[i], declaration);
				if (partResult != null)
				{
					// The first converted part sits at offset 0 of the result, so its caret offset
					// needs no adjustment.
					if (sb.Length == 0)
					{
						// The caret is taken from the first part that converts.
						caretOffset = partResult.CaretOffset;
					}
					else 
						sb.Append("\r\n\r\n");
					sb.Append(partResult.Text);
					// Each converted part is followed by a blank line and GO, and later parts get
					// another blank line before them, giving part, blank, GO, blank, next part.
					sb.Append("\r\n\r\n");					
					sb.Append("GO");
				}
			}
			var sourceText = sb.ToString();
			// If no part converts, the builder is empty and null is returned.
			if (string.IsNullOrEmpty(sourceText))
				return null;
			return new CompletionResult(sourceText, caretOffset);
		}

		protected override QualificationType GetColumnQualificationType(int insertType)
		{
			if (insertType == TableViewPriorityInsertType)
				return QualificationType.TableViewPriority;

			return base.GetColumnQualificationType(insertType);
		}

		private string GetNowDateTime(string key)
		{
			return DateTimeHelper.GetNowDateTime(key);
		}

		protected override bool IsColumnAllowed(ColumnDeclaration column)
		{
			// Columns without type info and timestamp columns, matched in any case, are excluded
			// before the base check runs.
			return (column.DataTypeInfo != null
				&& !column.DataTypeInfo.Name.Equals("timestamp", StringComparison.InvariantCultureIgnoreCase)
				&& base.IsColumnAllowed(column));
		}
	}
}
