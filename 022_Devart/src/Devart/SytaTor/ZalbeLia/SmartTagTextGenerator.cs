/*
 * Produces SQL text fragments for smart tag completions from schema declarations: an INSERT column
 * list, a column and VALUES clause, an UPDATE SET and WHERE tail, and an EXEC argument list.
 * GenerateText picks the generator from an integer kind, and each generator returns a
 * CompletionResult holding the text. Column names go through the schema name converter and the
 * lazily resolved NameGenerator. Default values come from declaration properties or data type
 * info. GenerateInsert also runs the code formatter, temporarily changing shared option groups and
 * restoring them in finally blocks.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

using Devart.SytaTor;
using Devart.SytaTor.DeclarationRepository;
using Devart.Shell;
using Devart.SytaTor.CodeDom;
namespace Devart.SytaTor.ZalbeLia
{
  public partial class SmartTagTextGenerator
  {
    protected ISchemaObjectNameConverter nameConverter;
    protected ICodeFormatter formatter;
    protected IZalbeLiaWindowHost host;

    private NameGenerator nameGenerator;

    public SmartTagTextGenerator(IIocContainer container, IZalbeLiaWindowHost host)
    {
      Container = container;

      this.nameConverter = container.Resolve<ISchemaObjectNameConverter>();
      this.host = host;

      this.formatter = container.Resolve<ICodeFormatter>();
    }

    protected IIocContainer Container { get; private set; }

    /// <summary>
    /// Resolved from the container on first use and cached for the life of this generator.
    /// </summary>
    protected NameGenerator NameGenerator
    {
      get
      {
        if (nameGenerator == null)
        {
          nameGenerator = Container.Resolve<NameGenerator>();
        }
        return nameGenerator;
      }
    }

    /// <summary>
    /// Kind 1 yields a formatted column list, 2 a VALUES clause, 3 an UPDATE tail, 4 source text
    /// for the first declaration, and 5 an EXEC argument list. Any other kind, or kind 4 with no
    /// declarations, returns null.
    /// </summary>
    public virtual CompletionResult GenerateText(int type, IEnumerable<IDeclaration> declarations, EntireContext contextInfo)
    {
      CompletionResult result = null;
      if (type == 1)
      {
        result = GenerateInsert(declarations, contextInfo);
      }
      else if (type == 2)
      {
        result = GenerateValuesClause(declarations);
      }
      else if (type == 3)
      {
        result = GenerateUpdate(declarations);
      }
      else if (type == 4 && declarations.Any())
      {
        result = GenerateSourceText(type, declarations.First(), contextInfo);
      }
      else if (type == 5)
      {
        result = GenerateExecTemplate(declarations, contextInfo);
      }
      return result;
    }

    /// <summary>
    /// One entered name part maps to AppendTable. Any other count, for example 2, maps to
    /// AppendDatabase.
    /// </summary>
    protected virtual QualificationType GetColumnQualificationType(int enteredNameParts)
    {
      if (enteredNameParts == 1)
      {
        return QualificationType.AppendTable;
      }

      return QualificationType.AppendDatabase;
    }

    protected GenerationSettings CreateGenerationSettings(EntireContext contextInfo)
    {
      // Local owners are looked up in the declaration repository using the code context's mask.
      // They are stored with the other context values under fixed string keys and passed to
      // NameGenerator.Generate.
      IRepositorySearchResult<LocalOwners> owners = ZalbeLiaExtensionUtils.GetLocalOwners(ServiceManager.GetService<IDeclarationRepository>(), contextInfo.SyntaxContext, contextInfo.Environment, contextInfo.CodeContext.LocalOwnersMask);

      return new GenerationSettings
        {
          ["FullName"] = true,
          ["AvaliableTypes"] = ZalbeLiaExtensionUtils.GetAvaliableTypes(contextInfo.CodeContext),
          ["DefaultOwners"] = contextInfo.Environment.GetDefaultOwners(contextInfo.Position),
          ["LocalOwners"] = owners.Result,
          ["SyntaxContext"] = contextInfo.SyntaxContext,
          ["CodeContext"] = contextInfo.CodeContext,
          ["Environment"] = contextInfo.Environment
        };
    }

    private CompletionResult GenerateInsert(IEnumerable<IDeclaration> declarations, EntireContext contextInfo)
    {
      ISyntaxContext syntaxContext = contextInfo.SyntaxContext;
      ZalbeLiaOptionGroup queryTemplatesOptions = Container.Resolve<IZalbeLiaFactory>().Options as ZalbeLiaOptionGroup;
      StringBuilder builder = new StringBuilder();
      bool revertOptions = false;
      bool oldQualificationValue = queryTemplatesOptions.QualifyColumnName;
      SytaTor.ZalbeLia.QualificationType oldQualificationType = queryTemplatesOptions.QualificationType;
      try
      {
        // Qualification is forced on only when the syntax context has search criteria and
        // qualification was off. The count of criteria picks the qualification type, and
        // revertOptions tells the outer finally block to restore both values on the shared option
        // group.
        if (syntaxContext.SearchCriteria.Count > 0 && !oldQualificationValue)
        {
          revertOptions = true;

          queryTemplatesOptions.QualifyColumnName = true;
          queryTemplatesOptions.QualificationType = GetColumnQualificationType(syntaxContext.SearchCriteria.Count);
        }

        builder = new StringBuilder();
        GenerationSettings generationSettings = CreateGenerationSettings(contextInfo);
        // Names are joined with bare commas, for example "a,b,c", and the formatter then lays them
        // out.
        declarations.ForEach((item, index) => {
          if (index > 0)
          {
            builder.Append(",");
          }
          builder.Append(NameGenerator.Generate((ICompletionItem)item, generationSettings).Text);
        });

        var settings = new CodeFormatterSettings(Container, StartParseRule.Sql);

        // Formatting starts at the syntax context's start position and column, so the output lines
        // up with the surrounding text.
        settings.SetStartPosition(syntaxContext.Start, ZalbeLiaExtensionUtils.CalcColumnIndex(host, syntaxContext.Start));

        var formatProfiles = (IProfileOptionGroup) ServiceManager.Options.GetOptionGroup("FormatProfiles");
        // The active profile's line break before the first select-list column is switched off for
        // this one call and restored in finally, even if FormatText throws.
        bool oldSelectListLineBreakValue = ((IOptionGroup)formatProfiles.ActiveProfile).GetValue<bool>("Select_SelectList_LineBreakBeforeFirstColumn");

        try
        {
          ((IOptionGroup)formatProfiles.ActiveProfile).SetValue("Select_SelectList_LineBreakBeforeFirstColumn", false);
          return new CompletionResult(formatter.FormatText(builder.ToString(), null, settings), 0);
        }
        finally
        {
          ((IOptionGroup)formatProfiles.ActiveProfile).SetValue("Select_SelectList_LineBreakBeforeFirstColumn", oldSelectListLineBreakValue);
        }
      }
      finally
      {
        if (revertOptions)
        {
          queryTemplatesOptions.QualifyColumnName = oldQualificationValue;
          queryTemplatesOptions.QualificationType = oldQualificationType;
        }
      }
    }

    private CompletionResult GenerateValuesClause(IEnumerable<IDeclaration> declarations)
    {
      StringBuilder columnsBuilder = new StringBuilder();
      StringBuilder valuesBuilder = new StringBuilder();
      // Stays false until the first accepted column is written. After that, each column and each
      // value gets a leading comma.
      bool first = false;

      foreach (IDeclaration declaration in declarations)
      {
        ColumnDeclaration column = declaration as ColumnDeclaration;

        if (column == null || !IsColumnAllowed(column))
        {
          continue;
        }

        if (first)
        {
          columnsBuilder.Append(",");
          valuesBuilder.Append(",");
        }
        else
          first = true;

        string columnName = nameConverter.Validate(column.Name);
        columnName = NameGenerator.QualifyNameIfNeeded(columnName);
        columnsBuilder.Append(columnName);
        valuesBuilder.Append(GetDefaultValue(column));
      }

      // For example, a skipped identity id plus columns name and created, where created has a
      // default, gives " (name,created) VALUES (x,DEFAULT);", with x being the name column's type
      // default or NULL.
      return new CompletionResult(string.Format(CultureInfo.InvariantCulture, " ({0}) VALUES ({1});", columnsBuilder, valuesBuilder), 0);
    }

    protected virtual bool IsColumnAllowed(ColumnDeclaration column)
    {
      // Regular-location columns with a negative Id are rejected. Identity and computed columns
      // are rejected only when their properties both support and set those flags.
      if (column.Location.Type == LocationType.Regular && column.Id < 0)
      {
        return false;
      }

      IDeclarationProperties properties = column.Properties;

      bool isIdentity = properties.IsPropertySupported("IsIdentity") && properties.GetProperty<bool>("IsIdentity");
      bool isComputed = properties.IsPropertySupported("IsComputed") && properties.GetProperty<bool>("IsComputed");

      return !isIdentity && !isComputed;
    }

    protected virtual string GetParamDefaultValue(TypedDeclaration typedObject)
    {
      return typedObject.DataTypeInfo.DefaultValue;
    }

    private string GetDefaultValue(ITypedDeclaration targetDeclaration, bool isComplex = false)
    {
      IDeclarationProperties properties = targetDeclaration.Properties;
      // isComplex suppresses the DEFAULT keyword and is passed by GenerateUpdate for key criteria.
      // Otherwise the fallback chain is DEFAULT, then the data type default, then the literal
      // NULL.
      if (!isComplex && properties != null && properties.IsPropertySupported("IsDefaultExist") && properties.GetProperty<bool>("IsDefaultExist"))
      {
        return "DEFAULT";
      }

      return targetDeclaration.DataTypeInfo?.DefaultValue ?? "NULL";
    }

    /// <summary>
    /// Follows ReferencedDeclaration links until a ColumnDeclaration appears. Reaching null or a
    /// declaration that is not a reference ends the walk with null.
    /// </summary>
    private ColumnDeclaration ExtractColumn(IDeclaration declaration)
    {
      ColumnDeclaration result = null;
      while (declaration != null)
      {
        result = declaration as ColumnDeclaration;
        if (result != null)
        {
          break;
        }

        IDeclarationReference reference = declaration as IDeclarationReference;
        declaration = (reference != null) ? reference.ReferencedDeclaration : null;
      }

      return result;
    }

    private CompletionResult GenerateExecTemplate(IEnumerable<IDeclaration> declarations, EntireContext contextInfo)
    {
      StringBuilder builder = new StringBuilder();
      GenerationSettings generationSettings = CreateGenerationSettings(contextInfo);
      declarations.ForEach((item, index) => {
        // The first argument is preceded by a space and later ones by a comma, giving " @a = x,@b
        // = y". Each item must be a TypedDeclaration, or the cast throws.
        builder.Append(index > 0 ? "," : " ");
        TypedDeclaration typedObject = (TypedDeclaration)item;
        string name = NameGenerator.Generate((ICompletionItem)typedObject, generationSettings).Text;
        builder.AppendFormat(CultureInfo.CurrentCulture, "{0} = {1}", name, GetParamDefaultValue(typedObject));
      });

      return new CompletionResult(builder.ToString(), 0);
    }

    private CompletionResult GenerateUpdate(IEnumerable<IDeclaration> declarations)
    {
      StringBuilder builder = new StringBuilder();
      foreach (IDeclaration item in declarations)
      {
        ColumnDeclaration column = ExtractColumn(item);

        if (column == null || !IsColumnAllowed(column))
        {
          continue;
        }

        if (builder.Length > 0)
        {
          builder.Append(",");
        }

        // The SET name comes from the passed declaration, which may be a reference, while the
        // default value comes from the column it resolves to.
        string name = nameConverter.Validate(item.Name);

        name = NameGenerator.QualifyNameIfNeeded(name);
        string defaultValue = GetDefaultValue(column);
        builder.AppendFormat("{0} = {1}", name, defaultValue);
      }

      string type = "<Search Conditions>";

      if (declarations.Any())
      {
        // The primary key is searched among the index members of the first declaration's parent,
        // which must be an ICompositeDeclaration for the cast to succeed.
        IList<IDeclaration> indexList = ((ICompositeDeclaration) declarations.First().Parent).Members.GetMembersOfType(DeclarationType.Index);
        IndexDeclaration primaryKeyIndex = indexList != null && indexList.Count > 0 ? (IndexDeclaration) indexList.FirstOrDefault(index => ((IndexDeclaration) index).IsPrimaryKey) : null;

        if (primaryKeyIndex != null)
        {
          StringBuilder primaryKeyCriteria = new StringBuilder();
          foreach (string columnName in primaryKeyIndex.Columns)
          {
            // Key columns not among the passed declarations are skipped. If none match, the
            // placeholder text is kept.
            IDeclaration column = declarations.FirstOrDefault(candidate => candidate.Name == columnName);

            if (column == null)
              continue;

            if (primaryKeyCriteria.Length > 0)
              primaryKeyCriteria.Append(" AND ");

            // Key columns are matched by name without IsColumnAllowed, so an identity key skipped
            // in SET still appears in WHERE. isComplex keeps DEFAULT out of these conditions.
            string columnDefaultValue = GetDefaultValue((ITypedDeclaration) column, true);
            string name = nameConverter.Validate(column.Name);

            name = NameGenerator.QualifyNameIfNeeded(name);
            primaryKeyCriteria.AppendFormat("{0} = {1}", name, columnDefaultValue);
          }

          if (primaryKeyCriteria.Length > 0)
            type = primaryKeyCriteria.ToString();
        }
      }

      // For example, a primary key on id with passed columns id (identity) and name gives " SET
      // name = x WHERE id = y;".
      return new CompletionResult(string.Format(CultureInfo.InvariantCulture, " SET {0} WHERE {1};", builder, type), 0);
    }
  }
}
