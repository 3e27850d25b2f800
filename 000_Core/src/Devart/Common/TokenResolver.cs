namespace Devart.Common
{
  /// <summary>Gives the Tokenizer the id of a symbol in place of its symbol table (null: not a symbol).</summary>
  internal delegate object TokenResolver(string symbol);
}
