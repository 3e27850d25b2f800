/*
 * Expression completion context for UPDATE OUTPUT clauses. It adds servers, schemas and linked
 * servers together with a keyword predicate that accepts function keywords other than UPDATE. It
 * also turns on parameter info and always keeps variables and parameters whose type is xml.
 */
using System;
using System.Drawing;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.ZalbeLia;
using Devart.Shell;

namespace Devart.SytaTor.ZalbeLia.SqlServer
{
  internal class UpdateOutputExpressionContext : UpdateOutputCodeContext
  {
    public UpdateOutputExpressionContext(CodeContexts cc)
      : base(cc)
    {
      ChangeTypes();
      SetProperty("ParameterInfoAllowed", true);
    }

    private bool IsFunctionKeyword(KeywordItem keyword)
    {
      if (keyword.IsFunction)
        return keyword.Text != "UPDATE";
      return false;
    }

    public override bool DeclarationFilterPredicate(
      IDeclaration declaration,
      ISyntaxContext pretendContext,
      Point pretendContextPoint)
    {
      if ((declaration.Type == DeclarationType.Variable || declaration.Type == DeclarationType.Parameter) && IsXmlTyped(declaration as ITypedDeclaration))
        return true;
      return base.DeclarationFilterPredicate(declaration, pretendContext, pretendContextPoint);
    }

    /// <summary>
    /// Builds a new instance through the constructor that takes Id, then copies this context's
    /// state into it with CopyTo.
    /// </summary>
    public override object Clone()
    {
      UpdateOutputExpressionContext codeContext = new UpdateOutputExpressionContext(Id);
      CopyTo(codeContext);
      return codeContext;
    }

    protected override void ChangeTypes() => AddType(DeclarationType.Server | DeclarationType.Schema | DeclarationType.LinkedServer, IsFunctionKeyword);

    /// <summary>
    /// The xml comparison ignores case, and the check returns false for a null declaration or
    /// missing type info.
    /// </summary>
    private bool IsXmlTyped(ITypedDeclaration declaration) => declaration != null && declaration.DataTypeInfo != null && string.Equals(declaration.DataTypeInfo.Name, "xml", StringComparison.InvariantCultureIgnoreCase);
  }
}
