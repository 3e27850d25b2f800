/*
 * Shows a byte array as linked hex and text columns in a read-only editor, with an InternalState
 * cursor (byte offset, nibble, hex or text side) that decides where the caret goes. Setting Data
 * decodes the bytes into a text copy, resets the state and hands the bytes to hexView, whose
 * callbacks fill the editor's Text. CalculatePositions maps a byte offset to columns and selection
 * indices; ReadSelectionPosition maps the current selection back to an offset; MoveTo and the key
 * handler move the cursor through both. Find runs a text search and, for an even-length non-regex
 * pattern of hex digits, a byte search side by side, and FindNext highlights whichever hit comes
 * first in the search direction.
 */
using System;
using System.Drawing;
using Devart.Shell;
using Devart.Shell.Common.Utils;

namespace IF
{
    /// <summary>
    /// Связанный просмотр (линейный/шеснадцатиричный).
    /// </summary>
    internal sealed class HexViewEditor : NFF, IHexEditor
    {
        /// <summary>
        /// Decoded copy of data that textSearch runs over; empty when there is no data.
        /// </summary>
        private string text;
        private byte[] data = null;
        /// <summary>
        /// Set by PageUp/PageDown so the next SelectionChanged re-reads where the editor paged to
        /// and snaps the caret onto a byte.
        /// </summary>
        private bool pageMoved;

        private InternalState state; //содержит состояние в данный момент. от него зависит отрисовка
        /// <summary>
        /// Cached length of data, 0 when null; MoveTo ignores any offset outside 0..dataLength-1.
        /// </summary>
        private int dataLength;
        /// <summary>
        /// Hits returned since the last reset. Zero makes GetNextResult restart both engines and
        /// makes FindNext report NotFound rather than NoMore.
        /// </summary>
        private int foundCount;
        /// <summary>
        /// True while FindNext runs, so HandleSelectionChanged does not move the search start when
        /// highlighting a hit changes the selection.
        /// </summary>
        private bool searching;

        private FindReplaceUtils textSearch;
        /// <summary>
        /// Created only when the pattern parses as hex bytes and data is present; null otherwise,
        /// and the text search then runs alone.
        /// </summary>
        private FindTextHexEngine hexSearch;
        /// <summary>
        /// Options of the last Find, read later for the PatternBackward direction.
        /// </summary>
        private FindReplaceOptions searchOptions;
        private wFm hexView = new wFm();

        /// <summary>
        /// Every handler attached here is detached in Dispose.
        /// </summary>
        public HexViewEditor()
        {
            text = string.Empty;

            WinUtils.FixFPU();

            Font = new System.Drawing.Font(VisualStyleConstants.FontMonotype.FontFamily, 10F);
            BorderStyle = VelneNo.Common.EditBorderStyle.None;
            ReadOnly = true;
            // Block selection is turned off so that a selection is always one stream range, which
            // ReadSelectionPosition can map to an offset.
            Selection.Options &= ~VelneNo.Editor.SelectionOptions.AllowBlockSelection;
            Selection.AllowedSelectionMode = VelneNo.Editor.AllowedSelectionMode.Stream;

            MouseUp += HandleMouseUp;

            KeyDown += HandleKeyDown;
            SelectionChanged += HandleSelectionChanged;
            VisibleChanged += HandleVisibleChanged;

            psY(ServiceManager.CommandBars["PopupPlainTextEditor"]);

            // HandleViewLoaded and HandleViewChanged are registered here and removed through Bhc
            // and xhu in Dispose.
            hexView.Ghx(HandleViewLoaded);
            hexView.jhI(HandleViewChanged);
            // The base event is re-raised through the TextChanged event declared below.
            base.TextChanged += HandleTextChanged;
        }

        public bool IsEmpty
        {
            get
            {
                // True when Lines is not an IStringListEx, or when that list is empty.
                IStringListEx lines = Lines as IStringListEx;
                return lines == null || lines.IsEmpty;
            }
        }

