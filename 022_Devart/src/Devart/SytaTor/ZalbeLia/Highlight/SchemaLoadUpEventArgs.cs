/*
 * Immutable event data pairing an SDG4 schema with a LoadUpResult; both are set once in the
 * constructor and only read afterwards.
 */
using System;
using Devart.SytaTor.DeclarationRepository;
using oG1w;

namespace Devart.SytaTor.ZalbeLia.Highlight
{
  internal class SchemaLoadUpEventArgs : EventArgs
  {
    private readonly LoadUpResult result;
    private readonly SDG4 schema;

    public SchemaLoadUpEventArgs(SDG4 schema, LoadUpResult result)
    {
      this.result = result;
      this.schema = schema;
    }

    public LoadUpResult GetResult()
    {
      return result;
    }

    public SDG4 GetSchema()
    {
      return schema;
    }
  }
}
