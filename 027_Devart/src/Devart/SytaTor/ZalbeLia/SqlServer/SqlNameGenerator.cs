/*
 * Builds the text that completion inserts for a declaration, using SQL Server qualification rules.
 * Table variables and macro variables bypass qualification. Objects on linked servers get every
 * name part when a full name is requested. Schema-scoped objects get a database prefix, a schema
 * prefix or neither, depending on the settings, the current default database and schema, and the
 * qualifiers the user has already typed (the syntax context's search criteria). All other cases
 * fall through to the base generator.
 */
using System;
using System.Collections.Generic;
using Devart.SytaTor.DeclarationRepository;

using CaseInsensitive = System.StringComparison;
using Devart.Shell;
using Devart.SytaTor.ZalbeLia.Core;
using Devart.SytaTor.ZalbeLia.Core.Features.Common.Generators;
using Devart.SytaTor.ZalbeLia.Core.Features.Common.Options;

namespace Devart.SytaTor.ZalbeLia.SqlServer
{
  internal class SqlNameGenerator : NameGenerator
  {
    /// <summary>
    /// Always used as the owner for mapped stored routines, whatever their real parent is.
    /// </summary>
    private const string SystemSchemaName = "sys";
    /// <summary>
    /// Temporary tables never receive a schema prefix, but they still count as valid column
    /// parents.
    /// </summary>
    private const string TemporaryTablePrefix = "#";

    public SqlNameGenerator(IIocContainer container) : base(container)
    {
    }

    /// <summary>
    /// Follows Parent links up to the root; a declaration with no parent is its own root and is
    /// tested directly.
    /// </summary>
    private bool ResidesOnLinkedServer(IDeclaration declaration)
    {
      IDeclaration d = declaration;
      while (d.Parent != null)
        d = d.Parent;

      return d.Type == DeclarationType.LinkedServer;
    }

    /// <summary>
    /// On a linked server the count stays at 1 for every qualification type; otherwise AppendSchema
    /// gives 3, AppendDatabase gives 4, and any other value gives 1.
    /// </summary>
    protected override int GetDatabasePartsCount(IDeclaration column, QualificationType qualify)
    {
      var acceptableParts = 1;
      if (!ResidesOnLinkedServer(column))
      {
        if (qualify == QualificationType.AppendSchema)
          acceptableParts = 3;
        else if (qualify == QualificationType.AppendDatabase)
          acceptableParts = 4;
      }

      return acceptableParts;
    }

    private ISyntaxContext GetSyntaxContex(GenerationSettings settings)
    {
      return settings.GetValueOrDefault<ISyntaxContext>("SyntaxContext");
    }

    /// <summary>
    /// A database prefix is needed only when the object's database name differs from the default
    /// database, compared after trimming and normalizing spaces and ignoring case. Typed qualifiers
    /// then narrow this: a single typed part equal to the database name makes the prefix
    /// unnecessary, and two or more typed parts always make it unnecessary.
    /// </summary>
    private bool NeedDatabaseForObject(IDeclaration declaration, GenerationSettings settings)
    {
      var db = declaration.GetDatabase();
      string defaultDb = GetDefaultDatabase(settings);

      bool result = db != null && nameConverter.Compare(db.Name, defaultDb, ValidateOptions.TrimSpaces | ValidateOptions.NormalizeSpaces | ValidateOptions.IgnoreCase) != 0;
      if (result)
      {
        var context = GetSyntaxContex(settings);
        if (context != null && context.SearchCriteria != null)
        {
          if (context.SearchCriteria.Count == 1)
            result = nameConverter.Compare(db.Name, context.SearchCriteria[0].Text, ValidateOptions.TrimSpaces | ValidateOptions.NormalizeSpaces | ValidateOptions.IgnoreCase) != 0;
          else if (context.SearchCriteria.Count >= 2)
            result = false;
        }
      }

      return result;
    }

    /// <summary>
    /// Applies only to children of a schema. The last typed qualifier must name the database above
    /// the schema. With exactly two qualifiers, the first must also name the server or linked
    /// server above that database. For example, ["srv","db"] matches db under srv. Names are
    /// compared ordinally and ignore case.
    /// </summary>
    private bool NeedSchemaForObject(IDeclaration declaration, GenerationSettings settings)
    {
      bool result = false;
      if (declaration.Parent != null && declaration.Parent.Type == DeclarationType.Schema)
      {
        ISyntaxContext context = GetSyntaxContex(settings);
        if (context != null && context.SearchCriteria != null && context.SearchCriteria.Count > 0)
        {
          var parent = declaration.Parent?.Parent; //database
          if (context.SearchCriteria.Count >= 1)
          {
            result = parent != null && parent.Type == DeclarationType.Database &&
              string.Equals(context.SearchCriteria[context.SearchCriteria.Count - 1].Text, parent.Name, CaseInsensitive.OrdinalIgnoreCase);
          }

          if (context.SearchCriteria.Count == 2)
          {
            // If the database has no parent, the server is looked up through TryGetServer instead.
            parent = parent?.Parent ?? parent?.TryGetServer();
            result &= (parent != null && 
              (parent.Type == DeclarationType.LinkedServer || parent.Type == DeclarationType.Server)) && 
              string.Equals(context.SearchCriteria[0].Text, parent.Name, CaseInsensitive.OrdinalIgnoreCase);
          }
        }
      }

      return result;
    }

