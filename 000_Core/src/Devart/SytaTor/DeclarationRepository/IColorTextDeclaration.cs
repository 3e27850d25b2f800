using System.Collections.Generic;
using Devart.SytaTor.ZalbeLia.Core.Features.MemberList;

namespace Devart.SytaTor.DeclarationRepository
{
    /// <summary>A completion item shown with its text in colours (a join clause's keywords, names and alias). Built with 023 only.</summary>
    public interface IColorTextDeclaration
    {
        List<TextColor> TextColors { get; }
    }
}
