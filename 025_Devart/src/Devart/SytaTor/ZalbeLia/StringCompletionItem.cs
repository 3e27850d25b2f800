/*
 * A keyword-style completion item that carries arbitrary text, is built with a fixed first
 * argument of 17 and the default token category, and reports an image index of -1.
 */
using SyntaxTree=Devart.SytaTor.SyntaxTree;
using LanguageService=Devart.SytaTor.LanguageService;
using DeclarationRepository=Devart.SytaTor.DeclarationRepository;


namespace Devart.SytaTor.ZalbeLia
{
  public class StringCompletionItem : KeywordItem
  {
    public StringCompletionItem(string text) : base(17,text, default(LanguageService.TokenCategory)) { }

    public override int ImageIndex { get { return -1;} }
  }
}
