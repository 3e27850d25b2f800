/*
 * Contract for asynchronously turning a chosen declaration path and member list context into a
 * completion result, given a position, the typed character and an insert mode.
 */
using System.Drawing;
using System.Threading.Tasks;
using Devart.SytaTor.ZalbeLia.Core.Features.Common.Models;

namespace Devart.SytaTor.ZalbeLia.Core.Features.MemberList
{
    public interface ICompletionGeneratorService
    {
        Task<CompletionResultModel> Generate(DeclarationPath path, MemberListContextModel memberListContextModel, Point position, char typingChar, InsertItemMode insertItemMode, IZalbeLiaEnvironmentDescriptorEx descriptor);
    }
}
