/*
 * Builds SQL Server identifier text for declarations and decides how many name parts to emit.
 * GenerateDeclarationInternal picks a path by declaration type: quoted language names, cased table
 * variables, raw macro variables, full multi-part names for objects under a linked server, or
 * schema-qualified names. Any name still empty after these steps goes to the base generator.
 * Schema qualification depends on three things: the default schema map, the completion options,
 * and the search criteria of the syntax context held in the generation settings.
 */
using System;
using System.Collections.Generic;
using Devart.SytaTor;
using Devart.SytaTor.DeclarationRepository;
using Devart.Shell;
using System.Runtime.CompilerServices;


namespace Devart.SytaTor.ZalbeLia.SqlServer
{
  public class SqlNameGenerator : NameGenerator
  {
    [MethodImpl(MethodImplOptions.NoInlining)]
    public SqlNameGenerator(IIocContainer container) : base(container)
    {
    }

    /// <summary>
    /// Climbs the Parent links to the topmost declaration and checks whether that root is a linked
    /// server.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    bool ResidesOnLinkedServer(IDeclaration declaration)
    {
      var owner = declaration;
      while (owner.Parent != null)
        owner = owner.Parent;
      return owner.Type == DeclarationType.LinkedServer;
    }

    /// <summary>
    /// Objects under a linked server always get 1. Otherwise Full gives 3, Server gives 4, and any
    /// other qualification gives 1.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    protected override int GetDatabasePartsCount(IDeclaration column, QualificationType qualify)
    {
      int databasePartsCount = 1;
      if (!ResidesOnLinkedServer(column))
      {
        if (qualify == QualificationType.Full)
        {
          databasePartsCount = 3;
        }
        else if (qualify == QualificationType.Server)
        {
          databasePartsCount = 4;
        }
      }
      return databasePartsCount;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    ISyntaxContext GetSyntaxContext(GenerationSettings settings)
    {
      return settings.GetValueOrDefault<ISyntaxContext>("SyntaxContext");
    }

    /// <summary>
    /// True only for objects directly under a schema whose search criteria match the root. That
    /// means either two criteria under a linked server, or exactly one criterion equal to the
    /// database name, ignoring case. For example, criterion "sales" with root database "SALES"
    /// returns true.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    bool IsQualifiedBySearchCriteria(IDeclaration declaration, GenerationSettings settings)
    {
      bool ret = false;
      if (declaration.Parent != null && declaration.Parent.Type == DeclarationType.Schema)
      {
        var context = GetSyntaxContext(settings);
        if (context != null && context.SearchCriteria != null && context.SearchCriteria.Count > 0)
        {
          var root = declaration.GetRoot();
          ret = (root.Type == DeclarationType.LinkedServer && context.SearchCriteria.Count == 2) ||
                 (root.Type == DeclarationType.Database && context.SearchCriteria.Count == 1 && string.Equals(context.SearchCriteria[0].Text, root.Name, StringComparison.OrdinalIgnoreCase));
        }
      }
      return ret;
    }

    /// <summary>
    /// Uses GetValue rather than GetValueOrDefault, so the settings are expected to hold a
    /// "DefaultOwners" map.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    string GetDefaultSchema(GenerationSettings settings)
    {
      return settings.GetValue<IDefaultNameMap>("DefaultOwners")[DeclarationType.Schema];
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    string GenerateSchemaQualifiedName(IDeclaration declaration, GenerationSettings settings)
    {
      var options = this.options as SqlServerCompleteOptionGroup;
      var defaultOwner = GetDefaultSchema(settings);
      string owner = declaration.Parent.Name;
      // A parent schema with an empty name is treated as the default one, so the owner comparison
      // alone does not force qualification.
      if (string.IsNullOrEmpty(owner))
      {
        owner = defaultOwner;
      }
      // Mapped stored routines always get the "sys" schema part, whatever their parent is.
      if (declaration.Type == DeclarationType.MappedStoredRoutine)
      {
        return Generate(settings, ValidateOptions.Ansi, new NamePart { Name = "sys", Type = DeclarationType.Schema }, new NamePart(declaration));
      }
      else if (options.IncludeDefaultSchema || defaultOwner != owner || IsQualifiedBySearchCriteria(declaration, settings) ||
        declaration.Type == DeclarationType.Function || declaration.Type == DeclarationType.TableValuedFunction)
      {
        // Names starting with "#" stay unqualified even when qualification applies. For example,
        // with default schema "dbo", parent "sales" and name "Orders", the parts are sales and
        // Orders, but "#tmp" yields only #tmp.
        if (declaration.Type == DeclarationType.Table && declaration.Name.StartsWith("#"))
        {
          return Generate(settings, ValidateOptions.Ansi, new NamePart(declaration));
        }
        else
        {
          return Generate(settings, ValidateOptions.Ansi, new NamePart(declaration.Parent), new NamePart(declaration));
        }
      }
      else
      {
        return Generate(settings, ValidateOptions.Ansi, new NamePart(declaration));
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    protected override string GenerateDeclarationInternal(IDeclaration declaration, GenerationSettings settings)
    {
      string name = string.Empty;

      if (declaration.Type == DeclarationType.Language)
        name = string.Format("'{0}'", declaration.Name);
      else if (declaration.Type == DeclarationType.Variable && declaration.IsTableSource())
      {
        // Table-source variables take the case set by the formatter's TextCase_Variable option.
        // They are validated only when the ValidateTableVariable setting is true.
        var textCase = (TextCase)formatter.Options.GetValue("TextCase_Variable");
        name = this.formatter.FormatWordCase(declaration.Name, textCase);
        if (settings.GetValueOrDefault<bool>("ValidateTableVariable"))
          name = this.nameConverter.Validate(name, ValidateOptions.Ansi | ValidateOptions.LegacyIdentifiers | ValidateOptions.Incomplete);
      }
      else if (declaration.Type == DeclarationType.MacrosVariable)
        name = declaration.Name;
      else if (declaration.Type != DeclarationType.Column && !IsVariableOrParameter(declaration.Type) && NeedFullName(settings) && ResidesOnLinkedServer(declaration))
        name = Generate(settings, ValidateOptions.Ansi, GetFullNameParts(declaration, settings).ToArray());
      else
      {
        // Only objects directly under a schema are qualified here. If qualification is not needed,
        // name stays empty and falls through to the base generator below.
        if (declaration.Parent != null && declaration.Parent.Type == DeclarationType.Schema)
        {
          if (NeedFullName(settings) || IsQualifiedBySearchCriteria(declaration, settings))
            name = GenerateSchemaQualifiedName(declaration, settings);
        }

        // Reached for columns, parameters, non-table variables, objects not under a schema, and
        // cases where qualification was skipped.
        if (string.IsNullOrEmpty(name))
          name = base.GenerateDeclarationInternal(declaration, settings);
      }

      return name;
    }
  }
}
