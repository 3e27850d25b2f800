using System;

namespace Devart.SytaTor.LanguageService
{
    /// <summary>Thrown when the source's text changes while it is parsed or its tree is read.</summary>
    public class SourceChangedException : Exception
    {
        public SourceChangedException()
            : base("The source has changed.")
        {
        }
    }
}