    private string GetDefaultSchema(GenerationSettings settings)
    {
      return settings.GetValue<IDefaultNameMap>("DefaultOwners").GetCurrentOwner(DeclarationType.Schema);
    }

    /// <summary>
    /// Mapped stored routines always come out as sys plus the name. Any other object gets its
    /// schema part when the IncludeDefaultSchema option is set, when its owner differs from the
    /// default schema, when NeedSchemaForObject asks for it, or when it is a function or
    /// table-valued function. For example, with default dbo, a table T under sales yields the parts
    /// (sales, T), while under dbo it yields just T.
    /// </summary>
    private string GenerateSchemaObjectName(IDeclaration declaration, GenerationSettings settings)      
    {
      var completeOptions = this.options as SqlServerCompleteOptionGroup;

      var dft = GetDefaultSchema(settings);
      string ownerName = declaration.Parent.Name;

      // An empty owner is treated as the default schema, so by itself it never forces a prefix.
      if (String.IsNullOrEmpty(ownerName))
        ownerName = dft;

      if (declaration.Type == DeclarationType.MappedStoredRoutine)
      {
        var owner = new NamePart() { Name = SystemSchemaName, Type = DeclarationType.Schema };
        return Generate(settings, ValidateOptions.SchemaObjectName, owner, new NamePart(declaration));
      }

      if (completeOptions.IncludeDefaultSchema || dft != ownerName || NeedSchemaForObject(declaration, settings) ||
        declaration.Type == DeclarationType.Function || declaration.Type == DeclarationType.TableValuedFunction)
      {
        // Tables whose names start with # are generated without a schema even when a prefix would
        // otherwise apply.
        if (declaration.Type == DeclarationType.Table && declaration.Name.StartsWith(TemporaryTablePrefix))
        {
          return Generate(settings, ValidateOptions.SchemaObjectName, new NamePart(declaration));
        }

        return Generate(settings, ValidateOptions.SchemaObjectName, 
          new NamePart(declaration.Parent), new NamePart(declaration));
      }

      return Generate(settings, ValidateOptions.SchemaObjectName, new NamePart(declaration));
    }

    protected override bool IsValidColumnParent(IDeclaration declaration)
    {
      return base.IsValidColumnParent(declaration) || declaration.Name.StartsWith(TemporaryTablePrefix, CaseInsensitive.InvariantCultureIgnoreCase);
    }
    
    /// <summary>
    /// The cases are tested in order and the first match returns. A table variable is formatted
    /// with the variable text case and optionally validated. A macro variable is returned verbatim.
    /// A linked-server object that is neither a column nor a variable or parameter gets its full
    /// parts when a full name is requested. A schema child gets its full parts or a
    /// schema-qualified name.
    /// </summary>
    protected override string GenerateDeclarationInternal(IDeclaration declaration, GenerationSettings settings)
    {
      string result = string.Empty;
      if (declaration.Type == DeclarationType.Variable && declaration.IsTableSource())
      {
        var tableVariableCase = (TextCase)formatter.Options.GetValue("TextCase_Variable");
        result = formatter.FormatWordCase(declaration.Name, tableVariableCase);
        if (settings.GetValueOrDefault<bool>("ValidateTableVariable"))
          result = nameConverter.Validate(result, ValidateOptions.TrimSpaces | ValidateOptions.NormalizeSpaces);
        return result;
      }
      else if (declaration.Type == DeclarationType.MacrosVariable)
      {
        return declaration.Name;
      }
      else if ((declaration.Type != DeclarationType.Column && !IsVariableOrParameter(declaration.Type)) && 
               NeedFullName(settings) && ResidesOnLinkedServer(declaration))
      {
        return Generate(settings, ValidateOptions.SchemaObjectName, GetFullNameParts(declaration, settings).ToArray());      
      }
      else if (declaration.Parent != null && declaration.Parent.Type == DeclarationType.Schema)
      {
        if (NeedFullName(settings) || NeedSchemaForObject(declaration, settings))
        {
          if (NeedDatabaseForObject(declaration, settings))
            return Generate(settings, ValidateOptions.SchemaObjectName, GetFullNameParts(declaration, settings).ToArray());
          else
            return GenerateSchemaObjectName(declaration, settings);
        }
      }
      
      // Every path that reaches this point leaves result empty, so the base generator handles
      // them.
      if (string.IsNullOrEmpty(result))
        result = base.GenerateDeclarationInternal(declaration, settings);
      
      return result;        
    }
  }
}
