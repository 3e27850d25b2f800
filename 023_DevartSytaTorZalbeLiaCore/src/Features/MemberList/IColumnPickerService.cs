/*
 * Contract for producing column picker text asynchronously from checked declaration paths. Both
 * methods take the same inputs and return the text, a caret offset and an owners-appended flag.
 */
#region Using Directives

using System.Collections.Generic;
using System.Drawing;
using System.Threading.Tasks;
using Devart.SytaTor.ZalbeLia.Core.Features.Common.Models;
using Devart.Shell.Common;

#endregion

namespace Devart.SytaTor.ZalbeLia.Core.Features.MemberList;

public interface IColumnPickerService
{
    Task<ColumnPickerResult> GenerateSelect(IEnumerable<DeclarationPath> checkedItems, LocalOwnersModel localOwners, Point position, BitSet availableTypes, IZalbeLiaEnvironmentDescriptor descriptor);
    Task<ColumnPickerResult> GenerateInsert(IEnumerable<DeclarationPath> checkedItems, LocalOwnersModel localOwners, Point position, BitSet availableTypes, IZalbeLiaEnvironmentDescriptor descriptor);
}
