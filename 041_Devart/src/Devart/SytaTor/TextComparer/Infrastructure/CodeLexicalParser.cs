/*
 * Supplies the text comparer with lexical parsers: each CreateLexicalParser call wraps the given
 * text in a new WrappedParser and passes along the container stored here.
 */
using Devart.SytaTor;
using Devart.SytaTor.LanguageService;
using Devart.Shell;

namespace Devart.SytaTor.TextComparer.Infrastructure
{
  internal class CodeLexicalParser : Devart.SytaTor.TextComparer.CodeLexicalParser
  {
    private IIocContainer m_container;
    public CodeLexicalParser(IIocContainer container)
    {
      m_container = container;
    }
    public override IWrappedParser CreateLexicalParser(string text)
    {
      return new WrappedParser(this.m_container, text);
    }
  }
}
