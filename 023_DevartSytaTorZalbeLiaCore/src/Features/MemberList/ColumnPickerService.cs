/*
 * Generates column picker text in two variants, select and insert, from the declaration paths a
 * user checked. Each call resolves local owners and builds a ColumnPickerModel with the default
 * owners at the given position. It then adds the table sources resolved from the checked paths and
 * asks the model for text. The two methods differ only in the model's last flag and in how the
 * caret offset is set.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.ZalbeLia.Core.Features.Common.Generators;
using Devart.SytaTor.ZalbeLia.Core.Features.Common.Models;
using Devart.SytaTor.ZalbeLia.Core.Features.Common.Utils;
using Devart.SytaTor.ZalbeLia.Core.Search;
using Devart.Shell;
using Devart.Shell.Common;

#endregion

namespace Devart.SytaTor.ZalbeLia.Core.Features.MemberList;

public class ColumnPickerService : IColumnPickerService
{
    private readonly IIocContainer _container;
    private readonly ICompletionTextGenerator _nameGenerator;

    public ColumnPickerService(IIocContainer container)
    {
        _container = container;
        _nameGenerator = container.Resolve<NameGenerator>();
    }

    public async Task<ColumnPickerResult> GenerateSelect(IEnumerable<DeclarationPath> checkedItems, LocalOwnersModel localOwners, Point position, BitSet availableTypes, IZalbeLiaEnvironmentDescriptor descriptor)
    {
        var localOwner = await localOwners.GetLocalOwners(_container);
        // The final false marks the select variant; GenerateInsert passes true.
        var model = new ColumnPickerModel((LocalOwners)localOwner, _nameGenerator, descriptor.GetDefaultOwners(position), descriptor, availableTypes, false);
        await FillModel(model, checkedItems);

        var text = model.GenerateText().Text;
        return new ColumnPickerResult(text, text.Length, model.IsOwnersAppended);
    }

    public async Task<ColumnPickerResult> GenerateInsert(IEnumerable<DeclarationPath> checkedItems, LocalOwnersModel localOwners, Point position, BitSet availableTypes, IZalbeLiaEnvironmentDescriptor descriptor)
    {
        var localOwner = await localOwners.GetLocalOwners(_container);
        var model = new ColumnPickerModel((LocalOwners)localOwner, _nameGenerator, descriptor.GetDefaultOwners(position), descriptor, availableTypes, true);
        await FillModel(model, checkedItems);

        var text = model.GenerateText().Text;
        // Without scope owners the offset sits one character before the end, so a length of 20
        // gives offset 19; otherwise the offset is the full length.
        return new ColumnPickerResult(text, localOwners.ScopeOwners == null ? text.Length - 1 : text.Length, model.IsOwnersAppended);
    }

    private async Task FillModel(ColumnPickerModel model, IEnumerable<DeclarationPath> checkedItems)
    {
        // The first path that cannot be resolved stops the loop. Table sources already added stay
        // in the model, and text is still generated from them.
        try
        {
            // Only paths whose type passes TableSourceMembers.Contains are resolved, in input
            // order.
            var checkedTableSources = checkedItems.Where(f => DeclarationType.TableSourceMembers.Contains(f.Type));
            foreach (var checkedTableSource in checkedTableSources)
            {
                var tableSource = await DeclarationUtil.GetDeclarationByPath(checkedTableSource);
                model.AddTableSource(tableSource);
            }
        }
        catch (DeclarationNotFoundException)
        {
        }
    }
}
