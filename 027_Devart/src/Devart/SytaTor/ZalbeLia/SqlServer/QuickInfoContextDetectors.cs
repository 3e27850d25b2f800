using System.Xml.Serialization;
using System.Windows.Forms;
using Devart.Common.Dml;
using Devart.SytaTor;
using Devart.SytaTor.Common.SqlServer;
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.DbObjectModels.SqlServer;
using Devart.SytaTor.Interfaces;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.LanguageService.SqlServer;
using Devart.SytaTor.Resources.SqlServer;
using Devart.SytaTor.ZalbeLia;
using Devart.SytaTor.ZalbeLia.Context;
using Devart.SytaTor.ZalbeLia.SqlServer;
using Devart.SytaTor.Utils;
using Devart.Shell;
using SysDbType = System.Data.DbType;
using SqlDbType = System.Data.SqlDbType;

namespace Devart.SytaTor.ZalbeLia.SqlServer
{
  internal sealed partial class QuickInfoContextDetectors
  {
    /// <summary>
    /// The quick info context detector, based on stack.
    /// </summary>
    internal sealed class StackBasedQuickInfoContextDetector : Devart.SytaTor.ZalbeLia.QuickInfoContextHelper
    {
      #region Constructors (1)

      /// <summary>
      /// Initializes a new instance of the <see cref="StackBasedQuickInfoContextDetector"/> class.
      /// </summary>
      /// <param name="container">The container.</param>
      /// <param name="controller">The controller.</param>
      public StackBasedQuickInfoContextDetector(IIocContainer container, IZalbeLiaController controller)
        : base(container, controller) 
      {
      }

      #endregion Constructors

      #region Methods (1)

      // Public methods (1) 

      /// <summary>
      /// Creates the state.
      /// </summary>
      /// <param name="schema">The schema.</param>
      /// <returns></returns>
      public override IContextDetectorState CreateState(Devart.SytaTor.LanguageService.ISyntaxSchema schema)
      {
        // If the schema is not a SqlSyntaxSchema, sch is null and that null is passed on to both
        // states without a check.
        SqlSyntaxSchema sch = schema as SqlSyntaxSchema;
        // The lambda builds a new complex-identifier state on each call and captures the same cast
        // schema each time.
        return new Devart.SytaTor.ZalbeLia.IdentifiersStackState(sch, () => new SqlQuickInfoComplexIdentifierState(sch));
      }

      #endregion
    }
  }
}
