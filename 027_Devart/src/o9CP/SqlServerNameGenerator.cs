/*
 * Builds the name text written for a SQL Server declaration and decides how much qualification it
 * gets. GenerateDeclarationInternal is the entry point. Table variables, macro variables, OLE DB
 * providers and collations are written without qualification. Linked-server objects get full name
 * parts when full names are needed. Schema children get either full parts, when another database
 * must be named, or a name from GenerateSchemaQualifiedName. Search criteria in the settings'
 * syntax context can force qualification and can suppress a database prefix. Anything not handled
 * falls back to the base generator.
 */
using System;
using Devart.SytaTor;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.ZalbeLia;
using Devart.SytaTor.ZalbeLia.SqlServer;
using Devart.Shell;

namespace o9CP
{
	internal class SqlServerNameGenerator : NameGenerator
    {
		public SqlServerNameGenerator(IIocContainer container) : base(container)
        {
			this.serverTypesTree = container.Resolve<IServerTypesTree>(new object[0]);
        }

		/// <summary>
		/// Follows Parent links up to the root declaration and reports whether that root is a
		/// linked server. The for header does all the walking.
		/// </summary>
		private bool IsLinkedServerObject(IDeclaration declaration)
		{
			IDeclaration declaration2;
			for (declaration2 = declaration; declaration2.Parent != null; declaration2 = declaration2.Parent)
			{
			}
			return declaration2.Type == DeclarationType.LinkedServer;
		}

		/// <summary>
		/// Linked-server objects always get 1. Otherwise Full gives 3, FullQuoted gives 4, and any
		/// other qualification type gives 1.
		/// </summary>
		protected override int GetDatabasePartsCount(IDeclaration declaration, QualificationType qualificationType)
		{
			int result = 1;
			if (!this.IsLinkedServerObject(declaration))
			{
				if (qualificationType == QualificationType.Full)
				{
					result = 3;
				}
				else if (qualificationType == QualificationType.FullQuoted)
				{
					result = 4;
				}
			}
			return result;
		}

		private ISyntaxContext GetSyntaxContext(GenerationSettings settings)
		{
			return settings.GetValueOrDefault<ISyntaxContext>("SyntaxContext");
		}

		/// <summary>
		/// A database qualifier is needed only when the object's database differs from the default
		/// database (compared case-insensitively through nameConverter) and is neither tempdb nor
		/// the fixed name below. Search criteria can then cancel it. One criterion equal to the
		/// database name gives false, and two or more criteria always give false. Example: default
		/// master, object in Sales, criterion "sales" gives false.
		/// </summary>
		private bool NeedDatabaseQualifier(IDeclaration c, GenerationSettings s)
		{
			IDeclaration database = c.GetDatabase();
			string defaultDatabase = base.GetDefaultDatabase(s);
			bool flag = database != null && nameConverter.Compare(database.Name, defaultDatabase, ValidateOptions.IgnoreCase | ValidateOptions.BreakOutOnDot | ValidateOptions.QuoteKeywords) != 0 && !database.Name.Equals("2C393F74-2B95-41A9-9854-71C8848697CB") && !database.Name.Equals("tempdb");
			if (flag)
			{
				ISyntaxContext syntaxContext = this.GetSyntaxContext(s);
				if (syntaxContext != null && syntaxContext.SearchCriteria != null)
				{
					if (syntaxContext.SearchCriteria.Count == 1)
					{
						flag = (nameConverter.Compare(database.Name, syntaxContext.SearchCriteria[0].Text, ValidateOptions.IgnoreCase | ValidateOptions.BreakOutOnDot | ValidateOptions.QuoteKeywords) != 0);
					}
					else if (syntaxContext.SearchCriteria.Count >= 2)
					{
						flag = false;
					}
				}
			}
			return flag;
		}

		/// <summary>
		/// Returns true only for a schema child whose grandparent is a database named by the last
		/// search criterion (ordinal, case-insensitive). With exactly two criteria, the first must
		/// also name the database's parent, or its TryGetServer result, and that declaration must
		/// be a server or linked server. With three or more criteria, only the last one is checked.
		/// </summary>
		private bool IsQualifiedBySearchCriteria(IDeclaration d, GenerationSettings s)
		{
			bool flag = false;
			if (d.Parent != null && d.Parent.Type == DeclarationType.Schema)
			{
				ISyntaxContext syntaxContext = this.GetSyntaxContext(s);
				if (syntaxContext != null && syntaxContext.SearchCriteria != null && syntaxContext.SearchCriteria.Count > 0)
				{
					IDeclaration parent = d.Parent?.Parent;
					if (syntaxContext.SearchCriteria.Count >= 1)
					{
						flag = (parent != null && parent.Type == DeclarationType.Database && string.Equals(syntaxContext.SearchCriteria[syntaxContext.SearchCriteria.Count - 1].Text, parent.Name, StringComparison.OrdinalIgnoreCase));
					}
					if (syntaxContext.SearchCriteria.Count == 2)
					{
						// With two qualifiers, the first must name the server or linked server
						// above the database. The parent checked before may be null when
						// reaching here.
						parent = (parent == null ? null : (parent.Parent ?? parent.TryGetServer()));
						flag = (flag && parent != null && (parent.Type == DeclarationType.LinkedServer || parent.Type == DeclarationType.Server) && string.Equals(syntaxContext.SearchCriteria[0].Text, parent.Name, StringComparison.OrdinalIgnoreCase));
					}
				}
			}
			return flag;
		}

