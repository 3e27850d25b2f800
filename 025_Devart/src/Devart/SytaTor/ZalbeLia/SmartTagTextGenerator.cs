/*
 * Builds the text that a smart tag inserts for a set of declarations, choosing the generator by an
 * integer type code: a column list, an INSERT or UPDATE statement, source text for one
 * declaration, or a list of argument assignments. Names are unquoted and re-quoted through the
 * name converter and NameGenerator, and values come from column or data-type defaults. The column
 * list is formatted with the code formatter while two option values are switched temporarily and
 * restored in finally blocks. Every result is a CompletionResult with offset 0.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Devart.SytaTor.DeclarationRepository;
using Devart.Shell;

namespace Devart.SytaTor.ZalbeLia
{
  public partial class SmartTagTextGenerator
  {
    private const string ListSeparator = ",";
    private const string CommentsFormat = "{0} - {1}{2}";
    private const string ColumnNotNullTag = "NOT NULL";
    private const string InsertStatementPattern = " ({0}) VALUES ({1});";
    private const string UpdateStatementPattern = " SET {0} WHERE {1};";
    private const string AssignPattern = "{0} = {1}";
    /// <summary>
    /// These codes are the values GenerateText accepts in its type argument.
    /// </summary>
    private const int ColumnListSnippet = 1;
    private const int InsertStatementSnippet = 2;
    private const int UpdateStatementSnippet = 3;
    private const int SourceTextSnippet = 4;
    private const int ArgumentsListSnippet = 5;
    private NameGenerator nameGenerator;
    protected ISchemaObjectNameConverter nameConverter;
    protected ICodeFormatter formatter;
    protected IZalbeLiaWindowHost host;

    public SmartTagTextGenerator(IIocContainer container, IZalbeLiaWindowHost host, ICodeFormatter formatter)
    {
      Container = container;
      nameConverter = container.Resolve<ISchemaObjectNameConverter>();
      this.host = host;
      this.formatter = formatter;
    }

    protected IIocContainer Container { get; private set; }

    /// <summary>
    /// Resolved from the container on first use and reused after that.
    /// </summary>
    protected NameGenerator NameGenerator
    {
      get
      {
        if (nameGenerator == null)
          nameGenerator = Container.Resolve<NameGenerator>();

        return nameGenerator;
      }
    }

    /// <summary>
    /// Returns null for an unknown type code, and also for the source text code when the list is
    /// empty, since that generator uses only the first declaration.
    /// </summary>
    public virtual CompletionResult GenerateText(int type, IList<IDeclaration> declarations, EntireContext contextInfo)
    {
      CompletionResult result = null;

      if (type == ColumnListSnippet)
      {
        result = GenerateColumnList(declarations, contextInfo);
      }
      else if (type == InsertStatementSnippet)
      {
        result = GenerateInsertStatement(declarations, contextInfo);
      }
      else if (type == UpdateStatementSnippet)
      {
        result = GenerateUpdateStatement(declarations);
      }
      else if (type == SourceTextSnippet && declarations.Count > 0)
      {
        result = GenerateSourceText(type, declarations[0], contextInfo);
      }
      else if (type == ArgumentsListSnippet)
      {
        result = GenerateArgumentsList(declarations, contextInfo);
      }

      return result;
    }

    /// <summary>
    /// One entered name part qualifies columns with the table; any other count qualifies them with
    /// the database.
    /// </summary>
    protected virtual QualificationType GetColumnQualificationType(int enteredNameParts)
    {
      if (enteredNameParts == 1)
        return QualificationType.AppendTable;
      else
        return QualificationType.AppendDatabase;
    }

    /// <summary>
    /// Bundles the caret's syntax context, code context, environment and owners into the settings
    /// NameGenerator uses. Requires CodeContext and Environment to be set on the context.
    /// </summary>
    protected GenerationSettings CreateGenerationSettings(EntireContext contextInfo)
    {
      var localOwners = ZalbeLiaExtensionUtils.GetLocalOwners(ServiceManager.GetService<IDeclarationRepository>(), contextInfo.SyntaxContext, contextInfo.Environment, contextInfo.CodeContext.LocalOwnersMask);
      return new GenerationSettings()
      {
        ["FullName"] = true,
        ["AvaliableTypes"] = ZalbeLiaExtensionUtils.GetAvaliableTypes(contextInfo.CodeContext),
        ["DefaultOwners"] = contextInfo.Environment.GetDefaultOwners(contextInfo.Position),
        ["LocalOwners"] = localOwners.Result,
        ["SyntaxContext"] = contextInfo.SyntaxContext,
        ["CodeContext"] = contextInfo.CodeContext,
        ["Environment"] = contextInfo.Environment,
      };
    }

    private CompletionResult GenerateColumnList(IList<IDeclaration> columnList, EntireContext contextInfo)
    {
      var syntaxContext = contextInfo.SyntaxContext;
      ZalbeLiaOptionGroup options = Container.Resolve<IZalbeLiaFactory>().Options as ZalbeLiaOptionGroup;
      bool needRestore = false;
      bool restoreQualifyColumnName = options.QualifyColumnName;
      QualificationType restoreQualificationType = options.QualificationType;

      try
      {
        // Qualification is forced on only when the user typed name parts and it is off in options;
        // the finally block restores both option values only in that case, so a user setting that
        // was already on is left alone.
        if (syntaxContext.SearchCriteria.Count > 0 && !restoreQualifyColumnName)
        {
          needRestore = true;
          options.QualifyColumnName = true;
          options.QualificationType = GetColumnQualificationType(syntaxContext.SearchCriteria.Count);
        }

        var nameBuilder = new StringBuilder();
        GenerationSettings generationSettings = CreateGenerationSettings(contextInfo);
        for (int i = 0; i < columnList.Count; i++)
        {
          if (i > 0)
            nameBuilder.Append(ListSeparator);

          nameBuilder.Append(NameGenerator.Generate((ICompletionItem)columnList[i], generationSettings).Text);
        }

        var settings = new CodeFormatterSettings(Container, StartParseRule.SqlBatch);
        // The start column lets the formatter lay out the list to match where the inserted text
        // begins.
        settings.SetStartPosition(syntaxContext.Start, ZalbeLiaExtensionUtils.CalcColumnIndex(host, syntaxContext.Start));
        var profile = (IProfileOptionGroup) ServiceManager.Options.GetOptionGroup("FormatProfiles");
        var lineBreakBeforeFirstColumn = profile.ActiveProfile.GetValue<bool>("Select_SelectList_LineBreakBeforeFirstColumn");
        try
        {
          // The profile value is switched off only while formatting, so the list stays on the line
          // where it is inserted; the finally block restores the user's value even if formatting
          // throws.
          profile.ActiveProfile.SetValue("Select_SelectList_LineBreakBeforeFirstColumn", false);
          var result = formatter.FormatText(nameBuilder.ToString(), null, settings);
          return new CompletionResult(result, 0);
        }
        finally
        {
          profile.ActiveProfile.SetValue("Select_SelectList_LineBreakBeforeFirstColumn", lineBreakBeforeFirstColumn);
        }
      }
      finally
      {
        if (needRestore)
        {
          options.QualifyColumnName = restoreQualifyColumnName;
          options.QualificationType = restoreQualificationType;
        }
      }
    }
    
    private CompletionResult GenerateInsertStatement(IList<IDeclaration> columnList, EntireContext contextInfo)
    {
      StringBuilder nameBuilder = new StringBuilder();
      StringBuilder valueBuilder = new StringBuilder();

      // A flag is used instead of i > 0 because skipped columns mean the first written column need
      // not be at index 0.
      bool appendSeparator = false;
      for (int i = 0; i < columnList.Count; i++)
      {
        ColumnDeclaration column = columnList[i] as ColumnDeclaration;
        
        // Non-column declarations and identity or computed columns are left out. Example: Id
        // (identity), Name, Age gives " (Name,Age) VALUES (v1,v2);", and an empty result gives "
        // () VALUES ();".
        if(column == null || !IsColumnAllowed(column))
          continue;

        if (appendSeparator == true)
        {
          nameBuilder.Append(ListSeparator);
          valueBuilder.Append(ListSeparator);
        } else
          appendSeparator = true;

        // Unquoting first and then quoting through NameGenerator gives one consistent quoting
        // style whatever form the name was stored in.
        string quotedName = nameConverter.Validate(column.Name, ValidateOptions.AdaptToMixedMode | ValidateOptions.UnquoteName);
        quotedName = NameGenerator.QuoteIdentifier(quotedName);
        nameBuilder.Append(quotedName);
        valueBuilder.Append(GetColumnDefaultValue(column));
      }
      
      return new CompletionResult(string.Format(CultureInfo.InvariantCulture, 
                                                InsertStatementPattern, nameBuilder,
                                                valueBuilder), 0);
    }

    private CompletionResult GenerateArgumentsList(IList<IDeclaration> paramList, EntireContext contextInfo)
    {
      StringBuilder paramValue = new StringBuilder();
      GenerationSettings generationSettings = CreateGenerationSettings(contextInfo);
      for (int i = 0; i < paramList.Count; i++)
      {
        // The first argument is preceded by a space and the others by a comma, so two parameters
        // @a and @b give " @a = x,@b = y".
        paramValue.Append((i > 0) ? ListSeparator : " "); //Space
        // Each declaration must be a TypedDeclaration, otherwise the cast throws.
        TypedDeclaration param = (TypedDeclaration) paramList[i];
        string paramName = NameGenerator.Generate(param, generationSettings).Text;
        paramValue.AppendFormat(CultureInfo.CurrentCulture,
                                AssignPattern, paramName, GetParamDefaultValue(param));
      }
      return new CompletionResult(paramValue.ToString(), 0);
    }

    /// <summary>
    /// A property the provider does not support counts as false, so such columns are allowed.
    /// </summary>
    protected virtual bool IsColumnAllowed(ColumnDeclaration column)
    {
      IDeclarationProperties properties = column.Properties;
      bool isIdentity = properties.IsPropertySupported("IsIdentity") &&
        properties.GetProperty<bool>("IsIdentity");
      bool isComputed = properties.IsPropertySupported("IsComputed") &&
        properties.GetProperty<bool>("IsComputed");
      return !isIdentity && !isComputed;
    }

    protected virtual string GetParamDefaultValue(TypedDeclaration typedObject)
    {
      return typedObject.DataTypeInfo.DefaultValue;
    }

    /// <summary>
    /// Returns the DEFAULT keyword for a column that has a default, unless onlyValue is set, as it
    /// is for WHERE conditions, where a literal value is needed. Otherwise it returns the data
    /// type's default value, or an empty string when no type info exists.
    /// </summary>
    private string GetColumnDefaultValue(ITypedDeclaration typedObject, bool onlyValue = false)
    {
      if (!onlyValue && typedObject.Properties != null)
      {
        if (typedObject.Properties.IsPropertySupported("IsDefaultExist") &&
          typedObject.Properties.GetProperty<bool>("IsDefaultExist"))
          return "DEFAULT";
      }

      if (typedObject.DataTypeInfo != null)
        return typedObject.DataTypeInfo.DefaultValue;

      return string.Empty;
    }

    /// <summary>
    /// Follows declaration references until it reaches a column. Returns null when the chain ends
    /// or hits a declaration that is neither a column nor a reference.
    /// </summary>
    private ColumnDeclaration GetRealColumn(IDeclaration column)
    {
      ColumnDeclaration columnInfo = null;
      while (column != null)
      {
        columnInfo = column as ColumnDeclaration;
        if (columnInfo != null)
          break;

        var refDeclaration = column as IDeclarationReference;
        column = refDeclaration != null ? refDeclaration.ReferencedDeclaration : null;
      }

      return columnInfo;
    }

    private CompletionResult GenerateUpdateStatement(IList<IDeclaration> columnList)
    {
      StringBuilder assignments = new StringBuilder();

      for (int i = 0; i < columnList.Count; i++)
      {
        // The assignment uses the selected declaration's own name, while the allowance check and
        // default value come from the column it resolves to.
        var column = columnList[i];
        var resColumn = GetRealColumn(column);

        if (resColumn == null || !IsColumnAllowed(resColumn))
          continue;

        if (assignments.Length > 0)
          assignments.Append(ListSeparator);

        string colName = nameConverter.Validate(column.Name, ValidateOptions.AdaptToMixedMode | ValidateOptions.UnquoteName);
        colName = NameGenerator.QuoteIdentifier(colName);
        string defaultValue = GetColumnDefaultValue(resColumn);
        assignments.AppendFormat(AssignPattern, colName, defaultValue);
      }

      // This placeholder text stays unless a primary key is found and at least one of its columns
      // is in the selection.
      string whereStatement = "<Search Conditions>";
      if (columnList.Count > 0)
      {
        // get primary key
        var indexes = ((ICompositeDeclaration)columnList[0].Parent).Members.GetMembersOfType(DeclarationType.Index);
        var primaryKey = (indexes != null && indexes.Count > 0) ? 
          (IndexDeclaration)indexes.FirstOrDefault(index => ((IndexDeclaration)index).IsPrimaryKey) : null;
        if (primaryKey != null)
        {
          var rewhere = new StringBuilder();
          // Key columns are matched by name and are not passed through IsColumnAllowed. With key
          // Id (identity) and selection Id, Name, the result is " SET Name = v WHERE Id = v0;": Id
          // is skipped in SET but still appears in WHERE.
          foreach (var columnName in primaryKey.Columns)
          {
            // Key columns not in the selection are left out. If none are selected, the placeholder
            // text stays.
            var keyColumn = columnList.FirstOrDefault(candidate => candidate.Name == columnName);
            if (keyColumn != null)
            {
              if (rewhere.Length > 0)
                rewhere.Append(" AND ");

              string defaultValue = GetColumnDefaultValue((ITypedDeclaration)keyColumn, true);
              string quotedName = nameConverter.Validate(keyColumn.Name, ValidateOptions.AdaptToMixedMode | ValidateOptions.UnquoteName);
              quotedName = NameGenerator.QuoteIdentifier(quotedName);
              rewhere.AppendFormat(AssignPattern, quotedName, defaultValue);
            }
          }

          if (rewhere.Length > 0)
            whereStatement = rewhere.ToString();
        }
      }

      return new CompletionResult(string.Format(CultureInfo.InvariantCulture, UpdateStatementPattern, assignments, whereStatement), 0);
    }
  }
}
