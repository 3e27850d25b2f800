/*
 * Builds a hex dump of a byte array on a worker thread. Each row holds a hex address, the row's
 * bytes as two-digit hex with gaps between bytes and columns, and the same bytes as printable
 * characters. Format starts a job and StopFormatting ends it. The layout properties give the
 * widths a caller needs to map text offsets back to bytes. Results are published through
 * FormattedText and the PageFormatDone and DataFormatDone events, which are invoked through
 * ServiceManager's marshaling control when its thread differs.
 */
using System;
using System.Resources;
using System.Threading;
using System.Windows.Forms;
using System.Text;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Devart.SytaTor.Utils;
using Devart.Shell;

namespace Devart.SytaTor
{
	public class HexFormatter : IDisposable
	{
		/// <summary>
		/// Default layout: with a 4-digit address a row is 6 address characters, 50 hex characters
		/// and 16 text characters, plus the line end.
		/// </summary>
		private byte _spacesAfterAddress = 2;
		private byte _spacesBetweenBytes = 1;
		private byte _spacesBetweenHexCols = 2;
		private byte _spacesBeforeText = 2;
		private byte _rowBytesCount = 16;
		private byte _columnBytesCount = 8;
		private byte _pageLinesCount = 100;
		private char _substitutionChar = '.';
		private string _formattedText = string.Empty;
		
		/// <summary>
		/// Current worker; a thread that no longer matches this reference stops and discards its
		/// result.
		/// </summary>
		private Thread _formatterThread = null;
		/// <summary>
		/// Set by RunFormatter from the data length, so it stays 0 until a non-empty format has
		/// started.
		/// </summary>
		private int _addressWidth;
		private byte[] _dataToFormat;
		/// <summary>
		/// True only from the end of a job until the DataFormatDone handlers return.
		/// </summary>
		private bool _formatDone = false;
		private bool _stopFormatter = false;
		private event EventHandler _pageFormatted;
		private event EventHandler _dataFormatted;
		
		public HexFormatter()
		{
		}
		
		/// <summary>
		/// The setters of these layout values ignore out-of-range input: spacing values must be 1-4
		/// (1-2 between bytes), RowBytesCount a multiple of 8 and ColumnBytesCount a divisor of the
		/// row.
		/// </summary>
		public byte SpacesAfterAddress {
			get {
				return _spacesAfterAddress;
			}
			set {
				if (value > 0 && value < 5)
					_spacesAfterAddress = value;
			}
		}
		
		public byte SpacesBetweenHexCols {
			get {
				return _spacesBetweenHexCols;
			}
			set {
				if (value > 0 && value < 5)
					_spacesBetweenHexCols = value;
			}
		}
		
		public byte SpacesBeforeText {
			get {
				return _spacesBeforeText;
			}
			set {
				if (value > 0 && value < 5)
					_spacesBeforeText = value;
			}
		}
		
		public byte SpacesBetweenBytes {
			get {
				return _spacesBetweenBytes;
			}
			set {
				if (value > 0 && value < 3)
					_spacesBetweenBytes = value;
			}
		}
		
		public byte RowBytesCount {
			get {
				return _rowBytesCount;
			}
			set {
				if (value % 8 == 0) 
					_rowBytesCount = value;
			}
		}
		
		public byte ColumnBytesCount {
			get {
				return _columnBytesCount;
			}
			set {
				if (value > 0 && _rowBytesCount % value == 0)
					_columnBytesCount = value;
			}
		}
		
		public char SubstitutionChar {
			get {
				return _substitutionChar;
			}
			set {
				_substitutionChar = value;
			}
		}
		
		public int AddressWidth {
			get {
				return _addressWidth;
			}
		}
		
		public byte ColumnsCount {
			get {
				return (byte)(RowBytesCount / ColumnBytesCount);
			}
		}
		
		public byte HexPartWidth {
			get {
				// Each byte already carries SpacesBetweenBytes, so column and text gaps add only
				// what exceeds it. With defaults: 16*3 + 1*1 + 1 = 50.
				return (byte)(RowBytesCount * (2 + SpacesBetweenBytes) + (ColumnsCount - 1) * Math.Max(SpacesBetweenHexCols - SpacesBetweenBytes, 0) + Math.Max(SpacesBeforeText - SpacesBetweenBytes, 0));
			}
		}
		
		public byte TxtPartWidth {
			get {
				return (byte)(RowBytesCount + Environment.NewLine.Length);
			}
		}
		
