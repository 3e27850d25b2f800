using Devart.SytaTor.DeclarationRepository;

namespace Devart.SytaTor.ZalbeLia
{
    /// <summary>The place of a named window's name (OVER w): it offers the windows the statement defines.</summary>
    public class NamedWindowContext : CodeContext
    {
        public NamedWindowContext(CodeContexts id)
            : base(id, DeclarationType.Window)
        {
        }
    }
}
