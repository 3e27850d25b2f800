using Devart.Shell.Common;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.ZalbeLia.Core.Contexts;

namespace Devart.SytaTor.ZalbeLia.SqlServer
{
  /// <summary>
  /// Completion context of SQL Server (027's SqlServerCompleteFactory): the object type argument of a built-in procedure: keywords only.
  /// </summary>
  internal class ObjectTypeContext : CodeContext
  {
    public ObjectTypeContext(CodeContexts id)
      : base(id)
    {
    }
  }
}