        /// <summary>
        /// Offset is the byte index. Line, HexColumn and TextColumn are derived from it, and
        /// HexPosition and TextPosition are absolute Selection indices. FirstNibble picks which of
        /// the byte's two hex digits holds the caret, and InHex which column does.
        /// </summary>
        internal struct InternalState
        {
            public int Offset;
            public int Line;
            public int HexColumn;
            public int TextColumn;
            public int HexPosition;
            public int TextPosition;
            public int Length;
            public bool FirstNibble;
            public bool InHex;

            public void Reset()
            {
                Offset = 0;
                Line = 0;
                HexColumn = 0;
                TextColumn = 0;
                HexPosition = 0;
                TextPosition = 0;
                // A length of 1 makes MoveTo select a single character, either one hex digit or
                // one text character.
                Length = 1;
                FirstNibble = true;
                InHex = true;
            }
        }

        public int Offset
        {
            get
            {
                return state.Offset;
            }
            set
            {
                // Goes through MoveTo, so an out-of-range value leaves the state unchanged.
                MoveTo(value);
            }
        }

        public object Data
        {
            get
            {
                return data;
            }
            set
            {
                // Any value that is not a byte[] is treated as no data: text becomes empty and
                // data null.
                byte[] bytes = value as byte[];
                text = bytes == null ? string.Empty : System.Text.Encoding.Default.GetString(bytes);
                data = bytes;
                state.Reset();
                dataLength = data == null ? 0 : data.Length;
                // hexView gets the bytes, and HandleViewLoaded later fills Text from it.
                hexView.AHv(bytes);
            }
        }

        /// <summary>
        /// Backing delegate for the event below; HandleTextChanged invokes it.
        /// </summary>
        private EventHandler<TextChangedEventArgs> textChanged;

        public event EventHandler<TextChangedEventArgs> TextChanged
        {
            add
            {
                textChanged += value;
            }

            remove
            {
                textChanged -= value;
            }
        }

        public string ShortcutContext
        {
            get
            {
                return null;
            }
        }

        public void RegisterCommandHandlers(string cmdSetGuid, string cmdId, CommandHandler invokeHandler, CommandHandler updateHandler)
        {
        }

        /// <summary>
        /// Copy is enabled only while something is selected. Cut and Paste are disabled and hidden
        /// because the editor is read-only. Any other command gets NotSupported.
        /// </summary>
        public CommandStatus UpdateCommand(ICommand command, object args)
        {
            if (command.Name == "Copy")
            {
                command.Enabled = !Selection.IsEmpty;
            }
            else if (command.Name == "Cut" || command.Name == "Paste")
            {
                command.Enabled = command.Visible = false;
            }
            else
            {
                return CommandStatus.NotSupported;
            }
            return CommandStatus.Success;
        }

        /// <summary>
        /// Copy is the only command this editor carries out.
        /// </summary>
        public CommandStatus InvokeCommand(ICommand command, object args)
        {
            if (command.Name == "Copy")
            {
                Selection.Copy();
            }
            else
            {
                return CommandStatus.NotSupported;
            }
            return CommandStatus.Success;
        }

        #region ISearchable members

        public override FindReplaceOperations SupportedOperations
        {
            get
            {
                return FindReplaceOperations.Find | FindReplaceOperations.MarkAll;
            }
        }

        public override string DocumentView
        {
            get
            {
                return null;
            }
        }

        public override Guid EditorFactoryId
        {
            get
            {
                return Guid.Empty;
            }
        }

        /// <summary>
        /// Returns this editor itself; its explicit ITargetSelection.IsEmpty always reports true.
        /// </summary>
        public override ITargetSelection TargetSelection
        {
            get
            {
                return this;
            }
        }

        public override bool FindAll(IFindReplaceParameters findParams, ISearchResultSet results)
        {
            return false;
        }

