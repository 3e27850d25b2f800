using System;

namespace Devart.SytaTor
{
  [Flags]
  public enum ValidateOptions
  {
    None = 0,
    ObjectTypeFlags = 2,
    Strict = 4,
    NoSchemaOnWarn = 8,
    NoSchemaOnError = 16,
    Name = 32,
    ValidateKeywords = 64,
    All = 128,
    IrregularIdentifiersIgnoreCase = 256,
    Quote = 512,
    SingleName = 1024,
    Cut = 2048,
    Full = 4096,
    Auto = 8192,
    QuotedIdentifier = 16384,
    QuoteIfEmptySchemaName = 32768
  }
}
