/*
 * Read-only hex viewer control that shows a byte array as rows of address, hex digits and text,
 * and converts between byte offsets and character positions in that formatted text. Setting Data
 * decodes the bytes into a string for text search, resets the caret and hands the bytes to
 * HexFormatter, whose completion events fill Text. CalculateTextPos turns
 * m_caretPosInfo.byteOffset into a row, columns and flat character offsets, PositionToOffset goes
 * the other way from the current selection, and SetCaretPos uses the first to place a
 * one-character selection. Key, mouse and selection handlers move the caret back onto a byte, with
 * m_selectionChangedFromCode marking selection changes the code itself causes. Find runs a text
 * search over the decoded string and, for case-sensitive hex patterns, a byte search, and FindNext
 * merges their results and highlights each match in both the hex and text parts.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Devart.Shell.Common.Utils;
using VelneNo.Common;
using VelneNo.Editor;
using VelneNo.Editor.TextSource;
using VelneNo.Syntax;
using VelneNo.TabCtrl;
using VelneNo.Command;
using IServiceProvider = VelneNo.Common.IServiceProvider;
using Point = System.Drawing.Point;

namespace Devart.Shell
{
    internal sealed class HexEditor : CustomSyntaxEdit, IHexEditor, ITextSearchProvider, ISearchable, ITargetSelection, ICommandTarget
    {
        #region Fields

        /// <summary>
        /// Caret state shared by all positioning code: CalculateTextPos and PositionToOffset fill
        /// it, and SetCaretPos, the key handler and the search code read it.
        /// </summary>
        private CaretPositionInfo m_caretPosInfo;
        private HexFormatter m_hexFormatter = new HexFormatter();
        /// <summary>
        /// The bytes decoded with Encoding.Default; FindReplaceUtils searches this string, and the
        /// character offsets it reports are used as byte offsets.
        /// </summary>
        private string m_dataAsString;
        /// <summary>
        /// Byte count of m_data, 0 when Data is null; SetCaretPos ignores any offset outside 0 to
        /// m_dataLength - 1.
        /// </summary>
        private int m_dataLength = 0;
        /// <summary>
        /// Matches shown since the last SetSearchPosition; 0 makes GetValidAddr start a fresh
        /// search and decides between Found and NotFound when the search runs out.
        /// </summary>
        private int m_numMatches;
        /// <summary>
        /// Set around selection changes the code causes, so the SelectionChanged handler moves the
        /// new position onto a byte, then clears it.
        /// </summary>
        private bool m_selectionChangedFromCode;

        /// <summary>
        /// Null until the first Find; after that, every selection change moves the search start to
        /// the byte under the caret.
        /// </summary>
        private FindReplaceUtils m_utils;
        /// <summary>
        /// Byte-pattern search; null when the search ignores case, the pattern is not valid hex or
        /// there is no data.
        /// </summary>
        private FindTextHexEngine m_findHexTextEngine;
        private FindReplaceOptions m_parametersOptions;

        private EventHandler<TextChangedEventArgs> m_TextChangedEventHandler;
        private byte[] m_data;

        #endregion

        public bool IsEmpty
        {
            // Also true when Lines is not an IStringListEx at all.
            get { return !(Lines is IStringListEx lines) || lines.IsEmpty; }
        }

        public int Offset
        {
            get { return m_caretPosInfo.byteOffset; }
            // Goes through SetCaretPos, so an offset outside the data leaves the caret where it
            // was.
            set { SetCaretPos(value); }
        }

        public object Data
        {
            get { return m_data; }
            set
            {
                // Any value other than a byte array is treated as null, which gives an empty
                // search string and a length of 0.
                byte[] bytes = value as byte[];
                m_dataAsString = bytes == null ? string.Empty : Encoding.Default.GetString(bytes);
                m_data = bytes;
                // Reset before Format so the formatter's completion handlers start from byte 0,
                // first hex digit, in the hex part.
                m_caretPosInfo.Init();
                if (bytes != null)
                {
                    m_dataLength = bytes.Length;
                }
                else
                {
                    m_dataLength = 0;
                }
                // Text is not set here; it arrives through the DataFormatDone and PageFormatDone
                // handlers.
                m_hexFormatter.Format(bytes);
            }
        }

        public event EventHandler<TextChangedEventArgs> TextChanged
        {
            // Adds without a lock: builds the combined delegate and retries until no other add or
            // remove replaced the field in between.
            add
            {
                EventHandler<TextChangedEventArgs> handler2;
                EventHandler<TextChangedEventArgs> textChangedEventHandler = m_TextChangedEventHandler;
                do
                {
                    handler2 = textChangedEventHandler;
                    EventHandler<TextChangedEventArgs> handler3 = (EventHandler<TextChangedEventArgs>)Delegate.Combine(handler2, value);
                    // CompareExchange returns the value it found; if that is not handler2, another
                    // thread changed the field first and the loop retries with the newer value.
                    textChangedEventHandler = Interlocked.CompareExchange(ref m_TextChangedEventHandler, handler3, handler2);
                }
                while (textChangedEventHandler != handler2);
            }
            remove
            {
                EventHandler<TextChangedEventArgs> handler2;
                EventHandler<TextChangedEventArgs> textChangedEventHandler = m_TextChangedEventHandler;
                do
                {
                    handler2 = textChangedEventHandler;
                    EventHandler<TextChangedEventArgs> handler3 = (EventHandler<TextChangedEventArgs>)Delegate.Remove(handler2, value);
                    textChangedEventHandler = Interlocked.CompareExchange(ref m_TextChangedEventHandler, handler3, handler2);
                }
                while (textChangedEventHandler != handler2);
            }
        }

        #region ITargetSelection

        public string ShortcutContext => null;

        public void RegisterCommandHandlers(string commandName, string commandGroup, CommandHandler invoke, CommandHandler update)
        {
        }

        public CommandStatus UpdateCommand(ICommand command, object instance)
        {
            // Copy is enabled only while text is selected; Cut and Paste are disabled and hidden,
            // matching the read-only editor.
            if (command.Name == "Copy")
            {
                command.Enabled = !Selection.IsEmpty;
            }
            else if ("Cut" == command.Name || "Paste" == command.Name)
            {
                command.Enabled = command.Visible = false;
            }
            else
            {
                // Other commands are left to other command targets.
                return CommandStatus.CommandNotHandled;
            }
            return CommandStatus.CommandHandled;
        }

        public CommandStatus InvokeCommand(ICommand command, object instance)
        {
            // Copy is the only command this control performs.
            if ("Copy" == command.Name)
            {
                Selection.Copy();
            }
            else
            {
                return CommandStatus.CommandNotHandled;
            }
            return CommandStatus.CommandHandled;
        }

        #endregion

        #region Constructor

        public HexEditor()
        {
            WinUtils.FixFPU();

            Font = new Font(VisualStyleConstants.FontMonotype.FontFamily, 10f);
            BorderStyle = EditBorderStyle.None;

            // Read-only display with stream selection only, and no beep when the caret hits the
            // end of a line.
            ReadOnly = true;
            Selection.Options &= ~SelectionOptions.BeepOnEndOfLine;
            Selection.AllowedSelectionMode = AllowedSelectionMode.Stream;

            MouseUp += HexEditor_MouseUp;
            KeyDown += ViewTextWOBaseControl_KeyDown;
            SelectionChanged += ViewTextWOBaseControl_SelectionChanged;
            VisibleChanged += ViewTextWOBaseControl_VisibleChanged;

            PopupMenuId = "PopupPlainTextEditor";

            // The formatter's completion events are the only place Text is set.
            m_hexFormatter.DataFormatDone += HexFormatter_DataFormatDone;
            m_hexFormatter.PageFormatDone += m_hexFormatter_PageFormatDone;
            TextChanged += HexEditor_TextChanged;
        }

        #endregion

        #region Methods

        protected override void Dispose(bool disposing)
        {
            // Detaches every handler the constructor attached before disposing the formatter.
            if (disposing)
            {
                MouseUp -= HexEditor_MouseUp;
                KeyDown -= ViewTextWOBaseControl_KeyDown;
                SelectionChanged -= ViewTextWOBaseControl_SelectionChanged;
                VisibleChanged -= ViewTextWOBaseControl_VisibleChanged;
                TextChanged -= HexEditor_TextChanged;
                m_hexFormatter.DataFormatDone -= HexFormatter_DataFormatDone;
                m_hexFormatter.PageFormatDone -= m_hexFormatter_PageFormatDone;
                m_hexFormatter.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Drops any selection and puts a zero-length caret at the given character offset in Text.
        /// </summary>
        private void SelectText(int selectionStart)
        {
            Selection.Clear();
            Selection.SelectionStart = selectionStart;
            Selection.SelectionLength = 0;
        }

        /// <summary>
        /// Converts m_caretPosInfo.byteOffset into its row, its hex and text columns within the
        /// row, and its flat offsets in Text, keeping firstTetrad to pick the hex digit.
        /// </summary>
        private void CalculateTextPos()
        {
            byte rtWidth = m_hexFormatter.RowWidth;
            // Row index by whole division; for example, with RowBytesCount 16, byte 21 is in row 1
            // at position 5 of that row.
            m_caretPosInfo.row = (int)Math.Floor(m_caretPosInfo.byteOffset / (double)m_hexFormatter.RowBytesCount);
            int byteNumInRow = m_caretPosInfo.byteOffset % m_hexFormatter.RowBytesCount;

            m_caretPosInfo.hexColumn = m_hexFormatter.AddressWidth + m_hexFormatter.SpacesAfterAddress;
            byte i = 0;
            // Each byte takes two digits plus SpacesBetweenBytes, and after each full column of
            // ColumnBytesCount bytes the gap widens to SpacesBetweenHexCols. For example, with
            // AddressWidth 8, SpacesAfterAddress 2, SpacesBetweenBytes 1, ColumnBytesCount 4 and
            // SpacesBetweenHexCols 2, bytes 0 to 3 start at columns 10, 13, 16, 19, the column gap
            // adds one, and bytes 4 and 5 start at 23 and 26.
            while (i < byteNumInRow)
            {
                m_caretPosInfo.hexColumn += 2 + m_hexFormatter.SpacesBetweenBytes;
                if (++i % m_hexFormatter.ColumnBytesCount == 0)
                {
                    m_caretPosInfo.hexColumn += m_hexFormatter.SpacesBetweenHexCols - m_hexFormatter.SpacesBetweenBytes;
                }
            }

            // The text part starts after the address, its spacing and the whole hex part, with one
            // character per byte.
            m_caretPosInfo.txtColumn = m_hexFormatter.AddressWidth + m_hexFormatter.SpacesAfterAddress +
                                       m_hexFormatter.HexPartWidth + byteNumInRow;

            // Flat offsets assume every row takes RowWidth characters in Text; the second hex
            // digit sits one character right of the first.
            m_caretPosInfo.symbHexOffset = rtWidth * m_caretPosInfo.row + m_caretPosInfo.hexColumn + (m_caretPosInfo.firstTetrad ? 0 : 1);
            m_caretPosInfo.symbTxtOffset = rtWidth * m_caretPosInfo.row + m_caretPosInfo.txtColumn;
        }

        /// <summary>
        /// Reverse of CalculateTextPos: reads Selection.SelectionStart and sets row, byteOffset and
        /// inHex, and firstTetrad in the address and hex parts; in the text part firstTetrad keeps
        /// its value.
        /// </summary>
        private void PositionToOffset()
        {
            byte rtWidth = m_hexFormatter.RowWidth;
            m_caretPosInfo.row = (int)Math.Floor(Selection.SelectionStart / (double)rtWidth);
            int symbNumInRow = Selection.SelectionStart % rtWidth;

            // A position in the address area maps to the first byte of that row, first hex digit.
            if (symbNumInRow < m_hexFormatter.AddressWidth + m_hexFormatter.SpacesAfterAddress)
            {
                m_caretPosInfo.byteOffset = m_caretPosInfo.row * m_hexFormatter.RowBytesCount;
                m_caretPosInfo.inHex = true;
                m_caretPosInfo.firstTetrad = true;
            }
            else if (symbNumInRow < rtWidth - m_hexFormatter.TxtPartWidth)
            {
                m_caretPosInfo.byteOffset = m_caretPosInfo.row * m_hexFormatter.RowBytesCount;
                byte currentSymCount = (byte)(m_hexFormatter.AddressWidth + m_hexFormatter.SpacesAfterAddress);
                byte currentByteNumInColumn = 0;
                int posInCurrentByte = -1;
                // posInCurrentByte runs 0 and 1 over the two digits and on through the spaces,
                // wrapping to 0 at the next byte. With the layout AddressWidth 8,
                // SpacesAfterAddress 2, SpacesBetweenBytes 1, ColumnBytesCount 4,
                // SpacesBetweenHexCols 2, character 27 of row 0 ends the walk with byteOffset 5
                // and firstTetrad false, the second digit of byte 5.
                while (currentSymCount <= symbNumInRow)
                {
                    if (++posInCurrentByte == 2 + m_hexFormatter.SpacesBetweenBytes)
                    {
                        ++currentByteNumInColumn;
                        posInCurrentByte = 0;
                    }
                    m_caretPosInfo.firstTetrad = (posInCurrentByte == 0);

                    // A full column adds its bytes to byteOffset and skips the extra gap
                    // characters, restarting the count for the next column.
                    if (currentByteNumInColumn == m_hexFormatter.ColumnBytesCount)
                    {
                        currentSymCount += (byte)(m_hexFormatter.SpacesBetweenHexCols - m_hexFormatter.SpacesBetweenBytes);
                        m_caretPosInfo.byteOffset += currentByteNumInColumn;
                        currentByteNumInColumn = 0;
                        posInCurrentByte = -1;
                    }
                    else
                    {
                        currentSymCount++;
                    }
                }
                m_caretPosInfo.byteOffset += currentByteNumInColumn;
                m_caretPosInfo.inHex = true;
            }
            else
            {
                // Text part: the character's column minus the start of the text part is the byte's
                // place in the row.
                m_caretPosInfo.byteOffset = m_caretPosInfo.row * m_hexFormatter.RowBytesCount + symbNumInRow;
                m_caretPosInfo.byteOffset -= m_hexFormatter.AddressWidth + m_hexFormatter.SpacesAfterAddress
                                             + m_hexFormatter.HexPartWidth;
                m_caretPosInfo.inHex = false;
            }
        }

        /// <summary>
        /// Moves the caret to a byte and selects one character at that byte in the hex or text
        /// part, as inHex says.
        /// </summary>
        private void SetCaretPos(int offset)
        {
            // An out-of-range offset leaves the caret unchanged; with no data every call returns
            // here.
            if (offset < 0 || offset >= m_dataLength)
            {
                return;
            }

            m_caretPosInfo.byteOffset = offset;
            CalculateTextPos();

            // Focuses the control before changing the selection.
            Select();
            Selection.Clear();
            Selection.SelectionStart = m_caretPosInfo.inHex
                                           ? m_caretPosInfo.symbHexOffset
                                           : m_caretPosInfo.symbTxtOffset;
            // selCount is 1 after Init, so the caret shows as one selected character.
            Selection.SelectionLength = m_caretPosInfo.selCount;
        }

        private void ViewTextWOBaseControl_KeyDown(object sender, KeyEventArgs e)
        {
            // Marked handled by default; keys the base control should process clear it again.
            e.Handled = true;

            switch (e.KeyData)
            {
                // Up and Down move one row of bytes; past the first or last row the offset is out
                // of range and the caret stays.
                case Keys.Up:
                    SetCaretPos(m_caretPosInfo.byteOffset - m_hexFormatter.RowBytesCount);
                    break;
                case Keys.Down:
                    SetCaretPos(m_caretPosInfo.byteOffset + m_hexFormatter.RowBytesCount);
                    break;
                case Keys.Left:
                case Keys.Control | Keys.Left:
                    // Plain Left in the hex part moves one digit: from the second digit to the
                    // first of the same byte, from the first to the second digit of the previous
                    // byte. For example, second digit of byte 5, then first digit of byte 5, then
                    // second digit of byte 4; at byte 0, first digit, nothing flips and the caret
                    // stays.
                    if (m_caretPosInfo.inHex && !e.Control)
                    {
                        if (!m_caretPosInfo.firstTetrad || m_caretPosInfo.byteOffset > 0)
                        {
                            m_caretPosInfo.firstTetrad = !m_caretPosInfo.firstTetrad;
                        }
                        SetCaretPos(m_caretPosInfo.byteOffset - (m_caretPosInfo.firstTetrad ? 0 : 1));
                    }
                    else
                    {
                        // Ctrl+Left, or any Left in the text part, moves a whole byte, landing on
                        // the first hex digit.
                        if (m_caretPosInfo.inHex)
                        {
                            m_caretPosInfo.firstTetrad = true;
                        }
                        SetCaretPos(m_caretPosInfo.byteOffset - 1);
                    }
                    break;
                case Keys.Right:
                case Keys.Control | Keys.Right:
                    if (m_caretPosInfo.inHex && !e.Control)
                    {
                        // Plain Right in the hex part goes from the first digit to the second of
                        // the same byte, then to the first digit of the next byte; on the last
                        // byte it stays on the second digit.
                        if (m_caretPosInfo.firstTetrad || m_caretPosInfo.byteOffset + 1 < m_dataLength)
                        {
                            m_caretPosInfo.firstTetrad = !m_caretPosInfo.firstTetrad;
                        }
                        SetCaretPos(m_caretPosInfo.byteOffset + (m_caretPosInfo.firstTetrad ? 1 : 0));
                    }
                    else
                    {
                        if (m_caretPosInfo.inHex)
                        {
                            m_caretPosInfo.firstTetrad = true;
                        }
                        SetCaretPos(m_caretPosInfo.byteOffset + 1);
                    }
                    break;
                case Keys.Tab:
                    // Tab switches between the hex and text parts at the same byte.
                    m_caretPosInfo.inHex = !m_caretPosInfo.inHex;
                    SetCaretPos(m_caretPosInfo.byteOffset);
                    break;
                case Keys.Home:
                    // Back to the row's first byte; for example, with RowBytesCount 16, offset 21
                    // becomes 16.
                    m_caretPosInfo.byteOffset -= m_caretPosInfo.byteOffset % m_hexFormatter.RowBytesCount;
                    SetCaretPos(m_caretPosInfo.byteOffset);
                    break;
                case Keys.End:
                    // Moves to the last byte of the row. In a short last row this is the last byte
                    // of the data.
                    m_caretPosInfo.byteOffset = Math.Max(0, Math.Min(m_caretPosInfo.byteOffset + m_hexFormatter.RowBytesCount - m_caretPosInfo.byteOffset % m_hexFormatter.RowBytesCount - 1, m_dataLength - 1));
                    // With empty data Math.Max keeps the offset at 0, and SetCaretPos then leaves
                    // the caret alone.
                    SetCaretPos(m_caretPosInfo.byteOffset);
                    break;
                case Keys.PageUp:
                case Keys.PageDown:
                    // Collapses the selection to the caret so the base control pages from there;
                    // the flag makes the resulting SelectionChanged move the new position onto a
                    // byte.
                    SelectText(m_caretPosInfo.inHex ? m_caretPosInfo.symbHexOffset : m_caretPosInfo.symbTxtOffset);
                    m_selectionChangedFromCode = true;
                    // The base control performs the paging.
                    e.Handled = false;
                    break;
                default:
                    // Other keys go to the base control.
                    e.Handled = false;
                    break;
            }
        }

        private void ViewTextWOBaseControl_SelectionChanged(object sender, EventArgs e)
        {
            // Selection changed by the code: clear the flag and move the new position onto the
            // nearest byte.
            if (m_selectionChangedFromCode)
            {
                m_selectionChangedFromCode = false;
                // Saved because PositionToOffset sets inHex from the column, and the caret should
                // stay in the part it was in.
                bool inHex = m_caretPosInfo.inHex;

                var curPos = Selection.SelectionStart;
                // A caret after the last character is moved back one character so it maps onto a
                // position in the last row.
                if (curPos == Text.Length && curPos > 0)
                {
                    Selection.SelectionStart--;
                }

                PositionToOffset();
                m_caretPosInfo.inHex = inHex;
                SetCaretPos(m_caretPosInfo.byteOffset);
            }

            // Runs when no flag was set and also right after the branch above cleared it, so the
            // search start follows the caret once Find has run.
            if (!m_selectionChangedFromCode && m_utils != null)
            {
                PositionToOffset();
                SetSearchPosition(m_caretPosInfo.byteOffset);
            }

            // Any selection change removes the search highlights.
            ClearLineStyles();
        }

        private void ViewTextWOBaseControl_VisibleChanged(object sender, EventArgs e)
        {
            if (!Visible)
            {
                // When hidden, the formatter is given null; m_data and m_dataAsString keep their
                // values.
                m_hexFormatter.Format(null);
            }
        }

        private void HexFormatter_DataFormatDone(object sender, EventArgs e)
        {
            // Text is replaced only once the whole formatting is done; if the control has focus,
            // the caret goes back to byte 0.
            if (m_hexFormatter.FormatDone)
            {
                Text = m_hexFormatter.FormattedText;
                if (Focused)
                {
                    SetCaretPos(0);
                    Focus();
                }
            }
        }

        private void m_hexFormatter_PageFormatDone(object sender, EventArgs e)
        {
            // Each formatted page replaces Text without moving the caret.
            Text = m_hexFormatter.FormattedText;
        }

        private void HexEditor_TextChanged(object sender, TextChangedEventArgs e)
        {
            m_TextChangedEventHandler?.Invoke(sender, e);
        }

        private void HexEditor_MouseUp(object sender, MouseEventArgs e)
        {
            // Only a plain click moves the caret onto a byte; a dragged selection is kept as it
            // is.
            if(Selection.IsEmpty)
            {
                PositionToOffset();
                SetCaretPos(m_caretPosInfo.byteOffset);
            }
        }

        #endregion

        public override FindReplaceOperations SupportedOperations => FindReplaceOperations.ReplaceAll | FindReplaceOperations.FindAll;
        public override string DocumentView => null;

        public override Guid EditorFactoryId => Guid.Empty;

        public override ITargetSelection TargetSelection => this;

        public override bool FindAll(IFindReplaceParameters parameters, ISearchResultSet results)
        {
            return false;
        }

        public override bool Find(IFindReplaceParameters parameters)
        {
            // Starts a search at the byte under the caret and shows the first match.
            byte[] hexSearchPattern = null;
            m_findHexTextEngine = null;

            m_numMatches = 0;
            m_parametersOptions = parameters.Options;
            // The byte search runs only when case matters and the pattern is whole hex pairs:
            // "4142" gives bytes 0x41 0x42, while "41 42" has odd length and gets only the text
            // search.
            if ((m_parametersOptions & FindReplaceOptions.IgnoreCase) == 0)
            {
                if (((hexSearchPattern = HexToBytes(parameters.Pattern)) != null) && (m_data != null))
                {
                    m_findHexTextEngine = new FindTextHexEngine(m_data, hexSearchPattern, m_parametersOptions);
                }
            }

            // The text search always runs, over the decoded string.
            m_utils = new FindReplaceUtils(parameters, m_dataAsString);
            // The search starts from the byte under the current selection.
            PositionToOffset();
            SetSearchPosition(m_caretPosInfo.byteOffset);
            return FindNext();
        }

        private void SetSearchPosition(int startOffset)
        {
            m_numMatches = 0;
            // Clamps to the last index of the data, for example offset 12 becomes 9 for 10 bytes,
            // and resets the match count so GetValidAddr starts fresh.
            m_utils.StartOffset = startOffset >= m_dataAsString.Length && m_dataAsString.Length > 0 ? m_dataAsString.Length - 1 : startOffset;
            if (m_findHexTextEngine != null)
            {
                m_findHexTextEngine.StartPosition = (m_data != null && startOffset >= m_data.Length) ? m_data.Length - 1 : startOffset;
            }
        }

        public override bool FindNext()
        {
            // Set for the whole call; the finally block clears it even if highlighting throws.
            m_selectionChangedFromCode = true;
            try
            {
                // The previous match's highlights are removed before the next one is drawn.
                ClearLineStyles();
                ITextAddress addr = GetValidAddr();
                if (addr != null)
                {
                    m_caretPosInfo.byteOffset = addr.StartOffset;
                    CalculateTextPos();
                    Point startTextLoc = new Point(m_caretPosInfo.hexColumn, m_caretPosInfo.row);
                    // An empty match is widened to one byte so its span is not empty.
                    if (addr.StartOffset == addr.EndOffset)
                    {
                        addr.EndOffset++;
                    }
                    m_caretPosInfo.byteOffset = addr.EndOffset;
                    CalculateTextPos();
                    // The span ends one column before the digits of EndOffset, so EndOffset is
                    // exclusive. For example, StartOffset 2 and EndOffset 4 cover bytes 2 and 3.
                    Point endTextLoc = new Point(m_caretPosInfo.hexColumn - 1, m_caretPosInfo.row);

                    addr.TextSpan = new TextSpan(startTextLoc, endTextLoc);
                    SelectFoundText(addr);
                    m_numMatches++;
                    return true;
                }
                // No further match: reports Found if any match was shown since the last reset,
                // otherwise NotFound.
                m_utils.ProcessResult(m_numMatches > 0 ? SearchStatus.Found : SearchStatus.NotFound);
                // Resets the start and the match count, so the next FindNext begins a fresh
                // search.
                SetSearchPosition(m_utils.StartOffset);
                return false;
            }
            finally
            {
                m_selectionChangedFromCode = false;
            }
        }

        /// <summary>
        /// Highlights a match: the hex digits with the Sel style and the matching characters of the
        /// text part with the Find style, one row at a time.
        /// </summary>
        private void SelectFoundText(ITextAddress addr)
        {
            Rectangle selection = addr.TextSpan.ToRect();
            // Moves the caret to the start of the match.
            Position = selection.Location;
            
            // Match within one row: one hex range, then one text range from the start byte's text
            // column to that of EndOffset.
            if (selection.Height == 0)
            {
                SelectFoundSingleLine(selection, TextMarkerType.Sel);
                m_caretPosInfo.byteOffset = addr.StartOffset;
                CalculateTextPos();

                Point startHexLoc = new Point(m_caretPosInfo.txtColumn, m_caretPosInfo.row);
                m_caretPosInfo.byteOffset = addr.EndOffset;
                CalculateTextPos();

                Point endHexLoc = new Point(m_caretPosInfo.txtColumn, m_caretPosInfo.row);

                SelectFoundSingleLine(new Rectangle(startHexLoc, new Size(endHexLoc.X - startHexLoc.X,
                                                                          endHexLoc.Y - startHexLoc.Y)),
                                      TextMarkerType.Find);
            }
            else
            {
                Point startHexLoc, startTxtLoc;
                Size hexSize, txtSize;
                int bytesNumInRowStart;
                // Match across rows: each row gets a hex range and a text range; the first runs to
                // the row's last byte, the last starts at its row's first byte, and rows between
                // span all RowBytesCount bytes.
                for (int i = 0; i <= selection.Height; i++)
                {
                    if (i == 0)
                    {
                        m_caretPosInfo.byteOffset = addr.StartOffset;
                        CalculateTextPos();
                        startTxtLoc = new Point(m_caretPosInfo.txtColumn, selection.Y);
                        // Finds the last byte of the start row; for example, with RowBytesCount
                        // 16, StartOffset 21 gives 6 and byte 21 + 10 = 31.
                        bytesNumInRowStart = addr.StartOffset % m_hexFormatter.RowBytesCount + 1;
                        m_caretPosInfo.byteOffset = addr.StartOffset + (m_hexFormatter.RowBytesCount - bytesNumInRowStart);
                        CalculateTextPos();

                        startHexLoc = new Point(selection.X, selection.Y);
                        // +2 takes in both digits of the row's last byte, +1 its text character.
                        hexSize = new Size(m_caretPosInfo.hexColumn - startHexLoc.X + 2, 0);
                        txtSize = new Size(m_caretPosInfo.txtColumn - startTxtLoc.X + 1, 0);
                    }
                    else if (i == selection.Height)
                    {
                        // The last row's range begins at that row's first byte and ends at the end
                        // of the hex span or at EndOffset's text column.
                        bytesNumInRowStart = addr.EndOffset % m_hexFormatter.RowBytesCount;
                        m_caretPosInfo.byteOffset = addr.EndOffset - bytesNumInRowStart;
                        CalculateTextPos();
                        startHexLoc = new Point(m_caretPosInfo.hexColumn, selection.Y + i);
                        startTxtLoc = new Point(m_caretPosInfo.txtColumn, selection.Y + i);
                        hexSize = new Size(selection.Right - m_caretPosInfo.hexColumn, 0);

                        m_caretPosInfo.byteOffset = addr.EndOffset;
                        CalculateTextPos();
                        txtSize = new Size(m_caretPosInfo.txtColumn - startTxtLoc.X, 0);
                    }
                    else
                    {
                        // Rows between the first and last cover a full row of bytes.
                        int lineStart = (selection.Location.Y + i + 1) * m_hexFormatter.RowBytesCount;
                        m_caretPosInfo.byteOffset = lineStart;
                        CalculateTextPos();
                        startHexLoc = new Point(m_caretPosInfo.hexColumn, selection.Y + i);
                        startTxtLoc = new Point(m_caretPosInfo.txtColumn, selection.Y + i);

                        m_caretPosInfo.byteOffset = lineStart + m_hexFormatter.RowBytesCount - 1;
                        CalculateTextPos();

                        hexSize = new Size(m_caretPosInfo.hexColumn - startHexLoc.X + 2, 0);
                        txtSize = new Size(m_caretPosInfo.txtColumn - startTxtLoc.X + 1, 0);
                    }
                    // Hex part uses the Sel style and the text part the Find style.
                    SelectFoundSingleLine(new Rectangle(startHexLoc, hexSize), TextMarkerType.Sel);
                    SelectFoundSingleLine(new Rectangle(startTxtLoc, txtSize), TextMarkerType.Find);
                }
            }
        }

        private void SelectFoundSingleLine(Rectangle rect, TextMarkerType type)
        {
            // The line style is found by the marker type's name.
            int lineStyleIndex = LineStyles.IndexOfName(type.ToString());
            Source.LineStyles.SetLineStyle(new Range(rect.Location,
                    new Point(rect.Right, rect.Bottom)), 1, lineStyleIndex);
        }

        public override int MarkAll(IFindReplaceParameters parameters, bool clearPrevious)
        {
            return 0;
        }

        public override bool ReplaceCurrent(IFindReplaceParameters parameters)
        {
            return false;
        }

        public override int ReplaceAll(IFindReplaceParameters parameters, ISearchResultSet results)
        {
            return 0;
        }

        /// <summary>
        /// Picks the next match from the text and byte searches; while both have results, it calls
        /// GetFirst on the search whose result GetAddrByTarget chose last time, by the same rules,
        /// then chooses again.
        /// </summary>
        private ITextAddress GetValidAddr()
        {
            ITextAddress addrTmpText = m_utils.SearchResult, addrHex = m_findHexTextEngine?.SearchResult, addr = null;
            // Fresh search: query both searches, then choose between them.
            if (m_numMatches == 0)
            {
                addrTmpText = m_utils.GetFirst();
                addrHex = m_findHexTextEngine?.GetFirst();
                addr = GetAddrByTarget();
            }
            else if (addrHex == null)
            {
                addr = m_utils.GetFirst();
            }
            else if (addrTmpText == null && addrHex != null)
            {
                addr = m_findHexTextEngine.GetFirst();
            }
            else if (addrTmpText != null && addrHex != null)
            {
                if (m_utils.BoundPassed && !m_findHexTextEngine.BoundPassed)
                {
                    m_findHexTextEngine.GetFirst();
                }
                else if (m_findHexTextEngine.BoundPassed && !m_utils.BoundPassed)
                {
                    m_utils.GetFirst();
                }
                else if (((m_parametersOptions & FindReplaceOptions.Reverse) == 0 && addrHex.StartOffset < addrTmpText.StartOffset)
                    || ((m_parametersOptions & FindReplaceOptions.Reverse) != 0 && addrHex.StartOffset > addrTmpText.StartOffset))
                {
                    m_findHexTextEngine.GetFirst();
                }
                else
                {
                    m_utils.GetFirst();
                }

                addr = GetAddrByTarget();
            }
            return addr;
        }

        private ITextAddress GetAddrByTarget()
        {
            // Chooses between the current text and byte results: a lone result wins, then one
            // whose search has not passed its bound, then the first in search direction.
            ITextAddress valTextAddr = m_utils.SearchResult;
            ITextAddress valHexAddr = m_findHexTextEngine?.SearchResult;

            if (valTextAddr == null)
            {
                return valHexAddr;
            }

            if (valHexAddr == null)
            {
                return valTextAddr;
            }

            if (m_utils.BoundPassed && !m_findHexTextEngine.BoundPassed)
            {
                return valHexAddr;
            }

            if (m_findHexTextEngine.BoundPassed && !m_utils.BoundPassed)
            {
                return valTextAddr;
            }

            // Forward search: the lower start wins and a tie goes to the text result; text at 40
            // and bytes at 12 give the byte result.
            if (((m_parametersOptions & FindReplaceOptions.Reverse) == 0))
            {
                if (Math.Min(valTextAddr.StartOffset, valHexAddr.StartOffset) != valTextAddr.StartOffset)
                {
                    return valHexAddr;
                }
                return valTextAddr;
            }
            // Reverse search: the higher start wins and a tie goes to the text result.
            if (Math.Max(valTextAddr.StartOffset, valHexAddr.StartOffset) != valTextAddr.StartOffset)
            {
                return valHexAddr;
            }
            return valTextAddr;
        }
        
        private void ClearLineStyles()
        {
            if (Source.LineStyles == null)
            {
                return;
            }
            
            // Removes from the end so the indexes still to be read stay valid.
            for (int i = Source.LineStyles.Count - 1; i >= 0; i--)
            {
                ILineStyle lineStyle = Source.LineStyles[i];
                Source.LineStyles.RemoveLineStyle(lineStyle.Line);
            }
        }

        /// <summary>
        /// Parses pairs of hex digits into bytes, for example "0A1F" into 0x0A and 0x1F; null if
        /// the length is odd or a pair is not hex.
        /// </summary>
        private static byte[] HexToBytes(string hexString)
        {
            if (hexString.Length % 2 != 0)
            {
                return null;
            }

            byte[] bytes = new byte[hexString.Length / 2];
            try
            {
                for (int i = 0; i < bytes.Length; i++)
                {
                    bytes[i] = byte.Parse(hexString.Substring(i * 2, 2), NumberStyles.AllowHexSpecifier,
                                          CultureInfo.CurrentCulture.NumberFormat);
                }
            }
            catch (FormatException)
            {
                // A pair that is not hex makes the whole pattern invalid.
                bytes = null;
            }
            catch (ArgumentException)
            {
                bytes = null;
            }
            return bytes;
        }

        /// <summary>
        /// The ITargetSelection view always reports an empty selection, whatever Selection holds.
        /// </summary>
        bool ITargetSelection.IsEmpty => true;

        #region Nested Types

        /// <summary>
        /// Caret position as a byte offset and its place in the formatted text; copied and changed
        /// in place through the field m_caretPosInfo.
        /// </summary>
        internal struct CaretPositionInfo
        {
            public int byteOffset;
            public int row;
            public int hexColumn;
            public int txtColumn;
            public int symbHexOffset;
            public int symbTxtOffset;
            public int selCount;

            /// <summary>
            /// firstTetrad picks the first or second hex digit of the byte; inHex picks the hex or
            /// text part.
            /// </summary>
            public bool firstTetrad;
            public bool inHex;

            /// <summary>
            /// Back to byte 0, first digit, in the hex part, with a one-character caret.
            /// </summary>
            public void Init()
            {
                byteOffset = 0;
                row = 0;
                hexColumn = 0;
                txtColumn = 0;
                symbHexOffset = 0;
                symbTxtOffset = 0;
                selCount = 1;

                firstTetrad = true;
                inHex = true;
            }
        }

        #endregion
    }
}
