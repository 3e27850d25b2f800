/*
 * Registers the DB2 source adapter with the SSIS pipeline and links the shared source logic in
 * SourceComponentBase to the DB2 helper.
 */
using Microsoft.SqlServer.Dts.Pipeline;
using Microsoft.SqlServer.Dts.Pipeline.Wrapper;

using Devart.SSIS.Common;
using System.ComponentModel;
using Microsoft.SqlServer.Dts.Runtime;

namespace Devart.SSIS.DB2
{
  [EditorBrowsable(EditorBrowsableState.Never)]
  [DtsPipelineComponent(DisplayName = "Devart DB2 Source",
    ComponentType = ComponentType.SourceAdapter,
    Description = "Extracts data from the DB2 database.",
    LocalizationType = typeof(DB2Source),
    UITypeName = "Devart.SSIS.DB2.Design.DB2SourceComponentUI,Devart.SSIS.DB2.100, Version=1.0.0.0, Culture=Neutral, PublicKeyToken=09af7300eec23701",
    IconResource = "Devart.SSIS.DB2.Images.db2source.ico", CurrentVersion = 0)]
  public class DB2Source : SourceComponentBase
  {
    /// <summary>
    /// The same singleton helper that the DB2 connection manager returns.
    /// </summary>
    internal override ComponentHelperBase Helper
    {
      get { return Db2ComponentHelper.Instance; }
    }
  }
}
