/*
 * Provides the smart-tag feature's context detection. CreateState builds an identifier-stack state
 * whose entries are complex-identifier states, and CreateSyntaxContext turns the last of them into
 * a SmartTagContext at the caret and decides where the replaceable text starts. Statement borders
 * are included, and IsContextChanged always reports a change, so a fresh context is built on every
 * request.
 */
using Devart.SytaTor;
using Devart.SytaTor.Complete;
using Devart.SytaTor.LanguageService;
using System.Drawing;

namespace Devart.SytaTor.ZalbeLia
{
  public class SmartTagContextHelper : ContextHelperBase
  {
    public SmartTagContextHelper(IZalbeLiaController controller, 
      ISchemaObjectNameConverter nameConverter)
      : base(controller, nameConverter)
    {
    }

    public override IContextDetectorState CreateState(ISyntaxSchema syntaxSchema)
    {
      SqlSyntaxSchema schema = syntaxSchema as SqlSyntaxSchema;          
      return new IdentifiersStackState(schema, () => 
        new ComplexIdentifierState(schema, true));
    }

    public override ISyntaxContext CreateSyntaxContext(IContextDetectorState state, 
      Point relativePoint, IDbLanguageService languageService, out Point cutOffset, bool cutToOffset)
    {
      ComplexIdentifierStateBase baseState = ((IdentifiersStackState)(object)state).LastState;
      SmartTagContext res = new SmartTagContext(baseState, relativePoint, 
        languageService.SyntaxSchema as SqlSyntaxSchema, nameConverter);
      // Only a non-asterisk context with at least one token is cut back through the base class;
      // otherwise the cut offset stays at the relative point itself.
      if (res.AllowedType != CompletionType.Asterisk && baseState.Tokens.Count > 0)
      {
        cutOffset = base.GetCutOffset(baseState, relativePoint);
        return res;
      };
      cutOffset = relativePoint;
      return res;
    }

    public override bool IncludeStatementBorders
    {
      get { return true; }
    }

    public override bool IsContextChanged(ISyntaxContext newSyntax, 
      ICodeContext newCode, ContextStatus status)
    {
      return true;
    }
  }
}
