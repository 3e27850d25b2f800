using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Devart.Shell;
using Devart.SytaTor.ZalbeLia.Core.Features.CodeSnippets;

namespace Devart.SytaTor.ZalbeLia.Refactor
{
  /// <summary>
  /// The rest of 022's CodeRefactoringSnippet (its file is cut short: fields only), written from j6's
  /// RenameController, which makes it: one literal of the name whose positions are the name's references in
  /// the document, the one under the caret first (the field that is edited; the others copy it).
  /// </summary>
  public sealed partial class CodeRefactoringSnippet
  {
    public CodeRefactoringSnippet(IZalbeLiaWindowHost host, string name, IList<ITextAddress> addresses)
      : base(string.Empty, name, string.Empty, string.Empty)
    {
      windowHost = host;
      ITextAddress current = addresses.First(a => MatchesPosition(a, host.CaretPosition));
      substitutionMatch = Match(current);
      SnippetLiteral literal = new SnippetLiteral(name, name, name);
      literal.Positions.Add(substitutionMatch);
      foreach (ITextAddress address in addresses.Where(a => a != current))
        literal.Positions.Add(Match(address));
      AddLiteral(literal);
    }

    /// <summary>Where the reference under the caret begins.</summary>
    public Point Start
    {
      get { return windowHost.OffsetToLineColumn(substitutionMatch.Position); }
    }

    public Point End
    {
      get { return windowHost.OffsetToLineColumn(substitutionMatch.Position + substitutionMatch.Length); }
    }

    private SubstitutionMatch Match(ITextAddress address)
    {
      int start = windowHost.LineColumnToOffset(address.TextSpan.Start);
      return new SubstitutionMatch { Position = start, Length = windowHost.LineColumnToOffset(address.TextSpan.End) - start };
    }
  }
}
