/*
 * Builds a completion context for an identifier that has a filter and whose last token is an
 * asterisk. In that case it sets AllowedType to 1. It adds every token before the asterisk, with
 * quotes removed, as a search criterion paired with its second tuple item. It also moves Start to
 * the first token. Otherwise AllowedType stays 0 and no criteria are added.
 */
using System.Drawing;
using Devart.SytaTor;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.ZalbeLia;
using Devart.Shell.LanguageService;
using Devart.SytaTor.ZalbeLia.Core.SyntaxContexts;

namespace Devart.SytaTor.ZalbeLia
{
  internal class AsteriskSyntaxContext : SyntaxContext
  {
    int allowedType;

    public AsteriskSyntaxContext(ComplexIdentifierStateBase identifierState, Point caretPosition, SqlSyntaxSchema schema, ISchemaObjectNameConverter nameConverter)
      : base(null, caretPosition)
    {
      Initialize(identifierState, schema, nameConverter);
    }

    public int AllowedType
    {
      get
      {
        return this.allowedType;
      }
    }

    void Initialize(ComplexIdentifierStateBase identifierState, SqlSyntaxSchema schema, ISchemaObjectNameConverter nameConverter)
    {
      var tokensList = identifierState.Tokens;

      if (identifierState.IsFilterExists && schema.IsAsterisk(identifierState.LastToken))
      {
        this.allowedType = 1;
        for (var index = 0; index < tokensList.Count - 1; index++)
        {
          base.SearchCriteria.Add(new CriteriaInfo(nameConverter.ClearQuotes(((ICodeToken)tokensList[index].Item1).Text), tokensList[index].Item2));
        }

        Start = tokensList[0].Item1.Start;
      }
    }
  }
}
