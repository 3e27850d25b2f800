using System;

namespace Devart.Data.MySql
{
  /// <summary>What the routine parameter tokenizer (SqlTokenizer) reads as one token: quoted names, comments (skipped), two-character operators.</summary>
  [Flags]
  internal enum TokenizeOptions
  {
    None = 0,
    Quoted = 1,
    Comments = 2,
    BinaryOperator = 4
  }
}