        /// <summary>
        /// Resets the hit count, builds the engines, starts from the byte under the current
        /// selection and returns the first hit through FindNext. Example: "4A0F" parses to {0x4A,
        /// 0x0F}, so a byte search for those two bytes runs next to a text search for the four
        /// characters. "4A0" has odd length, so only the text search runs.
        /// </summary>
        public override bool Find(IFindReplaceParameters findParams)
        {
            string pattern = findParams.Pattern;
            byte[] hexPattern = null;

            hexSearch = null;
            foundCount = 0;
            searchOptions = findParams.Options;

            //если поиск не по регулярному выражению,
            //то попытаемся преобразовать строку в шестнадцатиричное значение
            if ((searchOptions & FindReplaceOptions.Regex) == 0)
            {
                hexPattern = ParseHex(pattern);

                if (hexPattern != null && data != null)
                {
                    hexSearch = new FindTextHexEngine(data, hexPattern, searchOptions);
                }
            }
            // The text search is always built, also for regex patterns.
            textSearch = new FindReplaceUtils(findParams, text);

            // The caret is read first so that ResetSearchStart uses its offset.
            ReadSelectionPosition();
            ResetSearchStart(state.Offset);

            return FindNext();
        }

        /// <summary>
        /// Maps the next hit to a hex-column span, clears the previous highlight and draws the new
        /// one, and counts the hit.
        /// </summary>
        public override bool FindNext()
        {
            searching = true;
            try
            {
                ClearMarkers();

                ITextAddress address = GetNextResult();
                if (address != null)
                {
                    // A first pass at the start offset yields the start point in the hex column.
                    state.Offset = address.StartOffset;
                    CalculatePositions();

                    Point start = new Point(state.HexColumn, state.Line);

                    //для шестгадцатиричного поиска конечная позиия не включается
                    if (address.StartOffset == address.EndOffset)
                    {
                        // Example: a hit reported as 5..5 becomes 5..6, so the span covers byte 5.
                        address.EndOffset++;
                    }

                    state.Offset = address.EndOffset;
                    CalculatePositions();

                    // The end offset lies one past the last byte, so its HexColumn is where the
                    // next byte's cell begins; subtracting 1 ends the span just before that cell.
                    Point end = new Point(state.HexColumn - 1, state.Line);
                    address.TextSpan = new TextSpan(start, end);

                    HighlightResult(address);

                    foundCount++;
                    return true;
                }
                else
                {
                    // Reports NoMore after earlier hits and NotFound otherwise, then resets the
                    // start to textSearch.StartOffset with foundCount 0, so the next call starts
                    // both engines afresh.
                    textSearch.ProcessResult(foundCount > 0 ?
                        SearchStatus.NoMore :
                        SearchStatus.NotFound);
                    ResetSearchStart(textSearch.StartOffset);
                    return false;
                }
            }
            finally
            {
                // Cleared in finally so that an exception cannot leave selection tracking switched
                // off.
                searching = false;
            }
        }


        public override int MarkAll(IFindReplaceParameters findParams, bool clearPreviouslyMarked)
        {
            return 0;
        }

        public override bool ReplaceCurrent(IFindReplaceParameters findParams)
        {
            return false;
        }

        public override int ReplaceAll(IFindReplaceParameters findParams, ISearchResultSet results)
        {
            return 0;
        }

        /// <summary>
        /// Clamps the start to the last index: with a text length of 10, an offset of 10 becomes 9,
        /// and empty text keeps the offset as given. The byte engine is clamped the same way
        /// against data. Zeroing foundCount makes the next GetNextResult call GetFirst on both
        /// engines.
        /// </summary>
        private void ResetSearchStart(int offset)
        {
            foundCount = 0;
            textSearch.StartOffset = offset >= text.Length && text.Length > 0 ? text.Length - 1 : offset;
            if (hexSearch != null)
            {
                hexSearch.StartPosition = data != null && offset >= data.Length ? data.Length - 1 : offset;
            }
        }

