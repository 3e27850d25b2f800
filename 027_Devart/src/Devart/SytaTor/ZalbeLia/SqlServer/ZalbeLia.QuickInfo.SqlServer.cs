/*
 * Quick info for SQL Server: the controller supplies a SQL Server context helper, and that helper
 * builds an identifier stack state whose look-ahead states are SQL Server specific.
 */
using Devart.Shell;
using Devart.SytaTor;
using Devart.SytaTor.LanguageService;

namespace Devart.SytaTor.ZalbeLia.SqlServer {
  internal class SqlServerQuickInfoContextHelper : QuickInfoContextHelper {
    public SqlServerQuickInfoContextHelper(IZalbeLiaController controller, ISchemaObjectNameConverter nameConverter) :
      base(controller, nameConverter) {
    }

    public override IContextDetectorState CreateState(ISyntaxSchema syntaxSchema) {
      // An as-cast: a schema that is not a SqlSyntaxSchema gives null, which is passed on as is.
      // The delegate creates a new look-ahead state on each call, all sharing this schema.
      SqlSyntaxSchema sqlSyntaxSchema = (syntaxSchema as SqlSyntaxSchema);
      return new IdentifiersStackState(sqlSyntaxSchema,
        delegate() { return new SqlServerLookAheadComplexIdentifierState(sqlSyntaxSchema); });
    }
  }

  internal class SqlServerQuickInfoController : QuickInfoController {
    public SqlServerQuickInfoController(IIocContainer container,
      IZalbeLiaWindowHost host, IZalbeLiaEnvironmentDescriptor environment, IHostManager hostManager,
      LayoutManager layoutManager)
      : base(container, host, environment, hostManager, layoutManager) {
    }

    /// <summary>
    /// Passes the controller itself and its NameConverter.
    /// </summary>
    protected override IContextHelper CreateContextHelper() {
      return new SqlServerQuickInfoContextHelper(this, NameConverter);
    }
  }
}
