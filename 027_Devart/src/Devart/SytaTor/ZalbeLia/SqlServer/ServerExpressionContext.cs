/*
 * Widens the expression completion context with schemas, linked servers, servers and system
 * variables. It always allows variables and filters columns by their position.
 */
using Devart.SytaTor.ZalbeLia.Core.Contexts;
using System.Drawing;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.ZalbeLia;
using Devart.Shell;

namespace Devart.SytaTor.ZalbeLia.SqlServer
{
  internal class ServerExpressionContext : ExpressionContext
  {
    public ServerExpressionContext(CodeContexts cc)
      : base(cc) => AddType(DeclarationType.Schema | DeclarationType.LinkedServer | DeclarationType.Server | DeclarationType.SystemVariable);

    public override bool DeclarationFilterPredicate(
      IDeclaration declaration,
      ISyntaxContext pretendContext,
      Point pretendContextPoint)
    {
      ReferenceDeclaration referenceDeclaration = null;
      // A column that is, or whose parent is, a ReferenceDeclaration is kept only when
      // GetRelativePos against the pretend context point is negative. All other declarations use
      // the base filter.
      if (declaration.Type == DeclarationType.Column && ((referenceDeclaration = declaration as ReferenceDeclaration) != null || (referenceDeclaration = declaration.Parent as ReferenceDeclaration) != null))
        return DeclarationExtensions.GetRelativePos(referenceDeclaration, pretendContextPoint) < 0;
      return base.DeclarationFilterPredicate(declaration, pretendContext, pretendContextPoint);
    }

    protected override bool IsVariableAllowed(IDeclaration declObject) => true;
  }
}
