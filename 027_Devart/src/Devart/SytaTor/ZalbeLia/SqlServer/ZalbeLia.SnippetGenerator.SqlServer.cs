/*
 * Expands an EXEC statement for SQL Server. The routine is looked up with SqlExpandRoutineContext
 * as the code context, and a synonym found first is replaced by the declaration it refers to. The
 * call is described by SqlRoutineCallDescriptor, which fills omitted parameters with their
 * defaults.
 */
using System;
using System.Collections.Generic;
using Devart.Shell;
using Devart.Common;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor;
using Devart.SytaTor.Resources;
using Devart.SytaTor.Utils;

namespace Devart.SytaTor.ZalbeLia.SqlServer
{
  internal class SqlStatementExpander : StatementExpander
  {
    public SqlStatementExpander(IIocContainer container, IZalbeLiaWindowHost host, IZalbeLiaEnvironmentDescriptor environment, IDbLanguageService languageService) :
      base(container, host, environment, languageService)
    { }

    protected override string StatementName
    {
      get { return "EXEC"; }
    }

    protected override RoutineCallDescriptor CreateRoutineCallDescriptor(ISchemaObjectNameConverter nameConverter, Devart.Shell.TextSpan span)
    { return new SqlRoutineCallDescriptor(nameConverter, span); }

    protected override SearchStrategyParameters CreateRoutineSearchParams(RoutineCallDescriptor routineDesc)
    {
      var result = base.CreateRoutineSearchParams(routineDesc);
      // Keeps everything else the base sets and swaps only the code context.
      result.CodeContext = new SqlExpandRoutineContext();
      return result;
    }

    protected override IDeclaration GetRoutineDeclaration(IRepositorySearchResult<IList<IDeclaration>> searchResult)
    {
      IDeclarationReference reference;

      // Only the first search result is examined; anything other than a synonym reference goes to
      // the base.
      if ((reference = searchResult.Result[0] as IDeclarationReference) != null &&
        reference.Type == DeclarationType.Synonym)
      {
        return reference.ReferencedDeclaration;
      }
      else
        return base.GetRoutineDeclaration(searchResult);
    }

    protected override string GetBodyText(Devart.Shell.Common.BitSet declarationType, string definition, int[] offsets)
    {
      int startIndex = -1, endIndex = -1;
      // Picks a pair of indices into offsets by declaration type; any type other than function or
      // procedure keeps -1 for both and yields null.
      if (declarationType == DeclarationType.Function)
      {
        startIndex = 12;
        endIndex = 13;
      }
      else if (declarationType == DeclarationType.Procedure)
      {
        startIndex = 20;
        endIndex = 21;
      }

      string startMarker = null;
      if (startIndex > -1 && endIndex > -1)
      {
        int startOffset = offsets[startIndex];
        int endOffset = offsets[endIndex];
        // Takes the text between the two offsets: offsets 30 and 45 give the 15 characters
        // starting at position 30.
        startMarker = definition.Substring(startOffset, endOffset - startOffset);
      }
      return startMarker;
    }
  }
}
