/*
 * Puts generated column text into the editor in place of the member list's filter span, and later
 * reformats that text. GenerateColumnPickerText asks the resolved column picker service for INSERT
 * or SELECT text, depending on a context flag. It replaces the span with that text, places the
 * caret, and widens the span to cover the new text, recording whether owners were appended.
 * FormatPickedColumns reads that span back, formats it, writes it in its place and moves the caret
 * by the change in length.
 */
using Devart.SytaTor;
using Devart.SytaTor.ZalbeLia.Core.Features.Common.Models;
using Devart.SytaTor.ZalbeLia.Core.Features.Common.Utils;
using Devart.SytaTor.ZalbeLia.Core.Features.MemberList;
using Devart.Shell;
using System.Collections.Generic;
using System.Drawing;
using System.Threading.Tasks;
using Devart.SytaTor.CodeDom;

namespace Devart.SytaTor.ZalbeLia
{
    public class ColumnPickerUtil
    {
        public static async Task GenerateColumnPickerText(IIocContainer container,
            MemberListViewModel mlvm,
            IEnumerable<DeclarationPath> paths,
            IZalbeLiaEnvironmentDescriptor environment,
            IZalbeLiaWindowHost host)
        {
            var service = container.Resolve<IColumnPickerService>();
            // The IsInsertStatement context flag chooses the generator. Both generators receive
            // the same paths, owners, span start and context types.
            var result = mlvm.ContextInfo.ContextProperties.GetFlag("IsInsertStatement")
                ? await service.GenerateInsert(paths, mlvm.ContextInfo.LocalOwners, mlvm.FilterSpan.Start, mlvm.ContextInfo.AvailableContextTypes, environment)
                : await service.GenerateSelect(paths, mlvm.ContextInfo.LocalOwners, mlvm.FilterSpan.Start, mlvm.ContextInfo.AvailableContextTypes, environment);
            host.ReplaceText(mlvm.FilterSpan.Start, mlvm.FilterSpan.End, result.Text);
            // The caret lands at the result's offset, counted from the span start through absolute
            // offsets. For example, a span start at offset 100 with Offset 7 puts the caret at
            // offset 107.
            host.CaretPosition = host.OffsetToLineColumn(host.LineColumnToOffset(mlvm.FilterSpan.Start) + result.Offset);
            var end = host.OffsetToLineColumn(host.LineColumnToOffset(mlvm.FilterSpan.Start) + result.Text.Length);
            mlvm.IsOwnersAppended = result.IsOwnersAppended;
            // The span is widened to end after the inserted text, so FormatPickedColumns later
            // formats exactly what was written here.
            mlvm.FilterSpan = new TextSpan(mlvm.FilterSpan.Start, end);
            host.CaretPosition = host.OffsetToLineColumn(host.LineColumnToOffset(mlvm.FilterSpan.Start) + result.Offset);
        }

        public static void FormatPickedColumns(IIocContainer container, MemberListViewModel mlvm, IZalbeLiaWindowHost host)
        {
            var caretPos = host.CaretPosition;
            var start = mlvm.FilterSpan.Start;
            var end = mlvm.FilterSpan.End;
            var formatter = container.Resolve<ICodeFormatter>();
            var caretOffs = host.LineColumnToOffset(caretPos);
            string source;
            string formatted;
            // With owners appended, the text is formatted from the statement start with default
            // settings. Otherwise only the span is parsed as a select list, starting at the span's
            // column.
            if (mlvm.IsOwnersAppended)
            {
                start = mlvm.StatementSpan.Start;
                source = host.GetTextInRange(start, end);
                formatted = formatter.FormatText(source);
            }
            else
            {
                var options = new CodeFormatterSettings(container, StartParseRule.SelectList);
                options.SetStartPosition(Point.Empty, host.CalcColumnIndex(start));
                source = host.GetTextInRange(start, end);
                formatted = formatter.FormatText(source, (IOptionGroup)null, options);
            }

            host.ReplaceText(start, end, formatted);
            // The caret moves by the change in length. A caret at offset 120 with 30 source
            // characters formatted into 36 moves to offset 126.
            host.CaretPosition = host.OffsetToLineColumn(caretOffs + (formatted.Length - source.Length));
        }
    }
}
