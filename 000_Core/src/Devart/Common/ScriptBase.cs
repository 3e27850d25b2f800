using System;
using System.ComponentModel;
using System.Data;

namespace Devart.Common
{
  /// <summary>A provider's SQL script (PgSqlScript derives from it): it splits its text into statements with its tokenizer and runs them one by one on its connection.</summary>
  internal abstract class ScriptBase : Component
  {
    private readonly Tokenizer tokenizer;

    protected ScriptBase(Tokenizer tokenizer)
    {
      this.tokenizer = tokenizer;
    }
  }
}