        /// <summary>
        /// On the first call both engines are advanced and the nearer hit wins. After that, only
        /// the engine that supplied the previous hit is advanced, and the other engine's pending
        /// hit stays in the contest. Forward example: a text hit at 12 and a hex hit at 7 were
        /// pending and 7 was returned; the hex engine advances to, say, 20, and the text hit at 12
        /// is returned next.
        /// </summary>
        private ITextAddress GetNextResult()
        {
            ITextAddress textResult;
            ITextAddress hexResult;
            ITextAddress result = null;
            textResult = textSearch.SearchResult;
            hexResult = (hexSearch != null) ? hexSearch.SearchResult : null;

            if (foundCount == 0)
            {
                textResult = textSearch.GetFirst();
                hexResult = (hexSearch != null) ? hexSearch.GetFirst() : null;

                result = SelectNearestResult();
            }
            else
            {
                // A null hexResult also covers the case where no byte search exists; the text
                // engine is then the only source.
                if (hexResult == null)  //символьный поиск
                {
                    result = textSearch.GetFirst();
                }
                else if (textResult == null && hexResult != null)     //шеснадцатиричный поиск
                {
                    result = hexSearch.GetFirst();
                }
                else if (textResult != null && hexResult != null)
                {
                    // An engine whose BoundPassed is set is left alone while the other one is not.
                    if (textSearch.BoundPassed && !hexSearch.BoundPassed)
                    {//кончился символьный поиск
                        hexSearch.GetFirst();
                    }
                    else if (hexSearch.BoundPassed && !textSearch.BoundPassed)
                    {// кончился шеснадцатиричный поиск
                        textSearch.GetFirst();
                    }
                    else if ((searchOptions & FindReplaceOptions.PatternBackward) == 0 && hexResult.StartOffset < textResult.StartOffset
                       || (searchOptions & FindReplaceOptions.PatternBackward) != 0 && hexResult.StartOffset > textResult.StartOffset)
                    {
                        hexSearch.GetFirst();
                    }
                    else
                    {
                        textSearch.GetFirst();
                    }
                    result = SelectNearestResult();
                }
            }
            return result;
        }

        /// <summary>
        /// A non-null hit beats null, and a hit from an engine without BoundPassed beats one from
        /// an engine with it. Otherwise the smaller StartOffset wins going forward and the larger
        /// going backward. Ties go to the text hit: forward, text at 12 against hex at 12 returns
        /// the text hit.
        /// </summary>
        private ITextAddress SelectNearestResult()
        {
            ITextAddress textResult = textSearch.SearchResult;
            ITextAddress hexResult = (hexSearch != null) ? hexSearch.SearchResult : null;

            if (textResult == null)
            {
                return hexResult;
            }
            if (hexResult == null)
            {
                return textResult;
            }
            if (textSearch.BoundPassed && !hexSearch.BoundPassed)
            {
                return hexResult;
            }
            if (hexSearch.BoundPassed && !textSearch.BoundPassed)
            {
                return textResult;
            }
            if ((searchOptions & FindReplaceOptions.PatternBackward) == 0)
            {
                return Math.Min(textResult.StartOffset, hexResult.StartOffset) == textResult.StartOffset ? textResult : hexResult;
            }
            return Math.Max(textResult.StartOffset, hexResult.StartOffset) == textResult.StartOffset ? textResult : hexResult;
        }

        private void ClearMarkers()
        {
            if (Source.LineStyles == null)
            {
                return;
            }

            // Walks from the last entry down and removes the style on each entry's line.
            for (int index = Source.LineStyles.Count - 1; index >= 0; index--)
            {
                VelneNo.Editor.TextSource.ILineStyle lineStyle = Source.LineStyles[index];
                Source.LineStyles.RemoveLineStyle(lineStyle.Line);
            }
        }