		public byte RowWidth {
			get {
				return (byte)(_addressWidth + SpacesAfterAddress + HexPartWidth + TxtPartWidth);
			}
		}
		
		public byte PageLinesCount {
			get {
				return _pageLinesCount;
			}
			set {
				if (value > 0)
					_pageLinesCount = value;
			}
		}
		
		public string FormattedText {
			get {
				return _formattedText;
			}
		}
		
		/// <summary>
		/// Reads false while a stop is in progress.
		/// </summary>
		public bool FormatDone {
			get {
				return _formatDone && !_stopFormatter;
			}
		}

		public void Dispose()
		{
			StopFormatting();
		}
		
		/// <summary>
		/// Stops any previous job, then formats on a new thread. Null or empty data finishes at
		/// once on the calling thread, with empty text and a DataFormatDone event.
		/// </summary>
		public void Format(byte[] data)
		{
			StopFormatting();
			_formatDone = false;
			_formattedText = string.Empty;
			if (data == null || data.Length == 0)
			{
				_formatDone = true;
				OnDataFormatted(EventArgs.Empty);
				return;
			}
			_dataToFormat = data;
			_formatterThread = new Thread(new ThreadStart(RunFormatter));
			_formatterThread.Name = "HexFormatter";
			// Formatting on the worker uses the culture from ServiceManager.
			_formatterThread.CurrentCulture = ServiceManager.CultureInfo;
			_formatterThread.Start();
		}
		
		/// <summary>
		/// Sets the stop flag, spins while the worker reports Running, then drops the reference and
		/// clears the flag. Dropping the reference matters because the worker also checks that it
		/// is still _formatterThread, so it stops even after the flag is reset.
		/// </summary>
		public void StopFormatting()
		{
			_stopFormatter = true;
			if (_formatterThread != null)
				while (_formatterThread.ThreadState == ThreadState.Running) {}
			_formatterThread = null;
			_stopFormatter = false;
		}
		
		public event EventHandler PageFormatDone {
			add {
				_pageFormatted += value;
			}
			remove {
				_pageFormatted -= value;
			}
		}
		
		public event EventHandler DataFormatDone {
			add {
				_dataFormatted += value;
			}
			remove {
				_dataFormatted -= value;
			}
		}
		
