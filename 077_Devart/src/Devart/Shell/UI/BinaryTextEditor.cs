/*
 * Shows a byte array as a read-only hex dump: Data passes the bytes to a HexDataFormatter whose
 * Output becomes the editor text, and also keeps them decoded with Encoding.Default as a string
 * for text search. The shared CursorPosition in pos links the two views: MoveByOffset maps a byte
 * offset to line, columns and linear text positions, and calculatePosition maps the selection
 * start back to a byte. Keyboard, mouse and paging handlers update pos and reselect the cursor
 * character through SelectByPositionAndInfocus. Find and FindNext merge matches from a text search
 * and a byte-pattern search, then highlight each match in both areas with line styles.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Devart.Shell.Common.Utils;
using VelneNo.Common;
using VelneNo.Editor;
using VelneNo.Editor.TextSource;
using VelneNo.Syntax;
using Devart.Shell;
using System.IO;
using VelneNo.Syntax.Lexer;
using System.Globalization;

namespace Devart.Shell.UI
{
    internal sealed class BinaryTextEditor : PlainTextEditor, IHexEditor, ITextSearchProvider, ISearchable, ITargetSelection, ICommandTarget
    {
        /// <summary>
        /// Стуктура, описывающая положение курсора в HEX-редакторе
        /// </summary>
        internal struct CursorPosition
        {
            /// <summary>
            /// Смещение в байтах
            /// </summary>
            public int ByteOffset;
            /// <summary>
            /// Номер строки
            /// </summary>
            public int Line;
            /// <summary>
            /// Позиция в строке в толстой области
            /// </summary>
            public int HexColumn;
            /// <summary>
            /// Позиция в строке в тонкой области
            /// </summary>
            public int AsciiColumn;
            /// <summary>
            /// Позиция выделения в тексте для левой области
            /// </summary>
            public int HexCharPosition;
            /// <summary>
            /// Позиция выделения в тексте для правой области.
            /// </summary>
            public int AsciiCharPosition;
            /// <summary>
            /// Размер выделения
            /// </summary>
            public int SelectionLength;
            /// <summary>
            /// Флаг, отвечает, на какой цифре байта курсор в левой области:
            /// - true - на старшей цифре;
            /// - false - на младшей цифре.
            /// </summary>
            public bool IsHighNibble;
            /// <summary>
            /// Флаг, отвечает, на какой позиции сфокусирован курсор:
            /// - true - в толстой области шестнадцетиричного редактирования(левая область);
            /// - false - в тонкой области символьного вывода (правая область).
            /// </summary>
            public bool IsInHexArea;

            /// <summary>
            /// Установить значения по умолчанию
            /// </summary>
            public void Reset()
            {
                ByteOffset = 0;
                Line = 0;
                HexColumn = 0;
                AsciiColumn = 0;
                HexCharPosition = 0;
                AsciiCharPosition = 0;
                // SelectByPositionAndInfocus uses this as the selection length, so after a reset
                // exactly one digit or character is selected.
                SelectionLength = 1;
                IsHighNibble = true;
                IsInHexArea = true;
            }
        }
        /// <summary>
        /// The bytes decoded with Encoding.Default and searched as text by FindReplaceUtils; the
        /// search code uses its character indices as byte offsets.
        /// </summary>
        string m_content;
        /// <summary>
        /// Set by PageUp/PageDown so the next SelectionChanged, raised by the base editor's own
        /// paging, converts the new caret back into a byte offset.
        /// </summary>
        bool m_moveBy;
        byte[] m_data;
        /// <summary>
        /// Number of bytes in m_data, 0 when there is none; every cursor move is range-checked
        /// against it.
        /// </summary>
        int m_cBytes;
        /// <summary>
        /// Matches returned since the last JumpToOffset; zero makes GetSearchResult restart both
        /// engines and makes an exhausted search report NotFound instead of Found.
        /// </summary>
        int m_iFoundPos;
        /// <summary>
        /// True only while FindNext runs, so selection changes caused by highlighting a match do
        /// not move the search start.
        /// </summary>
        bool m_searching;
        FindReplaceUtils m_findReplace;
        CursorPosition pos;
        /// <summary>
        /// Byte-pattern search over m_data; null for regular-expression searches, patterns that are
        /// not even-length hex, or when there is no data.
        /// </summary>
        FindTextHexEngine m_txhevi;
        FindReplaceOptions m_options;
        HexDataFormatter m_formatter = new HexDataFormatter();

        public BinaryTextEditor()
        {
            m_content = string.Empty;

            WinUtils.FixFPU();

            Font = new Font(VisualStyleConstants.FontMonotype.FontFamily, 10);
            BorderStyle = EditBorderStyle.None;
            ReadOnly = true;

            // No virtual space and stream-only selection keep the caret on real characters, which
            // the linear position arithmetic relies on.
            Selection.Options &= ~SelectionOptions.AllowVirtualSpace;
            Selection.AllowedSelectionMode = AllowedSelectionMode.Stream;

            MouseUp += new MouseEventHandler(OnMouseUp);
            KeyDown += new KeyEventHandler(OnKeyDown);
            SelectionChanged += new EventHandler(OnSelectionChanged);
            VisibleChanged += new EventHandler(OnVisibleChanged);
            PopupMenuId = "PopupPlainTextEditor";
            m_formatter.DataChanged += new EventHandler(df_DataChanged);
            m_formatter.OffsetChanged += new EventHandler(df_OffsetChanged);
            // The base TextChanged is forwarded through OnTextChanged to the event this class
            // redeclares with new.
            base.TextChanged += new EventHandler<TextChangedEventArgs>(OnTextChanged);
        }

        public bool IsEmpty
        {
            get
            {
                var docLines = this.Lines as IStringListEx;
                return docLines == null || docLines.IsEmpty;
            }
        }

        public int Offset
        {
            get
            {
                return (this.pos.ByteOffset);
            }
            set
            {
                // Out-of-range values are ignored and the cursor stays where it was.
                SelectByPositionAndInfocus(value);
            }
        }

        public object Data
        {
            get { return m_data as object; }
            set
            {
                // Compared by reference: assigning the same array again neither resets the cursor
                // nor reformats.
                if (m_data != value)
                {
                    var bytes = value as byte[];
                    // Anything that is not a byte array, null included, is treated as no data.
                    m_content = bytes == null ? string.Empty : System.Text.Encoding.Default.GetString(bytes);

                    this.m_data = bytes;
                    // The cursor returns to byte 0, high nibble, hex area.
                    this.pos.Reset();

                    if (bytes != null)
                    {
                        this.m_cBytes = bytes.Length;
                    }
                    else
                    {
                        this.m_cBytes = 0;
                    }

                    // The visible text is refreshed from the formatter's DataChanged and
                    // OffsetChanged handlers, not here.
                    m_formatter.SetData(bytes);
                }
            }
        }

        public new event EventHandler<TextChangedEventArgs> TextChanged;

        public CommandStatus UpdateCommand(ICommand cmd, object args)
        {
            // Copy needs a non-empty selection; Cut and Paste are both disabled and hidden since
            // the view is read only.
            if (cmd.Name == "Copy")
                cmd.Enabled = !Selection.IsEmpty;
            else if (cmd.Name == "Cut" ||
                cmd.Name == "Paste")
            {
                cmd.Enabled = cmd.Visible = false;
            }
            else
                return CommandStatus.Unsupported;

            return CommandStatus.Supported;
        }

        public CommandStatus InvokeCommand(ICommand cmd, object args)
        {
            if (cmd.Name == "Copy")
            {
                // Copies the selected characters of the dump text, in whichever area they lie.
                this.Selection.Copy();
            }
            else
                return CommandStatus.Unsupported;

            return CommandStatus.Supported;
        }

        public override FindReplaceOperations SupportedOperations
        {
            get { return (FindReplaceOperations.FindAll | FindReplaceOperations.Find); }
        }

        public override Guid EditorFactoryId
        {
            get { return Guid.Empty; }
        }

        public override ITargetSelection TargetSelection
        {
            get { return this; }
        }

        public override bool FindAll(IFindReplaceParameters fp, ISearchResultSet rs)
        {
            return false;
        }

        /// <summary>
        /// Поиск первого совпадения
        /// </summary>
        /// <param name="fp">Параметры поиска</param>
        /// <returns>true - найдено хотя бы одно вхождение; false - если совпадений нет</returns>
        public override bool Find(IFindReplaceParameters fp)
        {
            byte[] pattern = null;

            // Each Find starts fresh: the previous byte engine is dropped and the match count
            // reset.
            m_txhevi = null;
            m_iFoundPos = 0;
            m_options = fp.Options;

            // getting the search pattern

            if ((m_options & FindReplaceOptions.Regular) == 0)
            {
                // A byte-pattern search is added only when the pattern parses as hex pairs, e.g.
                // "0A1F" becomes 0x0A, 0x1F, while "AB1" leaves a text-only search.
                if ((pattern = ConvertStringToByteArray(fp.Pattern)) != null)
                    if (this.m_data != null)
                        m_txhevi = new FindTextHexEngine(m_data, pattern, m_options);
            }

            // The text engine searches the decoded content with the original parameters, so a
            // hex-like pattern is also matched as plain characters.
            m_findReplace = new FindReplaceUtils(fp, m_content);
            // Both engines start at the byte under the current selection start, decoded by
            // calculatePosition.
            calculatePosition();
            JumpToOffset(pos.ByteOffset);
            return FindNext();
        }

        /// <summary>
        /// Метод для поиска следующих вхождений
        /// </summary>
        /// <returns>true - найдено хотя бы одно вхождение; false - если совпадений больше нет</returns>
        public override bool FindNext()
        {
            m_searching = true;

            try
            {
                // Removes the previous match highlight.
                ClearLineStyles();

                var info = GetSearchResult();
                if (info != null)
                {
                    // pos serves as scratch here: the start offset yields the line and hex column
                    // where the span begins.
                    pos.ByteOffset = info.StartOffset;

                    MoveByOffset();

                    var start = new Point(pos.HexColumn, pos.Line);
                    // A zero-length match is widened to one byte so the span covers at least one
                    // hex cell.
                    if (info.StartOffset == info.EndOffset)
                        info.EndOffset++;

                    pos.ByteOffset = info.EndOffset;
                    MoveByOffset();

                    // One character before the cell of the first byte after the match, so the span
                    // ends within the match's last cell.
                    var end = new Point(pos.HexColumn - 1, pos.Line);

                    info.TextSpan = new Shell.TextSpan(start, end);
                    SelectResult(info);
                    // Counting the match makes the next GetSearchResult advance instead of
                    // restart.
                    m_iFoundPos++;
                    return true;
                }
                else
                {
                    // When both engines are exhausted the status is Found if anything was returned
                    // since the last jump, else NotFound; the start then resets to the text
                    // engine's start offset, which also zeroes the count so the next FindNext
                    // begins again.
                    m_findReplace.ProcessResult(m_iFoundPos > 0 ? SearchStatus.Found : SearchStatus.NotFound);
                    JumpToOffset(this.m_findReplace.StartOffset);
                    return false;
                }
            }
            finally
            {
                m_searching = false;
            }
        }

        public override int MarkAll(IFindReplaceParameters fp, bool clear)
        {
            return 0;
        }

        public override bool ReplaceCurrent(IFindReplaceParameters fp)
        {
            return false;
        }

        public override int ReplaceAll(IFindReplaceParameters fp, ISearchResultSet rs)
        {
            return 0;
        }

        /// <summary>
        /// Смещение, с которого осуществлять поиск
        /// </summary>
        /// <param name="offset">Смещение</param>
        void JumpToOffset(int offset)
        {
            // Zeroing the count makes the next GetSearchResult take fresh first results from both
            // engines.
            m_iFoundPos = 0;

            // Offsets past the content clamp to its last character, e.g. 120 becomes 99 for 100
            // characters; with empty content the offset is kept as given.
            this.m_findReplace.StartOffset = offset >= this.m_content.Length && this.m_content.Length > 0 ? this.m_content.Length - 1 : offset;
            // The byte engine is clamped the same way against the data length.
            if (m_txhevi != null)
                m_txhevi.StartPosition = this.m_data != null && offset >= this.m_data.Length ? this.m_data.Length - 1 : offset;
        }

        /// <summary>
        /// Получение очередного совпадения
        /// </summary>
        ITextAddress GetSearchResult()
        {
            ITextAddress taFR, taVE;
            ITextAddress res = null;

            taFR = m_findReplace.SearchResult;
            taVE = m_txhevi != null ? m_txhevi.SearchResult : null;

            // Right after a jump both engines are primed with a result and the nearer one is
            // returned.
            if (m_iFoundPos == 0)
            {
                taFR = m_findReplace.GetFirst();
                taVE = m_txhevi != null ? m_txhevi.GetFirst() : null;
                res = getSelectedResult();
            }
            else if (taVE == null)
                res = m_findReplace.GetFirst();
            else if (taFR == null)
            {
                // With no text result left only the byte engine is advanced; the branch above does
                // the same for the text engine when the byte engine has none.
                if (taVE != null)
                    res = m_txhevi.GetFirst();
            }
            else
            {
                // Both engines hold a result: the one that supplied the previous match is
                // advanced, found by the same rules getSelectedResult uses, and the choice is made
                // again. Example: with Downward clear and results at 40 (bytes) and 55 (text), 40
                // was returned last, so the byte engine moves on.
                if (taFR != null && taVE != null)
                {
                    if (m_findReplace.BoundPassed && !m_txhevi.BoundPassed)
                        m_txhevi.GetFirst();
                    else if (m_txhevi.BoundPassed && !m_findReplace.BoundPassed)
                        m_findReplace.GetFirst();
                    else if ((((m_options & FindReplaceOptions.Downward) == 0) && (taVE.StartOffset < taFR.StartOffset)) ||
                        (((m_options & FindReplaceOptions.Downward) != 0) && (taVE.StartOffset > taFR.StartOffset)))
                        m_txhevi.GetFirst();
                    else
                        m_findReplace.GetFirst();
                }
                res = getSelectedResult();
            }

            return res;
        }

        /// <summary>
        /// Выбрать из результатов поиска ближайший в соответствии с 
        /// параметрами поиска
        /// </summary>
        /// <returns>Ближайший результат</returns>
        ITextAddress getSelectedResult()
        {
            var a = m_findReplace.SearchResult;
            var b = m_txhevi != null ? m_txhevi.SearchResult : null;

            // An engine past its bound loses to one that is not; otherwise the smaller start wins
            // with Downward clear and the larger with Downward set, ties going to the text engine.
            if (a == null)
                return b;
            else if (b == null)
                return a;
            else if (m_findReplace.BoundPassed && !m_txhevi.BoundPassed)
                return b;
            else if (m_txhevi.BoundPassed && !m_findReplace.BoundPassed)
                return a;
            else if ((m_options & FindReplaceOptions.Downward) == 0)
            {
                if (Math.Min(a.StartOffset, b.StartOffset) != a.StartOffset)
                    return b; // the result from hex view
                else
                    return a; // standard result
            }
            else
            {
                if (Math.Max(a.StartOffset, b.StartOffset) != a.StartOffset)
                    return b;
                else
                    return a;
            }
        }

        void ClearLineStyles()
        {
            if (Source.LineStyles == null)
                return;

            // Walks backwards because each removal shrinks the collection; the styles of every
            // styled line are removed, not just match highlights.
            for (int i = Source.LineStyles.Count - 1; i >= 0; i--)
            {
                ILineStyle style = Source.LineStyles[i];
                Source.LineStyles.RemoveLineStyle(style.Line);
            }
        }

        /// <summary>
        /// Перевод курсора в позицию совпадения
        /// </summary>
        /// <param name="taResult">Результат поиска</param>
        void SelectResult(ITextAddress taResult)
        {
            // The span is in hex-area coordinates: X is a hex column, Y a line.
            Rectangle rect = taResult.TextSpan.ToRect();

            Position = rect.Location;

            // Single-line match: the hex span is marked as given and the character-area span is
            // rebuilt from the ascii columns of the start and end offsets.
            if (rect.Height == 0)
            {
                SetStyle(rect, TextMarkerType.SelectionStart);

                // pos is reused as scratch, so afterwards it describes EndOffset rather than the
                // caret.
                pos.ByteOffset = taResult.StartOffset;
                MoveByOffset();
                Point ptRightStart = new Point(pos.AsciiColumn, pos.Line);

                pos.ByteOffset = taResult.EndOffset;
                MoveByOffset();
                Point ptRightEnd = new Point(pos.AsciiColumn, pos.Line);

                SetStyle(new Rectangle(ptRightStart, new Size(ptRightEnd.X - ptRightStart.X, ptRightEnd.Y - ptRightStart.Y)), TextMarkerType.SelectionEnd);
                return;
            }

            Point ptLeft, ptRight;
            Size szLeft, szRight;
            int iFirstBytePosByLine;

            // Multi-line match: each line gets a hex span and a character span, the first from the
            // start byte to the line's last byte, the last from its first byte to the end, lines
            // between across their full width.
            for (int i = 0; i <= rect.Height; i++)
            {
                if (i == 0)
                {
                    pos.ByteOffset = taResult.StartOffset;
                    MoveByOffset();

                    ptRight = new Point(pos.AsciiColumn, rect.Y);
                    // Example with BytesPerLine 16 and a match at byte 20: 20 % 16 + 1 = 5, then
                    // 20 + 16 - 5 = 31, the last byte of that line.
                    iFirstBytePosByLine = (taResult.StartOffset % this.m_formatter.BytesPerLine) + 1;

                    pos.ByteOffset = taResult.StartOffset + (m_formatter.BytesPerLine - iFirstBytePosByLine);
                    MoveByOffset();

                    ptLeft = new Point(rect.X, rect.Y);

                    // +2 covers both digits of the last byte; the character span adds 1 to include
                    // its last character.
                    szLeft = new Size(pos.HexColumn - ptLeft.X + 2, 0);
                    szRight = new Size(pos.AsciiColumn - ptRight.X + 1, 0);
                }
                else if (i == rect.Height)
                {
                    // EndOffset minus its index in the line is the line's first byte, e.g. 37 - 37
                    // % 16 = 32.
                    iFirstBytePosByLine = (taResult.EndOffset % this.m_formatter.BytesPerLine);

                    pos.ByteOffset = taResult.EndOffset - iFirstBytePosByLine;
                    MoveByOffset();
                    ptLeft = new Point(pos.HexColumn, rect.Y + i);
                    ptRight = new Point(pos.AsciiColumn, rect.Y + i);

                    // The hex span runs to the span's right edge, while the character span stops
                    // just before EndOffset's column.
                    szLeft = new Size(rect.Right - pos.HexColumn, 0);
                    pos.ByteOffset = taResult.EndOffset;
                    MoveByOffset();

                    szRight = new Size(pos.AsciiColumn - ptRight.X, 0);
                }
                else
                {
                    var index = (rect.Location.Y + i + 1) * m_formatter.BytesPerLine;

                    pos.ByteOffset = index;
                    MoveByOffset();

                    ptLeft = new Point(pos.HexColumn, rect.Y + i);
                    ptRight = new Point(pos.AsciiColumn, rect.Y + i);

                    pos.ByteOffset = index + m_formatter.BytesPerLine - 1;
                    MoveByOffset();

                    // +2 covers both digits of the line's last byte.
                    szLeft = new Size(pos.HexColumn - ptLeft.X + 2, 0);
                    szRight = new Size(pos.AsciiColumn - ptRight.X, 0);
                }

                SetStyle(new Rectangle(ptLeft, szLeft), TextMarkerType.SelectionStart);
                SetStyle(new Rectangle(ptRight, szRight), TextMarkerType.SelectionEnd);
            }
        }

        void SetStyle(Rectangle rect, TextMarkerType style)
        {
            // The marker's enum name is also the style's name in the editor's style list.
            int styleIndex = LineStyles.IndexOfName(style.ToString());
            Source.LineStyles.SetLineStyle(new Range(rect.Location, new Point(rect.Right, rect.Bottom)), 1, styleIndex);
        }

        /// <summary>
        /// Конвертация строки в байт-массив
        /// </summary>
        /// <param name="source">Строка шестнадцатеричных цифр для конвертации</param>
        /// <returns>Байт-массив, заданный строкой, или null</returns>
        static byte[] ConvertStringToByteArray(string source)
        {
            // Each byte needs two digits, so odd lengths fail at once; an empty string passes and
            // yields an empty array.
            if (source.Length % 2 != 0)
                return null;
            byte[] res = new byte[source.Length / 2];
            try
            {
                for (int i = 0; i < res.Length; i++)
                {
                    // Pairs parse as bare hex with no prefix or spaces, e.g. "0a1F" gives 0x0A,
                    // 0x1F, while "0x1F" fails on "0x"; a failure returns null instead of
                    // throwing.
                    res[i] = Byte.Parse(source.Substring(i * 2, 2),
                        NumberStyles.AllowHexSpecifier,
                        CultureInfo.CurrentCulture);
                }
            }
            catch (FormatException)
            {
                res = null;
            }
            catch (ArgumentException)
            {
                res = null;
            }
            return res;
        }

        bool ITargetSelection.IsEmpty
        {
            // Reports no target selection whatever is selected in the dump.
            get { return true; }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Detaches each handler the constructor attached, then disposes the formatter this
                // editor creates.
                MouseUp -= new MouseEventHandler(OnMouseUp);
                KeyDown -= new KeyEventHandler(OnKeyDown);
                SelectionChanged -= new EventHandler(OnSelectionChanged);
                VisibleChanged -= new EventHandler(OnVisibleChanged);
                base.TextChanged -= new EventHandler<TextChangedEventArgs>(OnTextChanged);

                m_formatter.DataChanged -= new EventHandler(df_DataChanged);
                m_formatter.OffsetChanged -= new EventHandler(df_OffsetChanged);
                m_formatter.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Стандартное выделение с заданной точки
        /// </summary>
        /// <param name="point">Точка для старта</param>
        void SelectByPointPosition(int point)
        {
            // Collapses the selection to a caret at the given character index.
            Selection.Clear();
            Selection.SelectionStart = point;
            Selection.SelectionLength = 0;
        }

        /// <summary>
        /// Расчёт курсора по смещению в байтах
        /// </summary>
        void MoveByOffset()
        {
            var p = m_formatter.LineLength;
            pos.Line = (int)Math.Floor((double)this.pos.ByteOffset / (double)m_formatter.BytesPerLine);
            int i = (this.pos.ByteOffset % m_formatter.BytesPerLine);

            //указатель в шестнадцатеричной области
            pos.HexColumn = this.m_formatter.AddressWidth + m_formatter.SeparatorWidth;
            // Each preceding byte adds two digits plus GroupSeparatorSize, and each finished group
            // adds the rest of GroupSeparatorWidth. With AddressWidth 8, SeparatorWidth 2,
            // GroupSeparatorSize 1, GroupSeparatorWidth 2, GroupBytes 4, index 5 starts at 10,
            // reaches 22 after four bytes, 23 after the group gap, 26 after one more.
            byte j = 0;
            while (j < i)
            {
                pos.HexColumn += 2 + m_formatter.GroupSeparatorSize;
                if ((j = (byte)(j + 1)) % m_formatter.GroupBytes == 0)
                    pos.HexColumn += (m_formatter.GroupSeparatorWidth - m_formatter.GroupSeparatorSize);
            }

            //указатель в символьной области
            pos.AsciiColumn = this.m_formatter.AddressWidth + m_formatter.SeparatorWidth + m_formatter.GroupsWidth + i;
            // The character area starts after address, separator and all hex groups, one column
            // per byte; linear positions assume every line is LineLength characters, and the low
            // nibble lies one character right of the high one.
            pos.HexCharPosition = p * pos.Line + pos.HexColumn + (pos.IsHighNibble ? 0 : 1);
            pos.AsciiCharPosition = p * pos.Line + pos.AsciiColumn;
        }

        /// <summary>
        /// Расчёт курсора, связанный с операциями перемещения на позицию с координатами
        /// </summary>
        void calculatePosition()
        {
            var p = m_formatter.LineLength;

            // Reverse of MoveByOffset, starting from the selection start: the quotient by
            // LineLength is the line, the remainder the column.
            pos.Line = (int)Math.Floor((double)Selection.SelectionStart / (double)p);

            int i = Selection.SelectionStart % p;

            if (i < this.m_formatter.AddressWidth + m_formatter.SeparatorWidth) // попали в адресную область
            {
                // A column in the address or separator selects the line's first byte on its high
                // nibble.
                pos.ByteOffset = pos.Line * m_formatter.BytesPerLine;
                pos.IsInHexArea = true;
                pos.IsHighNibble = true;
            }
            else if (i < p - m_formatter.AsciiWidth) //попали в левую область
            {
                // Walks columns from the hex start, groupSize counting characters in a byte's cell
                // and groupPos bytes in the group; the cell's first character is the high nibble.
                // With MoveByOffset's example settings, column 26 yields byte 5 of the line, high
                // nibble, matching the forward mapping.
                pos.ByteOffset = pos.Line * m_formatter.BytesPerLine;
                byte pos1 = (byte)(this.m_formatter.AddressWidth + m_formatter.SeparatorWidth);
                byte groupPos = 0; //position in current group
                int groupSize = -1;
                while (pos1 <= i)
                {
                    if ((groupSize = (groupSize + 1)) == (2 + m_formatter.GroupSeparatorSize))
                    {
                        groupPos++;
                        groupSize = 0;
                    }

                    pos.IsHighNibble = (groupSize == 0);

                    // At a group boundary the extra separator columns are skipped and the whole
                    // group is added, so a column on a group separator maps to the next group's
                    // first byte.
                    if (groupPos == m_formatter.GroupBytes)
                    {
                        pos1 += (byte)(m_formatter.GroupSeparatorWidth - m_formatter.GroupSeparatorSize);
                        pos.ByteOffset += groupPos;
                        groupPos = 0;
                        groupSize = -1;
                        continue;
                    }
                    pos1++;
                }
                pos.ByteOffset += groupPos;
                pos.IsInHexArea = true;
            }
            else
            {
                // The column minus the start of the character area is the byte index, e.g. column
                // 45 with that area starting at 40 gives byte 5 of the line.
                pos.ByteOffset = pos.Line * (m_formatter.BytesPerLine) + i;
                pos.ByteOffset -= (this.m_formatter.AddressWidth + m_formatter.SeparatorWidth + this.m_formatter.GroupsWidth);
                pos.IsInHexArea = false;
            }
        }

        /// <summary>
        /// Устанавливает фокус в выбранную позицию
        /// </summary>
        /// <param name="offset">Смещение в байтах</param>
        void SelectByPositionAndInfocus(int offset)
        {
            // Offsets outside the data are ignored, so with no data every move does nothing and
            // moves off either end leave the cursor in place.
            if (offset < 0 || offset >= m_cBytes)
                return;
            this.pos.ByteOffset = offset;
            MoveByOffset();
            Select();
            Selection.Clear();

            // Selects at the digit or character for the current area and nibble.
            Selection.SelectionStart = pos.IsInHexArea ? pos.HexCharPosition : pos.AsciiCharPosition;
            Selection.SelectionLength = this.pos.SelectionLength;
        }

        void OnKeyDown(object sender, KeyEventArgs kea)
        {
            // Keys count as handled by default; only PageUp/PageDown and unlisted keys go on to
            // the base editor.
            kea.Handled = true;
            switch (kea.KeyData)
            {
                case Keys.Up:
                    // Moving above the first or below the last line is dropped by the range check.
                    SelectByPositionAndInfocus(this.pos.ByteOffset - m_formatter.BytesPerLine);
                    break;
                case Keys.Down:
                    this.SelectByPositionAndInfocus(this.pos.ByteOffset + m_formatter.BytesPerLine);
                    break;
                case Keys.Left:
                case Keys.Control | Keys.Left:
                    // Plain Left in the hex area steps one nibble: high goes to the previous
                    // byte's low nibble, low to the same byte's high one, e.g. byte 5 high becomes
                    // byte 4 low.
                    if ((pos.IsInHexArea == true) && (!kea.Control))
                    {
                        pos.IsHighNibble = !pos.IsHighNibble;

                        int shift = (pos.IsHighNibble == true) ? 0 : 1;
                        // If the step would leave the data the toggle is undone and the move is
                        // ignored.
                        if (this.pos.ByteOffset - shift < 0 || this.pos.ByteOffset - shift >= m_cBytes)
                            pos.IsHighNibble = !pos.IsHighNibble;
                        this.SelectByPositionAndInfocus(this.pos.ByteOffset - shift);
                    }
                    else
                    {
                        // Ctrl+Left, or Left in the character area, steps a whole byte and lands
                        // on the high nibble.
                        if (pos.IsInHexArea == true)
                            pos.IsHighNibble = true;
                        this.SelectByPositionAndInfocus(this.pos.ByteOffset - 1);
                    }
                    break;
                case Keys.Right:
                case Keys.Control | Keys.Right:
                    if ((pos.IsInHexArea == true) && (!kea.Control))
                    {
                        // Right mirrors Left: high goes to the same byte's low nibble, low to the
                        // next byte's high nibble.
                        pos.IsHighNibble = !pos.IsHighNibble;
                        int shift = pos.IsHighNibble == true ? 1 : 0;
                        if (this.pos.ByteOffset + shift < 0 || this.pos.ByteOffset + shift >= m_cBytes)
                            pos.IsHighNibble = !pos.IsHighNibble;
                        this.SelectByPositionAndInfocus(this.pos.ByteOffset + shift);
                    }
                    else
                    {
                        if (pos.IsInHexArea == true)
                            pos.IsHighNibble = true;
                        this.SelectByPositionAndInfocus(this.pos.ByteOffset + 1);
                    }
                    break;
                case Keys.Tab:
                    // Switches between hex and character area on the same byte.
                    pos.IsInHexArea = !pos.IsInHexArea;
                    this.SelectByPositionAndInfocus(this.pos.ByteOffset);
                    break;
                case Keys.Home:
                    // Goes to the line's first byte, e.g. 37 becomes 32 with 16 bytes per line.
                    pos.ByteOffset = pos.ByteOffset - (pos.ByteOffset % m_formatter.BytesPerLine);
                    this.SelectByPositionAndInfocus(this.pos.ByteOffset);
                    break;
                case Keys.End:
                    // Goes to the line's last byte, e.g. 37 becomes 47; on a short last line that
                    // offset lies past the data and the key does nothing.
                    this.SelectByPositionAndInfocus(pos.ByteOffset + m_formatter.BytesPerLine - (pos.ByteOffset % m_formatter.BytesPerLine) - 1);
                    break;
                case Keys.PageUp:
                case Keys.PageDown:
                    // Paging is left to the base editor: the selection collapses to the caret and
                    // m_moveBy makes OnSelectionChanged turn the paged caret back into a byte.
                    this.SelectByPointPosition(this.pos.IsInHexArea ? this.pos.HexCharPosition : this.pos.AsciiCharPosition);
                    m_moveBy = true;
                    kea.Handled = false;
                    break;

                default:
                    kea.Handled = false;
                    break;
            }
        }

        void OnSelectionChanged(object sender, EventArgs ea)
        {
            if (m_moveBy)
            {
                m_moveBy = false;

                bool flag = this.pos.IsInHexArea;
                int selectionStart = Selection.SelectionStart;
                // A caret at the very end of the text steps back one character so it decodes
                // inside the last line.
                if (selectionStart == Text.Length && selectionStart > 0)
                    Selection.SelectionStart = Selection.SelectionStart - 1;
                calculatePosition();
                // calculatePosition picks the area from the column; the user's area is restored so
                // paging keeps it.
                this.pos.IsInHexArea = flag;
                this.SelectByPositionAndInfocus(this.pos.ByteOffset);
            }

            // Outside FindNext, each caret move makes the next search continue from the byte under
            // the caret.
            if (!m_searching && m_findReplace != null)
            {
                calculatePosition();
                JumpToOffset(this.pos.ByteOffset);
            }

            // Match highlighting is removed on every selection change.
            ClearLineStyles();
        }

        void OnVisibleChanged(object sender, EventArgs ea)
        {
            // Hiding clears the formatter's data; m_data, m_content and pos are kept.
            if (!Visible)
            {
                m_formatter.SetData(null);
            }
        }

        void df_DataChanged(object sender, EventArgs e)
        {
            if (m_formatter.IsEmpty)
            {
                Text = m_formatter.Output;

                if (Focused)
                {
                    // When focused, the cursor returns to byte 0 and focus is reasserted.
                    SelectByPositionAndInfocus(0);
                    Focus();
                }
            }
        }

        void df_OffsetChanged(object sender, EventArgs e)
        {
            // The formatter's output replaces the whole text on each offset change.
            Text = m_formatter.Output;
        }

        void OnTextChanged(object sender, TextChangedEventArgs e)
        {
            // The handler is copied first so an unsubscribe between the null check and the call
            // cannot break it; the original sender is passed on.
            var handler = TextChanged;
            handler?.Invoke(sender, e);
        }

        void OnMouseUp(object sender, MouseEventArgs e)
        {
            // A plain click leaves an empty selection, which is decoded to a byte and replaced by
            // a one-character selection there; a dragged selection is left alone.
            if (Selection.IsEmpty)
            {
                calculatePosition();
                SelectByPositionAndInfocus(pos.ByteOffset);
            }
        }
    }
}
