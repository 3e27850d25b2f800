/*
 * Turns declarations chosen from a smart tag into SQL text fragments and returns them as
 * CompletionResult objects. GenerateText dispatches on an integer type to one of five builders: a
 * formatted column list, a parenthesised column list with VALUES, a SET list with a WHERE clause,
 * source text for one declaration, or parameter assignments for a procedure call. Names come
 * either from NameGenerator, using settings from CreateGenerationSettings, or from the name
 * converter followed by QuoteIdentifierIfNeeded. Values come from GenerateValue or
 * GetParamDefaultValue. The column-list builder changes shared option groups for the length of one
 * call and restores them in finally blocks.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

using Devart.SytaTor.CodeInsightHelpers;
using Devart.SytaTor.CodeInsightHelpers.SD;
using Devart.SytaTor.DeclarationRepository;
using Devart.Shell;

namespace Devart.SytaTor.ZalbeLia
{
	public partial class SmartTagTextGenerator
	{
		#region fields
		/// <summary>
		/// Resolved once in the constructor. Validate delimits raw column names before
		/// NameGenerator quotes them where needed.
		/// </summary>
		protected ISchemaObjectNameConverter nameConverter;

		/// <summary>
		/// Used only by GenerateInsert, with an insert-query start rule.
		/// </summary>
		protected ICodeFormatter formatter;

		/// <summary>
		/// Used to work out the column index of the syntax start position before formatting.
		/// </summary>
		protected IZalbeLiaWindowHost host;

		/// <summary>
		/// Backing field for NameGenerator, null until the property is first read.
		/// </summary>
		private NameGenerator nameGenerator;

		/// <summary>
		/// Set only in the constructor, through the private setter.
		/// </summary>
		protected IIocContainer Container
		{
			[System.Runtime.CompilerServices.MethodImpl(
				System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get;
			[System.Runtime.CompilerServices.MethodImpl(
				System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			private set;
		}
		/// <summary>
		/// Resolved from the container on first read and cached, so later reads return the same
		/// instance.
		/// </summary>
		protected NameGenerator NameGenerator
		{
			[System.Runtime.CompilerServices.MethodImpl(
				System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				if (nameGenerator == null)
				{
					nameGenerator = Container.Resolve<NameGenerator>();
				}
				return nameGenerator;
			}
		}
		#endregion

		#region public methods

		[System.Runtime.CompilerServices.MethodImpl(
			System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public SmartTagTextGenerator(IIocContainer container, IZalbeLiaWindowHost host, ICodeFormatter formatter)
		{
			// nameConverter is resolved at once, while NameGenerator is resolved only when first
			// used.
			this.Container = container;
			this.nameConverter = container.Resolve<ISchemaObjectNameConverter>();
			this.host = host;
			this.formatter = formatter;
		}

		[System.Runtime.CompilerServices.MethodImpl(
			System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public virtual CompletionResult GenerateText(int type, IList<IDeclaration> declarations, EntireContext contextInfo)
		{
			// Stays null for any type outside 1 to 5, and for type 4 with an empty list, so
			// callers must handle a null result.
			CompletionResult result = null;
			if (1 == type)
			{
				result = GenerateInsert(declarations, contextInfo);
			}
			else if (2 == type)
			{
				result = GenerateUpdate(declarations, contextInfo);
			}
			else if (3 == type)
			{
				result = GenerateUpdateSet(declarations);
			}
			else if (4 == type && declarations.Count > 0)
			{
				// Type 4 uses only the first declaration; the count check above keeps an empty
				// list from indexing out of range.
				result = GenerateSourceText(type, declarations[0], contextInfo);
			}
			else if (5 == type)
			{
				result = GenerateProcCall(declarations, contextInfo);
			}
			return result;
		}
		#endregion

		#region internal methods

		/// <summary>
		/// Exactly one typed name part gives AppendTable, and any other count gives AppendDatabase;
		/// for example, two parts give AppendDatabase.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(
			System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		protected virtual QualificationType GetColumnQualificationType(int enteredNameParts)
		{
			if (enteredNameParts == 1)
				return QualificationType.AppendTable;
			else
				return QualificationType.AppendDatabase;
		}

		[System.Runtime.CompilerServices.MethodImpl(
			System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		protected GenerationSettings CreateGenerationSettings(EntireContext contextInfo)
		{

			// Local owners are searched in the repository with the code context's mask, and only
			// the Result of that search goes into the settings.
			var localOwnersResult = ZalbeLiaExtensionUtils.GetLocalOwners(ServiceManager.GetService<IDeclarationRepository>(), contextInfo.SyntaxContext, contextInfo.Environment, contextInfo.CodeContext.LocalOwnersMask);

			// GenerateInsert and GenerateProcCall pass these settings to NameGenerator.Generate.
			// FullName is always true here, and DefaultOwners is taken for the position stored in
			// contextInfo.
			return new GenerationSettings
			{
				["FullName"] = true,
				["AvaliableTypes"] = ZalbeLiaExtensionUtils.GetAvaliableTypes(contextInfo.CodeContext),
				["DefaultOwners"] = contextInfo.Environment.GetDefaultOwners(contextInfo.Position),
				["LocalOwners"] = localOwnersResult.Result,
				["SyntaxContext"] = contextInfo.SyntaxContext,
				["CodeContext"] = contextInfo.CodeContext,
				["Environment"] = contextInfo.Environment
			};
		}

		[System.Runtime.CompilerServices.MethodImpl(
			System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private CompletionResult GenerateInsert(IList<IDeclaration> columnList, EntireContext contextInfo)
		{
			ISyntaxContext syntaxContext = contextInfo.SyntaxContext;
			// The option group is shared, so the changes below can be seen through it until the
			// outer finally puts the old values back.
			ZalbeLiaOptionGroup group = Container.Resolve<IZalbeLiaFactory>().Options as ZalbeLiaOptionGroup;

			//Advanced
			bool changeQualificationAppend = false;
			// Both original values are saved so the outer finally can restore them.
			bool bQualifyColumnName = group.QualifyColumnName;
			QualificationType qualificationType = group.QualificationType;

			try
			{
#pragma warning disable 618
				// If the user typed qualifier parts while column qualification is off,
				// qualification is forced on for this call only; one typed part gives AppendTable.
				if (syntaxContext.SearchCriteria.Count > 0 && !bQualifyColumnName)
				{
					changeQualificationAppend = true;
					group.QualifyColumnName = true;
					group.QualificationType = GetColumnQualificationType(syntaxContext.SearchCriteria.Count);
				}
#pragma warning restore 618
				StringBuilder columnNameBuilder = new StringBuilder();

				// Built once and reused for every column in the loop.
				GenerationSettings generationSettings = CreateGenerationSettings(contextInfo);

				// name columns
				for (int i = 0; i < columnList.Count; i++)
				{
					// Commas go only between items, so three columns give a,b,c before formatting.
					if (i > 0)
						columnNameBuilder.Append(",");
					// The cast requires every list entry to also be an ICompletionItem.
					columnNameBuilder.Append(this.NameGenerator.Generate((ICompletionItem)columnList[i], generationSettings).Text);
				}

				CodeFormatterSettings settings = new CodeFormatterSettings(StartParseRule.InsertQuery);
				// The formatter gets the syntax start position together with its column index,
				// which is computed through the host.
				settings.SetStartPosition(syntaxContext.Start, ZalbeLiaExtensionUtils.CalcColumnIndex(this.host, syntaxContext.Start));

				// The active format profile is shared, so its current line-break setting is saved
				// before it is changed.
				IProfileOptionGroup group1 = (IProfileOptionGroup)ServiceManager.Options.GetOptionGroup("FormatProfiles");
				bool breakLineVal = group1.ActiveProfile.GetValue<bool>("Select_SelectList_LineBreakBeforeFirstColumn");

				try
				{
					// Switched off only while FormatText runs; the inner finally restores the
					// saved value even if formatting throws.
					group1.ActiveProfile.SetValue("Select_SelectList_LineBreakBeforeFirstColumn", false);

					// format text
					return new CompletionResult(formatter.FormatText(columnNameBuilder.ToString(), (IOptionGroup)null, settings), 0);
				}
				finally
				{
					group1.ActiveProfile.SetValue("Select_SelectList_LineBreakBeforeFirstColumn", breakLineVal);
				}
			}
			finally
			{
				// Restores only when this call changed the options, so settings that were already
				// on are left as they were.
				if (changeQualificationAppend)
				{
					group.QualifyColumnName = bQualifyColumnName;
					group.QualificationType = qualificationType;
				}
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(
			System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private CompletionResult GenerateUpdate(IList<IDeclaration> columnList, EntireContext contextInfo)
		{
			// The two builders grow in step, so the n-th name matches the n-th value.
			StringBuilder columnName = new StringBuilder();
			StringBuilder columnValue = new StringBuilder();
			// False until the first column is written; after that, each further column is preceded
			// by a comma in both builders.
			bool bFirst = false;
			for (int i = 0; i < columnList.Count; i++)
			{
				// Entries that are not a ColumnDeclaration, and identity or computed columns, are
				// skipped in both lists.
				ColumnDeclaration column = columnList[i] as ColumnDeclaration;
				if (column != null && IsColumnAllowed(column))
				{
					if (bFirst)
					{
						columnName.Append(",");
						columnValue.Append(",");
					}
					else
					{
						bFirst = true;
					}

					string quotedName = nameConverter.Validate(column.Name, ValidateOptions.AllDelimiters | ValidateOptions.TokensOnSeparateLine);
					quotedName = NameGenerator.QuoteIdentifierIfNeeded(quotedName);
					columnName.Append(quotedName);
					columnValue.Append(GenerateValue(column));
				}
			}
			// For allowed columns a and b with values v1 and DEFAULT this gives " (a,b) VALUES
			// (v1,DEFAULT);". With no allowed columns it gives " () VALUES ();".
			return new CompletionResult(
				String.Format(CultureInfo.InvariantCulture, " ({0}) VALUES ({1});", columnName, columnValue), 0);
		}

		[System.Runtime.CompilerServices.MethodImpl(
			System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private CompletionResult GenerateProcCall(IList<IDeclaration> paramList, EntireContext contextInfo)
		{
			StringBuilder sb = new StringBuilder();
			GenerationSettings generationSettings = CreateGenerationSettings(contextInfo);

			for (int i = 0; i < paramList.Count; i++)
			{
				// The first parameter is preceded by a space and later ones by a comma, as in " p1
				// = v1,p2 = v2".
				sb.Append(i > 0 ? "," : " ");

				// A direct cast: an entry that is not a TypedDeclaration throws
				// InvalidCastException.
				var param = (TypedDeclaration)paramList[i];
				string paramName = NameGenerator.Generate((ICompletionItem)param, generationSettings).Text;
				sb.AppendFormat(CultureInfo.CurrentCulture, "{0} = {1}", paramName, GetParamDefaultValue(param));
			}

			return new CompletionResult(sb.ToString(), 0);
		}

		[System.Runtime.CompilerServices.MethodImpl(
			System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		protected virtual bool IsColumnAllowed(ColumnDeclaration column)
		{
			// A flag counts only if the declaration supports that property, so a column whose
			// properties do not support IsIdentity or IsComputed is allowed.
			IDeclarationProperties properties = column.Properties;

			bool isComputed = properties.IsPropertySupported("IsComputed") &&
			                  properties.GetProperty<bool>("IsComputed");

			bool isIdentity = properties.IsPropertySupported("IsIdentity") &&
			                  properties.GetProperty<bool>("IsIdentity");

			return !isIdentity && !isComputed;
		}

		[System.Runtime.CompilerServices.MethodImpl(
			System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		protected virtual string GetParamDefaultValue(TypedDeclaration typedObject)
		{
			// Overridable; the base version returns the data type's default text.
			return typedObject.DataTypeInfo.DefaultValue;
		}

		[System.Runtime.CompilerServices.MethodImpl(
			System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private string GenerateValue(ITypedDeclaration column, bool forceDefaultValue = false)
		{
			// A column with a default gives the keyword DEFAULT unless forceDefaultValue is set.
			// Otherwise the result is the data type's default text, or an empty string when there
			// is no type info. The WHERE clause passes true, so key conditions never get DEFAULT.
			if (!forceDefaultValue && column.Properties != null && column.Properties.IsPropertySupported("IsDefaultExist") &&
			    column.Properties.GetProperty<bool>("IsDefaultExist"))
			{
				return "DEFAULT";
			}

			if (column.DataTypeInfo != null)
				return column.DataTypeInfo.DefaultValue;

			return string.Empty;
		}

		[System.Runtime.CompilerServices.MethodImpl(
			System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private ColumnDeclaration GetColumnFromDeclaration(IDeclaration declaration)
		{
			// Follows IDeclarationReference links until a ColumnDeclaration is found. Returns null
			// when the chain ends at something that is neither a column nor a reference.
			ColumnDeclaration column = null;
			while (declaration != null)
			{
				column = declaration as ColumnDeclaration;
				if (column != null)
					break;
				var referenceObject = declaration as IDeclarationReference;
				declaration = referenceObject != null ? referenceObject.ReferencedDeclaration : null;
			}
			return column;
		}

		[System.Runtime.CompilerServices.MethodImpl(
			System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private CompletionResult GenerateUpdateSet(IList<IDeclaration> columnList)
		{
			StringBuilder builder1 = new StringBuilder();

			for (int i = 0; i < columnList.Count; i++)
			{
				IDeclaration declaration = columnList[i];
				// The column is reached through references, but the name written below is the list
				// entry's own Name, not the column's.
				ColumnDeclaration column = GetColumnFromDeclaration(declaration);

				if (column != null && IsColumnAllowed(column))
				{
					if (builder1.Length > 0)
					{
						builder1.Append(",");
					}

					string quotedName = nameConverter.Validate(declaration.Name, ValidateOptions.AllDelimiters | ValidateOptions.TokensOnSeparateLine);
					quotedName = NameGenerator.QuoteIdentifierIfNeeded(quotedName);
					string value = GenerateValue(column);
					builder1.AppendFormat("{0} = {1}", quotedName, value);
				}
			}

			// Used as the WHERE text when there is no primary key, or when none of its columns
			// appears in the list.
			string builder2 = "<Search Conditions>";
			if (columnList.Count > 0)
			{
				// The parent of the first entry is treated as the table for every entry, and the
				// cast requires that parent to be an ICompositeDeclaration.
				IList<IDeclaration> indexes = ((ICompositeDeclaration)columnList[0].Parent).Members.GetMembersOfType(DeclarationType.Index);
				// Only a primary-key index is used; other indexes are ignored.
				IndexDeclaration index = indexes != null && indexes.Count > 0 ? (IndexDeclaration)indexes.FirstOrDefault(p => ((IndexDeclaration)p).IsPrimaryKey) : null;

				if (index != null)
				{
					StringBuilder builder = new StringBuilder();
					foreach (string columnName in index.Columns)
					{
						// Key columns missing from the list are skipped; if none match, the
						// placeholder stays.
						var column = columnList.FirstOrDefault(candidate => candidate.Name == columnName);
						if (column != null)
						{
							if (builder.Length > 0)
							{
								builder.Append(" AND ");
							}
							// The cast requires the matching list entry itself to be typed. It is
							// not resolved through references the way the SET entries are.
							string value = GenerateValue((ITypedDeclaration)column, true);
							string quotedKeyName = nameConverter.Validate(column.Name, ValidateOptions.AllDelimiters | ValidateOptions.TokensOnSeparateLine);
							quotedKeyName = NameGenerator.QuoteIdentifierIfNeeded(quotedKeyName);
							// Key column names are quoted here, as in the SET list.
							builder.AppendFormat("{0} = {1}", quotedKeyName, value);
						}
					}
					if (builder.Length > 0)
						builder2 = builder.ToString();
				}
			}

			// Key matching uses the unfiltered list, so an identity key id is left out of SET but
			// still appears in WHERE, as in " SET a = v1 WHERE id = v2;".
			return
				new CompletionResult(
				String.Format(CultureInfo.InvariantCulture, " SET {0} WHERE {1};",
					builder1, builder2), 0);
		}
		#endregion
	}
}