		[SuppressMessage("Microsoft.Design", "CA9999:AnalyzeControlCreation", Justification="This code executes in a non-UI thread. Exceptions from this thread will not be catch in ThreadExceptionEventhandler."), SuppressMessage("dotnet2.VBandCSharpurity", "DF0012:AvoidCatchAndRethrow", Justification="This specific OutOfMemoryException has been transformed in odder to give a more detailed description."), SuppressMessage("dotnet2.VBandCSharpurity", "UP0273:AvoidUselessCatch", Justification="This IS an useful Catch as an exception handler method call is not appropriate in this case.")]
		private void RunFormatter()
		{
			try {
			// dataLinesCount holds the byte count, not a row count.
			int dataLinesCount = _dataToFormat.Length;
			_addressWidth = CalculateAddressWidth(dataLinesCount);
			int textLen = RowWidth * (int)Math.Ceiling((double)dataLinesCount / RowBytesCount);
			// Builds composite format strings; with a 4-digit address and defaults they are
			// left-aligned fields such as {0,-6:X4} for the address and {0,-3:X2} for a byte.
			string addressFormat = string.Format("{{0,-{0}:X{1}}}", _addressWidth + SpacesAfterAddress, _addressWidth);
			string columnIndent = string.Format("{{0,-{0}}}", Math.Max(SpacesBetweenHexCols - SpacesBetweenBytes, 0));
			string byteIndent = string.Format("{{0,-{0}}}", Math.Max(SpacesBeforeText - SpacesBetweenBytes, 0));
			string byteFormat = string.Format("{{0,-{0}:X2}}", SpacesBetweenBytes + 2/*2 - byte len in hex*/);

			StringBuilder formattedResult = new StringBuilder(textLen);
			StringBuilder hexLine = new StringBuilder(HexPartWidth);
			StringBuilder chLine = new StringBuilder(TxtPartWidth);
			
			int i = -1;
			byte linePos = 0;
			byte columnPos = 0;
			int pageLines = 0;
			// Each byte goes into hexLine and chLine. After RowBytesCount bytes the address, hex
			// and text parts are appended as one row; after each ColumnBytesCount bytes within a
			// row a column gap is added. The loop also ends when the job is stopped or superseded.
			for (; ++i < dataLinesCount && !_stopFormatter && _formatterThread == Thread.CurrentThread; )
			{
				hexLine.AppendFormat(byteFormat, (int)_dataToFormat[i]);
				char ch = (char)_dataToFormat[i];
				chLine.Append(MakePrintableChar(ch));
				columnPos++;
				if (++linePos == RowBytesCount)
				{
					// i is the row's last byte index, so with defaults i - 15 is the row's first
					// address, e.g. 16 for i = 31.
					formattedResult.AppendFormat(addressFormat, i - (RowBytesCount - 1));
					hexLine.AppendFormat(byteIndent, "");
					formattedResult.Append(hexLine.ToString());
					hexLine.Remove(0, hexLine.Length);

					chLine.Append(Environment.NewLine);
					formattedResult.Append(chLine.ToString());
					chLine.Remove(0, chLine.Length);

					// pageLines is never reset, so this partial publish happens once, after the
					// first PageLinesCount rows.
					if (++pageLines == PageLinesCount)
					{
						_formattedText = formattedResult.ToString();
						OnPageFormatted(EventArgs.Empty);
					}
					linePos = 0;
					columnPos = 0;
				}
				else if (columnPos == ColumnBytesCount)
				{
					hexLine.AppendFormat(columnIndent, "");
					columnPos = 0;
				}
			}
			
			if (_stopFormatter)
			{
				_formattedText = string.Empty;
				return;
			}
			if (_formatterThread != Thread.CurrentThread)
				return;
			if (hexLine.Length > 0)
			{
				// This is the start address of the partial last row. For example, 20 bytes leave 4
				// in chLine, so the row starts at 16. The hex part is padded to HexPartWidth,
				// so the text column lines up.
				formattedResult.AppendFormat(addressFormat, dataLinesCount - chLine.Length);
				int selLen = HexPartWidth - hexLine.Length;
				string spaces = string.Format("{{0,-{0}}}", selLen);
				hexLine.AppendFormat(spaces, "");
				formattedResult.Append(hexLine.ToString());
				hexLine.Remove(0, hexLine.Length);
				// The partial last row gets no line end, unlike full rows.
				formattedResult.Append(chLine.ToString());
				chLine.Remove(0, chLine.Length);
			}
			_formatDone = true;
			_formattedText = formattedResult.ToString();
			OnDataFormatted(EventArgs.Empty);
			}
			catch(System.OutOfMemoryException ex)
			{
				// Out of memory on the worker is rethrown as a DbToolsException on the marshaling
				// control's thread through BeginInvoke.
				ServiceManager.MarshalingControl.BeginInvoke((MethodInvoker)delegate { throw new DbToolsException(ErrorsRes.OutOfMemoryMessage, ex); });
			}
			}

		protected virtual void OnPageFormatted(EventArgs e)
		{
			if (!_stopFormatter)
			{
				if (_pageFormatted != null)
				{
					if (ServiceManager.MarshalingControl.InvokeRequired)
						ServiceManager.MarshalingControl.Invoke(_pageFormatted, new object[] { this, e });
					else
						_pageFormatted(this, e);
				}
			}
		}
		
		protected virtual void OnDataFormatted(EventArgs e)
		{
			if (!_stopFormatter)
			{
				if (_dataFormatted != null)
				{
					if (ServiceManager.MarshalingControl.InvokeRequired)
						ServiceManager.MarshalingControl.Invoke(_dataFormatted, new object[] { this, e });
					else
						_dataFormatted(this, e);
				}
			}
			// Cleared after the handlers return, so FormatDone reads true only inside
			// DataFormatDone handlers.
			_formatDone = false;
		}
		
		/// <summary>
		/// Address digits come from the byte count: up to 255 bytes use 2, up to 65535 use 4, and
		/// larger buffers use 8.
		/// </summary>
		private byte CalculateAddressWidth(int fileLength)
		{
			if (fileLength <= 0xFF)
				return 2;
			if (fileLength <= 0xFFFF)
				return 4;
			return 8;
		}
		
		[SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic"), SuppressMessage("Microsoft.Design", "CA1065:DoNotRaiseExceptionsInUnexpectedLocations")]
		private char MakePrintableChar(char ch)
		{
			int ascii_code = ch;
			if (ascii_code < 32 || ascii_code >= 127)
				return _substitutionChar;
			return ch;
		}
		
	}
}