        /// <summary>
        /// A span with Height 0 sits on one row and is marked directly in hex, with the text range
        /// computed from the two offsets. Longer spans are marked row by row: the first row from
        /// the start to the row's last byte, middle rows in full, and the last row from its first
        /// byte to the end.
        /// </summary>
        private void HighlightResult(ITextAddress address)
        {
            Rectangle bounds = address.TextSpan.ToRect();

            // The caret moves to the start of the hex span.
            Position = bounds.Location;

            if (bounds.Height == 0)
            {
                MarkRange(bounds, TextMarkerType.HexTextAddress);

                state.Offset = address.StartOffset;
                CalculatePositions();
                Point textStart = new Point(state.TextColumn, state.Line);

                state.Offset = address.EndOffset;
                CalculatePositions();
                Point textEnd = new Point(state.TextColumn, state.Line);

                // The text range ends at EndOffset's text column, which lies one past the last
                // character.
                MarkRange(new Rectangle(textStart, new Size(textEnd.X - textStart.X, textEnd.Y - textStart.Y)), TextMarkerType.TextAddress);
            }
            else
            {
                Point hexStart, textStart;
                Size hexSize, textSize;
                int column;

                for (int row = 0; row <= bounds.Height; row++)
                {
                    if (row == 0)
                    {
                        state.Offset = address.StartOffset;
                        CalculatePositions();
                        textStart = new Point(state.TextColumn, bounds.Y);
                        // column is the 1-based position of the start byte in its row. With UHV()
                        // = 16 and StartOffset 21, column = 6 and the offset becomes 21 + 10 = 31,
                        // the row's last byte.
                        column = address.StartOffset % hexView.UHV() + 1;

                        state.Offset = address.StartOffset + (hexView.UHV() - column);
                        CalculatePositions();

                        hexStart = new Point(bounds.X, bounds.Y);

                        // Adding 2 takes the width past both hex digits of the last byte; adding 1
                        // on the text side includes the last character.
                        hexSize = new Size(state.HexColumn - hexStart.X + 2, 0);

                        textSize = new Size(state.TextColumn - textStart.X + 1, 0);
                    }
                    else if (row == bounds.Height)
                    {
                        // Rewinds to the last row's first byte: with UHV() = 16 and EndOffset 40,
                        // column = 8 and the offset becomes 32.
                        column = address.EndOffset % hexView.UHV();
                        state.Offset = address.EndOffset - column;
                        CalculatePositions();

                        hexStart = new Point(state.HexColumn, bounds.Y + row);
                        textStart = new Point(state.TextColumn, bounds.Y + row);

                        hexSize = new Size(bounds.Right - state.HexColumn, 0);

                        state.Offset = address.EndOffset;
                        CalculatePositions();

                        textSize = new Size(state.TextColumn - textStart.X, 0);
                    }
                    else
                    {
                        // Only the columns of this offset are used, and any multiple of UHV()
                        // gives column 0. The row itself comes from bounds.Y + row.
                        int lineOffset = (bounds.Location.Y + row + 1) * hexView.UHV();

                        state.Offset = lineOffset;
                        CalculatePositions();
                        hexStart = new Point(state.HexColumn, bounds.Y + row);
                        textStart = new Point(state.TextColumn, bounds.Y + row);

                        // The row's last byte gives the right edge of the middle-row widths.
                        state.Offset = lineOffset + hexView.UHV() - 1;
                        CalculatePositions();
                        hexSize = new Size(state.HexColumn - hexStart.X + 2, 0);
                        textSize = new Size(state.TextColumn - textStart.X + 1, 0);
                    }
                    MarkRange(new Rectangle(hexStart, hexSize), TextMarkerType.HexTextAddress);
                    MarkRange(new Rectangle(textStart, textSize), TextMarkerType.TextAddress);
                }
            }
        }

        private void MarkRange(Rectangle bounds, TextMarkerType markerType)
        {
            // The style is looked up by the marker type's name and applied to the range from the
            // top-left to the bottom-right of bounds; Height 0 keeps that range on one row.
            int styleIndex = LineStyles.IndexOfName(markerType.ToString());
            Source.LineStyles.SetLineStyle(new VelneNo.Common.Range(bounds.Location, new Point(bounds.Right, bounds.Bottom)),
                1, styleIndex);
        }