		private string GetDefaultSchema(GenerationSettings s)
		{
			return s.GetValue<IDefaultNameMap>("DefaultOwners").GetCurrentOwner(DeclarationType.Schema);
		}

		/// <summary>
		/// The caller only reaches this with a schema parent, so declaration.Parent is non-null. An
		/// empty schema name is treated as the default schema, so on its own it never adds a
		/// prefix.
		/// </summary>
		private string GenerateSchemaQualifiedName(IDeclaration declaration, GenerationSettings settings)
		{
			SqlServerCompleteOptionGroup sqlServerCompleteOptionGroup = (SqlServerCompleteOptionGroup)options;
			string text = this.GetDefaultSchema(settings);
			string text2 = declaration.Parent.Name;
			if (string.IsNullOrEmpty(text2))
			{
				text2 = text;
			}
			// Mapped stored routines and mapped table-valued functions are always prefixed with
			// sys, whatever their own parent is.
			if (declaration.Type == DeclarationType.MappedStoredRoutine || declaration.Type == DeclarationType.MappedTableValuedFunction)
			{
				return base.Generate(settings, ValidateOptions.BreakOutOnDot, new NamePart[]
				{
					new NamePart
					{
						Name = "sys",
						Type = DeclarationType.Schema
					},
					new NamePart(declaration)
				});
			}
			// The schema is prepended if the option group asks for the default schema, if the
			// schema differs from the current default owner, if search criteria qualify the
			// object, or if the object is a scalar or table-valued function.
			if (sqlServerCompleteOptionGroup.IncludeDefaultSchema || text != text2 || this.IsQualifiedBySearchCriteria(declaration, settings) || declaration.Type == DeclarationType.Function || declaration.Type == DeclarationType.TableValuedFunction)
			{
				// Temp tables, whose names start with #, stay unqualified even when one of the
				// conditions above holds.
				if (declaration.Type == DeclarationType.Table && declaration.Name.StartsWith("#"))
				{
					return base.Generate(settings, ValidateOptions.BreakOutOnDot, new NamePart[]
					{
						new NamePart(declaration)
					});
				}
				return base.Generate(settings, ValidateOptions.BreakOutOnDot, new NamePart[]
				{
					new NamePart(declaration.Parent),
					new NamePart(declaration)
				});
			}
			return base.Generate(settings, ValidateOptions.BreakOutOnDot, new NamePart[]
			{
				new NamePart(declaration)
			});
		}

		protected override bool IsValidColumnParent(IDeclaration parent)
		{
			// Also accepts a parent whose name starts with #, which lets columns of temp tables
			// through.
			return base.IsValidColumnParent(parent) || parent.Name.StartsWith("#");
		}

		protected override string GenerateDeclarationInternal(IDeclaration declaration, GenerationSettings settings)
		{
			string text = string.Empty;
			// A variable that the server types tree reports as a table source is cased with the
			// variable text-case option. It is validated with keyword quoting only when
			// ValidateTableVariable is set.
			if (declaration.Type == DeclarationType.Variable && this.serverTypesTree.IsTableSource(declaration))
			{
				TextCase textCase = (TextCase)formatter.Options.GetValue("TextCase_Variable");
				text = formatter.FormatWordCase(declaration.Name, textCase);
				if (settings.GetValueOrDefault<bool>("ValidateTableVariable"))
				{
					text = nameConverter.Validate(text, ValidateOptions.BreakOutOnDot | ValidateOptions.QuoteKeywords);
				}
			}
			else if (declaration.Type == DeclarationType.MacrosVariable || declaration.Type == DeclarationType.SqlServerOleDbProvider || declaration.Type == DeclarationType.Collation)
			{
				text = declaration.Name;
			}
			else if (declaration.Type != DeclarationType.Column && !base.IsVariableOrParameter(declaration.Type) && base.NeedFullName(settings) && this.IsLinkedServerObject(declaration))
			{
				text = base.Generate(settings, ValidateOptions.BreakOutOnDot, base.GetFullNameParts(declaration, settings).ToArray());
			}
			else
			{
				// Schema children are qualified when full names are requested or when search
				// criteria already qualify them. The database qualifier decides between full parts
				// and schema-only qualification.
				if (declaration.Parent != null && declaration.Parent.Type == DeclarationType.Schema && (base.NeedFullName(settings) || this.IsQualifiedBySearchCriteria(declaration, settings)))
				{
					if (this.NeedDatabaseQualifier(declaration, settings))
					{
						text = base.Generate(settings, ValidateOptions.BreakOutOnDot, base.GetFullNameParts(declaration, settings).ToArray());
					}
					else
					{
						text = this.GenerateSchemaQualifiedName(declaration, settings);
					}
				}
				// An empty result, including every case where the schema branch was not taken,
				// goes to the base generator.
				if (string.IsNullOrEmpty(text))
				{
					text = base.GenerateDeclarationInternal(declaration, settings);
				}
			}
			return text;
		}

		private IServerTypesTree serverTypesTree;
	}

}
