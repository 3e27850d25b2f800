using System;
using System.Runtime.InteropServices;
using Devart.Shell;

namespace Devart.SytaTor.MySql
{
  /// <summary>
  /// The MySQL provider's module (registered in Studio/registry under the provider's module id, which the
  /// provider list's entry names): 002's provider module on the MySQL container, which hands the provider list its
  /// factory, and its SQL document factory (MySqlDocumentFactory). No file holds MySQL help keywords, so it
  /// registers none.
  /// </summary>
  [Guid("B7DD02E9-8C39-48CD-BDF1-8BF5BFAD50DE")]
  public class MySqlProviderModule : DatabaseProviderModule
  {
    public MySqlProviderModule()
      : base(Constants.MySqlProviderId)
    {
    }

    /// <summary>Its commands stand in their own group ("MySqlDatabase"), beside the SQL provider's "Database".</summary>
    protected override string ContextPrefix
    {
      get { return "MySql"; }
    }

    protected override Guid DbEditorsModuleGuid
    {
      get { return Guid.Empty; }
    }

    protected override Guid ModuleId
    {
      get { return Constants.ModuleIdMySqlProvider; }
    }

    protected override Guid ProviderId
    {
      get { return Constants.MySqlProviderId; }
    }

    protected override Guid EditorFactoryId
    {
      get { return Constants.MySqlDocumentFactoryId; }
    }

    protected override Guid LanguageServiceId
    {
      get { return Constants.LanguageServiceIdMySql; }
    }

    protected override IDocumentFactory CreateEditorFactory()
    {
      return new MySqlDocumentFactory();
    }

    protected override IDbMonitor CreateSqlMonitor()
    {
      return new MySqlMonitor();
    }

    protected override void RegisterHelpKeywords()
    {
    }

    /// <summary>The MySQL query profiler's option group (Studio/registry: options/groups/MySqlProfiler), as the SQL provider's module makes its own.</summary>
    public override IOptionGroup CreateOptionGroup(string id)
    {
      return id == "MySqlProfiler" ? new MySqlProfilerOptionGroup() : base.CreateOptionGroup(id);
    }

    /// <summary>The MySQL query profiler's General page (options/pages/MySqlProfiler/General).</summary>
    public override IOptionPage CreateOptionPage(string id)
    {
      return id == "ProfilerGeneral" ? new MySqlProfilerOptionsControl() : base.CreateOptionPage(id);
    }
  }
}