        /// <summary>
        /// Преобразует строку в шестнадцатиричное значение.
        /// </summary>
        /// <param name="hex">строка.</param>
        /// <returns>Преобразованная строка.</returns>
        private static byte[] ParseHex(string hex)
        {
            // An odd length cannot make whole bytes, so null is returned and only the text search
            // runs.
            if (hex.Length % 2 != 0)
            {
                return null;
            }

            // An empty pattern gives an empty, non-null array.
            byte[] bytes = new byte[hex.Length / 2];

            try
            {
                for (int index = 0; index < bytes.Length; index++)
                {
                    // Each pair of characters is parsed as one hex byte, in either letter case:
                    // "4a0F" gives {0x4A, 0x0F}. A pair such as "zz" throws FormatException and
                    // the method returns null.
                    bytes[index] = byte.Parse(hex.Substring(index * 2, 2), System.Globalization.NumberStyles.AllowHexSpecifier,
                       System.Globalization.CultureInfo.CurrentCulture);
                }
            }
            catch (FormatException)
            {
                bytes = null;
            }
            catch (ArgumentException)
            {
                bytes = null;
            }
            return bytes;
        }

        #endregion

        bool ITargetSelection.IsEmpty
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Detaches everything the constructor attached, then disposes hexView.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                MouseUp -= HandleMouseUp;
                KeyDown -= HandleKeyDown;
                SelectionChanged -= HandleSelectionChanged;
                VisibleChanged -= HandleVisibleChanged;
                base.TextChanged -= HandleTextChanged;
                hexView.Bhc(HandleViewLoaded);
                hexView.xhu(HandleViewChanged);
                hexView.Dispose();
            }
            base.Dispose(disposing);
        }

        //Устанавливает курсор в заданную позицию
        private void SetCaret(int position)
        {
            // Clears the selection, then leaves a zero-length caret at position.
            Selection.Clear();
            Selection.SelectionStart = position;
            Selection.SelectionLength = 0;
        }

        /// <summary>
        /// Line = Offset / UHV() and column = Offset % UHV(). HexColumn starts at dHU()+NHN() and
        /// grows by 2+VHh() per preceding byte, plus vHK()-VHh() after every qHr() bytes. Example
        /// with start 10, VHh() 1, qHr() 4, vHK() 2 and column 5: 10 + 5×3 + 1 = 26.
        /// </summary>
        private void CalculatePositions()
        {
            int column;

            // Xh2() is used as the number of characters per row in Selection index space.
            byte lineLength = hexView.Xh2();

            state.Line = (int)Math.Floor((double)state.Offset / (double)hexView.UHV());
            column = state.Offset % hexView.UHV();
            state.HexColumn = hexView.dHU() + hexView.NHN();

            byte index = 0;
            while (index < column)
            {
                state.HexColumn += 2 + hexView.VHh();
                if ((index = (byte)(index + 1)) % hexView.qHr() == 0)
                {
                    state.HexColumn += hexView.vHK() - hexView.VHh();
                }
            }
            state.TextColumn = hexView.dHU() + hexView.NHN() + hexView.zhj() + column;

            // The second nibble moves HexPosition one character to the right.
            state.HexPosition = lineLength * state.Line + state.HexColumn + (state.FirstNibble ? 0 : 1);
            state.TextPosition = lineLength * state.Line + state.TextColumn;
        }

        /// <summary>
        /// The inverse of CalculatePositions. The Selection index is split into row and column by
        /// Xh2(). A column before dHU()+NHN() maps to the row's first byte. A column before
        /// lineLength-yhF() is walked character by character through the hex cells. Any later
        /// column is in the text part.
        /// </summary>
        private void ReadSelectionPosition()
        {
            int column;
            byte lineLength = hexView.Xh2();

            state.Line = (int)Math.Floor((double)Selection.SelectionStart / (double)lineLength);
            column = Selection.SelectionStart % lineLength;

            if (column < hexView.dHU() + hexView.NHN())
            {
                //находимся в области смещения
                state.Offset = state.Line * hexView.UHV();
                state.InHex = true;
                state.FirstNibble = true;
            }
            else if (column < lineLength - hexView.yhF())
            {
                //находимся в шельестнадцатиричной части
                state.Offset = state.Line * hexView.UHV();

                byte position = (byte)(hexView.dHU() + hexView.NHN());
                int byteCount = 0;
                int charIndex = -1;
                // Example with start 10, VHh() 1, qHr() 4: column 13 resolves to byte 1 at its
                // first nibble, and column 14 to byte 1 at its second nibble, because each cell
                // takes 3 characters.
                while (position <= column)
                {
                    if ((charIndex = charIndex + 1) == 2 + hexView.VHh())
                    {
                        byteCount++;
                        charIndex = 0;
                    }
                    state.FirstNibble = charIndex == 0;
                    if (byteCount == hexView.qHr())
                    {
                        // At a group boundary, the extra gap is skipped and the counted bytes are
                        // added to Offset.
                        position += (byte)(hexView.vHK() - hexView.VHh());
                        state.Offset += byteCount;
                        byteCount = 0;
                        charIndex = -1;
                    }
                    else
                        position++;
                }
                state.Offset += byteCount;
                state.InHex = true;
            }
            else
            {
                //находимся в текстовой части
                state.Offset = state.Line * hexView.UHV() + column;
                // Example: with dHU()+NHN()+zhj() = 60, column 63 gives byte 3 of the row.
                state.Offset -= hexView.dHU() + hexView.NHN() + hexView.zhj();
                state.InHex = false;
            }
        }

        /// <summary>
        /// Rejects out-of-range offsets without touching the state, which makes edge keystrokes
        /// no-ops. Callers set FirstNibble and InHex beforehand, and this method places a
        /// state.Length selection on the chosen column.
        /// </summary>
        private void MoveTo(int offset)
        {
            if (offset < 0 || offset >= dataLength)
            {
                return;
            }

            state.Offset = offset;
            CalculatePositions();

            Select();
            Selection.Clear();
            Selection.SelectionStart = state.InHex ? state.HexPosition : state.TextPosition;
            Selection.SelectionLength = state.Length;
        }

        private void HandleKeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            // Keys count as handled unless a case below hands them back to the editor.
            e.Handled = true;

            switch (e.KeyData)
            {
                case System.Windows.Forms.Keys.Up:
                    // Moves one row of UHV() bytes; moves past either end are ignored by MoveTo.
                    MoveTo(state.Offset - hexView.UHV());
                    return;
                case System.Windows.Forms.Keys.Down:
                    MoveTo(state.Offset + hexView.UHV());
                    return;
                case System.Windows.Forms.Keys.Left:
                case System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Left:
                    // In hex without Ctrl, Left steps one nibble. From byte 5's second digit it
                    // goes to byte 5's first digit; from byte 5's first digit it goes to byte 4's
                    // second digit.
                    if (state.InHex && !e.Control)
                    {
                        // Without this stop, the flag would flip while MoveTo(-1) is ignored,
                        // leaving the nibble out of step with the caret.
                        if (state.Offset == 0 && state.FirstNibble)
                        {
                            return;
                        }
                        state.FirstNibble = !state.FirstNibble;
                        MoveTo(state.Offset - (state.FirstNibble ? 0 : 1));
                        return;
                    }
                    else
                    {
                        // Ctrl+Left, or Left in the text column, moves a whole byte and returns to
                        // the first nibble.
                        if (state.InHex)
                        {
                            state.FirstNibble = true;
                        }
                        MoveTo(state.Offset - 1);
                    }
                    return;
                case System.Windows.Forms.Keys.Right:
                case System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Right:
                    if (state.InHex && !e.Control)
                    {
                        // The same guard at the last byte's second digit, mirroring the Left case.
                        if (state.Offset == dataLength - 1 && !state.FirstNibble)
                        {
                            return;
                        }
                        state.FirstNibble = !state.FirstNibble;
                        MoveTo(state.Offset + (state.FirstNibble ? 1 : 0));
                        return;
                    }
                    else
                    {
                        if (state.InHex)
                        {
                            state.FirstNibble = true;
                        }
                        MoveTo(state.Offset + 1);
                    }
                    return;
                case System.Windows.Forms.Keys.Tab:
                    // Switches columns on the same byte.
                    state.InHex = !state.InHex;
                    MoveTo(state.Offset);
                    return;
                case System.Windows.Forms.Keys.Home:
                    // Example: with UHV() = 16, offset 37 goes to 32.
                    state.Offset -= state.Offset % hexView.UHV();
                    MoveTo(state.Offset);
                    return;
                case System.Windows.Forms.Keys.End:
                    // Example: with UHV() = 16, offset 37 goes to 37 + 16 - 5 - 1 = 47. On a final
                    // short row where that offset is at or past dataLength, MoveTo ignores it.
                    MoveTo(state.Offset + hexView.UHV() - state.Offset % hexView.UHV() - 1);
                    return;
                case System.Windows.Forms.Keys.Prior:
                case System.Windows.Forms.Keys.Next:
                    // Collapses the selection to the caret, lets the editor page, and flags
                    // HandleSelectionChanged to snap the result onto a byte.
                    SetCaret(state.InHex ? state.HexPosition : state.TextPosition);
                    pageMoved = true;
                    e.Handled = false;
                    return;
                default:
                    e.Handled = false;
                    return;
            }
        }

        /// <summary>
        /// After paging, maps the new caret back to a byte while keeping the column the user was
        /// on. Outside FindNext, restarts any existing search from the caret. In every case it
        /// clears the highlight markers.
        /// </summary>
        private void HandleSelectionChanged(object sender, EventArgs e)
        {
            if (pageMoved)
            {
                pageMoved = false;
                bool inHex = state.InHex;
                int selectionStart = Selection.SelectionStart;

                // A caret at the very end of Text is stepped back one character so that it maps to
                // a real row.
                if (selectionStart == Text.Length && selectionStart > 0)
                {
                    Selection.SelectionStart--;
                }
                ReadSelectionPosition();

                // ReadSelectionPosition sets InHex from the column, so the side chosen before
                // paging is restored.
                state.InHex = inHex;
                MoveTo(state.Offset);
            }
            if (!searching && textSearch != null)
            {
                ReadSelectionPosition();
                ResetSearchStart(state.Offset);
            }
            ClearMarkers();
        }

        private void HandleVisibleChanged(object sender, System.EventArgs e)
        {
            if (!Visible)
            {
                // Hiding the control passes null to hexView through AHv; the data field is kept.
                hexView.AHv(null);
            }
        }

        private void HandleViewLoaded(object sender, System.EventArgs e)
        {
            // Fills Text only when qhg() is true, and puts a focused editor's caret on byte 0.
            if (hexView.qhg())
            {
                Text = hexView.Iho();

                if (Focused)
                {
                    MoveTo(0);
                    Focus();
                }
            }
        }

        private void HandleViewChanged(object sender, System.EventArgs e)
        {
            Text = hexView.Iho();
        }

        /// <summary>
        /// Re-raises the base text change with the original sender and arguments.
        /// </summary>
        private void HandleTextChanged(object sender, TextChangedEventArgs e)
        {
            if (textChanged != null)
            {
                textChanged(sender, e);
            }
        }

        private void HandleMouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // A click without a drag leaves an empty selection, which is snapped to the clicked
            // byte, taking column side and nibble from where the click landed.
            if (Selection.IsEmpty)
            {
                ReadSelectionPosition();
                MoveTo(state.Offset);
            }
        }
    }
}
