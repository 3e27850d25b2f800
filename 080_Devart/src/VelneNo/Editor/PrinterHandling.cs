/*
 * Prints an editor's text through Windows Forms printing. EditorPrintManager owns one
 * PrinterSettings and one EditorPrintDocument, creates the print, page setup and preview dialogs
 * on first use, and keeps the print flags and the header and footer bands. Before printing or
 * showing a dialog it calls ConfigureDocument, which builds a separate renderer from the host's
 * document or selection, font and gutter, and applies the chosen flags. The document counts pages
 * on the first OnPrintPage call, then draws one page per call and advances a line offset until
 * that count is reached. While the print dialog is open, a Windows hook relabels its help button,
 * and clicking that button opens the print options dialog.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Printing;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using VelneNo.Common;
using VelneNo.Editor.Dialogs;

namespace VelneNo.Editor
{
/// <summary>
/// A derived <see cref="PrintDocument"/> class that prints the editor content.
/// </summary>
[ToolboxItem(false), DesignTimeVisible(false)]
internal partial class EditorPrintDocument : PrintDocument
{
	/// <summary>
	/// Supplies the flags and the header and footer bands; it is also cast to EditorPrintManager to
	/// create the renderer and raise the settings event.
	/// </summary>
	private IGdPrinter _printer;
	/// <summary>
	/// Built by ConfigureDocument and must be set before printing starts, since every page is drawn
	/// from it.
	/// </summary>
	private EditorHost2 _printRenderer;
	/// <summary>
	/// Stays true from OnBeginPrint until the first page has computed the page count.
	/// </summary>
	private bool _printIsFirstPage;
	/// <summary>
	/// Number of pages printed in this job, counted from 0; it is compared with _pageCount to end
	/// the job.
	/// </summary>
	private int _pageIndex;
	private int _pageCount;
	/// <summary>
	/// The page index passed to the header and footer. For a page range it starts at FromPage - 1,
	/// so the printed numbers follow the whole document.
	/// </summary>
	private int _afterFieldPageIndex;
	/// <summary>
	/// Page total of the whole document, at least 1, passed to the header and footer.
	/// </summary>
	private int _userPageCount;
	/// <summary>
	/// First line to render on the next page.
	/// </summary>
	private int _currentLayoutPageIndex;
	
	/// <summary>
	/// The settings object is the one the manager shares with its dialogs.
	/// </summary>
	public EditorPrintDocument(IGdPrinter printer, PrinterSettings printerSettings)
	{
		_printer = printer;
		this.PrinterSettings = printerSettings;
	}
	
	// Calculates the number of pages.
	private int CalculatePageCount(EditorHost2 printRenderer, Rectangle rect, out int unitsPerPage)
	{
		// The bounds are set before counting, so the line count and lines per page reflect this
		// page size.
		printRenderer.Bounds = rect;
		((TextEditor)printRenderer.GetView()).ScrollToCaret(true);
		// The line count is taken as the number of units to print, so 121 lines with 40
		// lines per page gives 121 units and four pages.
		int totalUnits = printRenderer.GetView().GetLineCount();
		// Clamped to 1, so the division stays defined when no whole line fits on a page.
		unitsPerPage = System.Math.Max(printRenderer.GetLinesPerPage(), 1);
		_pageCount = totalUnits / unitsPerPage;
		if (totalUnits % unitsPerPage != 0) _pageCount++;
		return _pageCount;
	}

	// Calculates the number of pages.
	private int CalculatePageCount(EditorHost2 printRenderer)
	{
		// Printable area is the paper size minus the margins, in the page settings' hundredths of
		// an inch. Through the other overload this also overwrites _pageCount.
		PageSettings pageSetup = this.PrinterSettings.DefaultPageSettings;
		Rectangle rect = new Rectangle(0, 0,
			pageSetup.PaperSize.Width - pageSetup.Margins.Left - pageSetup.Margins.Right,
			pageSetup.PaperSize.Height - pageSetup.Margins.Top - pageSetup.Margins.Bottom);
		int unitsPerPage;
		return CalculatePageCount(printRenderer, rect, out unitsPerPage);
	}

	#region PrintDocument class overrides
	protected override void OnBeginPrint(PrintEventArgs e)
	{
		base.OnBeginPrint(e);
		// Resetting here lets a later job, such as a print after a preview, recount its pages and
		// start again from the first line.
		_printIsFirstPage = true;
		_pageIndex = 0;
		_afterFieldPageIndex = 0;
		_currentLayoutPageIndex = 0;
	}

	protected override void OnEndPrint(PrintEventArgs e)
	{
		base.OnEndPrint(e);
	}

	protected override void OnPrintPage(PrintPageEventArgs ev)
	{
		base.OnPrintPage(ev);
		
		Rectangle pageRect = ev.MarginBounds;
		int unitsPerPage;
		
		// Print calculates the page count the first time OnPrintPage is called.
		if (_printIsFirstPage)
		{
			unitsPerPage = 0;
			// Counted against this printer page's margin bounds, so the result may differ from the
			// estimate made in ConfigureDocument.
			_pageCount = CalculatePageCount(_printRenderer, ev.MarginBounds, out unitsPerPage);

			// Print properly calculates the PrintRange.SomePages setting.
			_userPageCount = System.Math.Max(_pageCount, 1);
			if (this.PrinterSettings.PrintRange == PrintRange.SomePages)
			{
				_pageCount = System.Math.Min(_pageCount - (this.PrinterSettings.FromPage - 1), this.PrinterSettings.ToPage - this.PrinterSettings.FromPage + 1);
				_afterFieldPageIndex = this.PrinterSettings.FromPage - 1;
				_currentLayoutPageIndex += unitsPerPage * _afterFieldPageIndex;
			}
			_pageCount = System.Math.Max(_pageCount, 1);
			_printIsFirstPage = false;
		}

		// Trims the printable height to a whole number of lines.
		Rectangle printRect = pageRect;
		int lineHeight = _printRenderer.GetCanvas().GetLineHeight();
		// Example: a height of 1000 with 17-unit lines loses 1000 % 17 = 14, leaving 986, which
		// holds 58 whole lines. A zero line height skips the trim.
		if (lineHeight != 0) printRect.Height -= printRect.Height % lineHeight;
		// MarginBounds is in hundredths of an inch, so dividing the DPI by 100 gives device pixels
		// per unit; 600 DPI gives 6.
		float dpix = (float)ev.Graphics.DpiX / 100f;
		float dpiy = (float)ev.Graphics.DpiY / 100f;
		Canvas canvas = _printRenderer.GetCanvas();
		canvas.BeginPrint(ev.Graphics);
		try
		{
			canvas.SetPrintRect(0, 0, dpix, dpiy);
			try
			{
				// The header sits above the top margin edge, raised by its height plus its
				// vertical margin and widened by its horizontal margin on each side.
				if ((_printer.GetFlags() & PrintOptions.Header) != 0)
				{
					Rectangle rectFieldHeader = new Rectangle(
						pageRect.Left - _printer.GetHeaderInfo().GetMargin().X,
						pageRect.Top - (_printer.GetHeaderInfo().GetSize().Height + _printer.GetHeaderInfo().GetMargin().Y),
						pageRect.Width + _printer.GetHeaderInfo().GetMargin().X * 2, _printer.GetHeaderInfo().GetSize().Height);
					_printer.GetHeaderInfo().PrintControl(canvas, rectFieldHeader, _afterFieldPageIndex, _userPageCount, false);
				}
				
				// The footer is also drawn when only page numbers are requested. The last argument
				// tells the band whether to print the number.
				if ((_printer.GetFlags() & PrintOptions.Footer) != 0 || (_printer.GetFlags() & PrintOptions.PageNumbers) != 0)
				{
					Rectangle rectFieldFooter = new Rectangle(
						pageRect.Left - _printer.GetFooterInfo().GetMargin().X, pageRect.Bottom + _printer.GetFooterInfo().GetMargin().Y,
						pageRect.Width + _printer.GetFooterInfo().GetMargin().X * 2, _printer.GetFooterInfo().GetSize().Height);
					_printer.GetFooterInfo().PrintControl(canvas, rectFieldFooter, _afterFieldPageIndex, _userPageCount, (_printer.GetFlags() & PrintOptions.PageNumbers) != 0);
				}
			}
			finally
			{
				// Ends the header and footer drawing even if a band throws. The outer finally
				// releases the canvas after the body has been rendered.
				canvas.EndPrint();
			}

			((SyntaxEditor)_printRenderer).RenderToGraphics(canvas, _currentLayoutPageIndex,
				new Rectangle(new Point(0, 0), printRect.Size), pageRect.Location,
				dpix, dpiy, true, true);

			// Uses the same step as unitsPerPage in CalculatePageCount, so rendered pages stay
			// aligned with the count.
			_currentLayoutPageIndex += System.Math.Max(_printRenderer.GetLinesPerPage(), 1);
			_pageIndex++;
			_afterFieldPageIndex++;
		
			// Setting this to false ends the job after _pageCount pages.
			ev.HasMorePages = (_pageIndex < _pageCount);
		}
		finally
		{
			canvas.ReleasePrint();
		}
	}
	#endregion PrintDocument class override methods

	#region Public methods
	/// <summary>
	/// Leaves the page range's upper bound unchanged; used for direct printing, page setup and
	/// preview.
	/// </summary>
	public void ConfigureDocument(EditorHost2 host)
	{
		this.ConfigureDocument(host, false);
	}
	
	public void ConfigureDocument(EditorHost2 host, bool page)
	{
		// Keeps the page range at 1 or above.
		PrinterSettings.MinimumPage = 1;
		PrinterSettings.FromPage = System.Math.Max(PrinterSettings.FromPage, 1);
		PrinterSettings.ToPage = System.Math.Max(PrinterSettings.ToPage, 1);
		
		// Creates a printing renderer with the same document and view options.
		_printRenderer = ((EditorPrintManager)_printer).CreatePrintRenderer();
		// With the Selection flag set and text selected, the renderer gets only the selected text,
		// using the host's lexer; selected line styles are passed only when the document has line
		// styles. Otherwise it is given the host's whole document.
		if ((_printer.GetFlags() & PrintOptions.Selection) != 0 && !host.GetSelection().IsSelectionNone())
		{
			_printRenderer.SetLexer(host.GetLexer());
			((IEditorSettings)_printRenderer.GetBuffer()).SetText(host.GetSelection().GetSelectedTextWithNewlines(),
				host.GetDocument().HasLineStyles() ? ((TextSelectionController)host.GetSelection()).GetSelectedText() : null);
		}
		else _printRenderer.SetDocument(host.GetDocument());
		_printRenderer.SetRenderMode(StandardStyles.Default);
		_printRenderer.Font = host.Font;
		((SyntaxEditor)_printRenderer).RefreshHighlighting();
		_printRenderer.SetWordWrap((_printer.GetFlags() & PrintOptions.WordWrap) != 0);
		_printRenderer.GetGutter().CopyFrom(host.GetGutter());
		// The gutter's own line numbers are turned off; line numbers are painted only when the
		// LineNumbers flag is set.
		_printRenderer.GetGutter().ShowLineNumbers(false);
		_printRenderer.GetGutter().Options((_printer.GetFlags() & PrintOptions.LineNumbers) == 0 ? GutterOptions.None : GutterOptions.PaintLineNumbers);
		// Gives the gutter the same background as the printed text.
		_printRenderer.GetGutter().BackColor(_printRenderer.BackColor);
		
		// Line numbers of a printed selection start at the selection's first line.
		if ((_printer.GetFlags() & PrintOptions.Selection) != 0 && !host.GetSelection().IsSelectionNone())
		{
			CaretMarkerStyle gutter = _printRenderer.GetGutter();
			// Offsets the numbering by the top of the selection rectangle, so printed numbers
			// match the source lines.
			gutter.LineNumberStart(gutter.LineNumberStart() + host.GetSelection().GetSelectionRectangle().Top);
		}
		_printRenderer.GetRuler().SetShowBorder(false);
		_printRenderer.GetLineSeparator().SetPenStyle(PenStyle.None);
		// Without UseSyntax the text prints plain; without UseColors it prints in one colour,
		// including the line numbers.
		if ((_printer.GetFlags() & PrintOptions.UseSyntax) == 0) _printRenderer.SetPlainText(true);
		if ((_printer.GetFlags() & PrintOptions.UseColors) == 0)
		{
			_printRenderer.SetMonochrome(true);
			_printRenderer.GetGutter().NumberTextColor(_printRenderer.ForeColor);
		}
		// Scrolls to the origin, so counting and rendering start at the first line and column.
		_printRenderer.GetScrolling().SetHorizontalPosition(0);
		_printRenderer.GetScrolling().SetVerticalPosition(0);
		
		// ShowPrintDialog passes true, so the dialog's range ends at the current page count.
		if (page)
		{
			// Preview the number of pages in the current printing mode.
			this.PrinterSettings.ToPage = System.Math.Max(CalculatePageCount(_printRenderer), 1);
		}

		((EditorPrintManager)_printer).RaiseSettingsChanged();
	}
	#endregion
}

/// <summary>
/// Provides controls for printing and printer settings.
/// </summary>
[ToolboxItem(false)]
internal partial class EditorPrintManager : IGdPrinter
{
	/// <summary>
	/// Win32 message a dialog receives before it is shown.
	/// </summary>
	private const int WM_INITDIALOG = 0x0110;

	private EditorHost2 _host;
	private EditorPrintDocument _printDocument;
	private PrintOptions _printOption;
	private PrintOptions _secondaryFlags;
	private PageBand _header;
	private PageBand _footer;
	private PrinterSettings _printerSettings;
	private	PrintDialog _printDialog;
	private PageSetupDialog _pageSetupDialog;
	private PrintPreviewDialog _printPreviewDialog;
	private PrintDialogBase _pageDialog;
	/// <summary>
	/// Kept in a field so the delegate stays alive while the native hook refers to it.
	/// </summary>
	private DialogHookProc _hook;
	private bool _finishInitialize;
	private RenderRequestedEventHandler _renderRequested;
	private EventHandler _settingsChanged;
	/// <summary>
	/// Hook handle returned by SetWindowsHook; zero means no hook is installed.
	/// </summary>
	private IntPtr _oldProc = IntPtr.Zero;
	/// <summary>
	/// During enumeration, holds the last window of class Button found so far.
	/// </summary>
	private IntPtr _helpButton = IntPtr.Zero;

	/// <summary>
	/// The header and footer bands are both built from the host's first page.
	/// </summary>
	public EditorPrintManager(EditorHost2 host)
	{
		this._host = host;
		this._header = new PageBand(host.GetPages().FirstPage());
		this._footer = new PageBand(host.GetPages().FirstPage());
		_printerSettings = new PrinterSettings();
		_printDocument = CreatePrintDocument(_printerSettings);
		_printDocument.PrinterSettings = _printerSettings;
		
		// Both flag sets start at the defaults that HasCustomFlags and HasCustomSecondaryFlags
		// compare against.
		_printOption = Defaults.DefaultViewFlags;
		_secondaryFlags = Defaults.DefaultViewFlags;
	}

	#region Windows Hook API for the print dialog help button
	/// <summary>
	/// Called once per child window. A control labelled "&amp;Help" is renamed to the options text,
	/// _helpButton is cleared and enumeration stops. Otherwise the window is remembered if it is a
	/// Button.
	/// </summary>
	private bool OnEnumChildWindow(IntPtr hwnd, IntPtr lparam)
	{
		if (string.Compare(DisplayHelper.GetWindowText(hwnd), "&Help", true) == 0)
		{
			DisplayHelper.SetWindowText(hwnd, CommonResources.Options);
			_helpButton = IntPtr.Zero;
			return false;
		}
		if (string.Compare(DisplayHelper.GetClassName(hwnd), "Button", true) == 0) _helpButton = hwnd;
		return true;
	}

	private IntPtr OnHook(int hookcode, IntPtr wParam, IntPtr lParam)
	{
		// Only hook code 0 is inspected. After the first WM_INITDIALOG, _finishInitialize skips
		// further messages until InstallHook runs again.
		if (hookcode == 0 && !this._finishInitialize)
		{
			CwpStruct nativeMessage = (CwpStruct)Marshal.PtrToStructure(lParam, typeof(CwpStruct));

			// Renames the help button when the print dialog is initialized.
			if (nativeMessage.Message == WM_INITDIALOG)
			{
				_helpButton = IntPtr.Zero;
				DisplayHelper.EnumChildWindows(nativeMessage.Hwnd, new ChildEnumProc(OnEnumChildWindow), IntPtr.Zero);
				// Runs only when no "&Help" control was found; the last button seen is then
				// labelled "&Options".
				if (_helpButton != IntPtr.Zero) DisplayHelper.SetWindowText(_helpButton, "&Options");
				_finishInitialize = true;
			}
		}
		// Every message is passed on down the hook chain.
		return DisplayHelper.CallNextHookEx(_oldProc, hookcode, wParam, lParam);
	}

	/// <summary>
	/// Must be paired with RemoveHook; ShowPrintDialog does this in a finally block.
	/// </summary>
	private void InstallHook()
	{
		_finishInitialize = false;
		_hook = new DialogHookProc(this.OnHook);
		_oldProc = DisplayHelper.SetWindowsHook(_hook);
	}

	private void RemoveHook()
	{
		// The guard makes repeat calls do nothing.
		if (_oldProc != IntPtr.Zero)
		{
			DisplayHelper.UnhookWindowsHook(_oldProc);
			_oldProc = IntPtr.Zero;
			_hook = null;
		}
	}
	#endregion

	// Event handler for the print dialog help button. Shows the print options dialog.
	private void OnPrintSetupHelpRequest(object sender, EventArgs e)
	{
		// OK copies the chosen options into the flags; any other result leaves them unchanged.
		if (GetPageDialog() != null && ShowCustomDialog() == DialogResult.OK) SetFlags(GetPageDialog().GetOptions());
	}

	// Returns the renderer used for printing.
	public SyntaxEditor CreatePrintRenderer()
	{
		// A subscriber can supply a renderer through the shared args; if none sets one, a new
		// SyntaxEditor is used.
		if (_renderRequested != null)
		{
			RenderRequestedEventArgs args = new RenderRequestedEventArgs();
			_renderRequested(this, args);
			if (args.Renderer != null) return args.Renderer;
		}
		return new SyntaxEditor();
	}

	// Raises the settings changed event.
	public void RaiseSettingsChanged()
	{
		if (_settingsChanged != null) _settingsChanged(this, EventArgs.Empty);
	}
	
	#region IGdPrinter Members
	// Prints the current document.
	public void PrintDirect()
	{
		// Configured before each print, so changes made since the last job take effect.
		_printDocument.ConfigureDocument(_host);
		_printDocument.Print();
	}

	// Shows the print dialog.
	public DialogResult ShowPrintDialog()
	{
		// Passing true refreshes ToPage with the page count before the dialog opens.
		_printDocument.ConfigureDocument(_host, true);
		try
		{
			// The hook is installed only when the help button is shown, since it exists to relabel
			// that button.
			if (GetPrintDialog().ShowHelp)
			{
				this.InstallHook();
				try
				{
					return GetPrintDialog().ShowDialog();
				}
				finally
				{
					this.RemoveHook();
				}
			}
			else return GetPrintDialog().ShowDialog();
		}
		catch
		{
			// Any exception from the dialog is reported as Cancel.
			return DialogResult.Cancel;
		}
	}
	
	// Shows the page setup dialog.
	public DialogResult ShowPageSetupDialog()
	{
		_printDocument.ConfigureDocument(_host);
		try
		{
			return GetPageSetupDialog().ShowDialog();
		}
		catch
		{
			return DialogResult.Cancel;
		}
	}
	
	// Shows the print preview dialog.
	public DialogResult ShowPrintPreview()
	{
		_printDocument.ConfigureDocument(_host);
		try
		{
			return GetPrintPreviewDialog().ShowDialog();
		}
		catch
		{
			return DialogResult.Cancel;
		}
	}

	// Shows the print options dialog.
	public DialogResult ShowCustomDialog()
	{
		if (GetPageDialog() == null) return DialogResult.None;
		// Loads the current flags. The allowed options come from GetSecondaryFlags, which adds
		// Selection only when text is selected.
		GetPageDialog().SetOptions(GetFlags());
		GetPageDialog().SetAllowedOptions(GetSecondaryFlags());
		GetPageDialog().SetDocumentName(_host.GetDocument().GetFileName());
		return GetPageDialog().ShowDialog();
	}
	
	// Sets information from the given printer
	public void CopySettingsFrom(IGdPrinter printer)
	{
		// Header and footer are copied into this manager's own bands through Assign rather than
		// replacing them.
		SetFooterInfo(printer.GetFooterInfo());
		SetHeaderInfo(printer.GetHeaderInfo());
		SetFlags(printer.GetFlags());
		SetSecondaryFlags(printer.GetSecondaryFlags());
	}
	
	// Resets the print option.
	public virtual void ResetFlags() => SetFlags(Defaults.DefaultViewFlags);
	
	// Resets the secondary print option.
	public virtual void ResetSecondaryFlags() => SetSecondaryFlags(Defaults.DefaultViewFlags);
	
	/// <summary>
	/// True when the flags differ from the defaults.
	/// </summary>
	public bool HasCustomFlags() => (_printOption != Defaults.DefaultViewFlags);
	
	public bool HasCustomSecondaryFlags() => (_secondaryFlags != Defaults.DefaultViewFlags);
	
	// Returns a printer settings instance.
	public PrinterSettings GetPrinterSettings() => _printerSettings;
	
	// Returns a print document instance.
	public PrintDocument GetPrintDocument() => _printDocument;
	
	// Returns the print option.
	public PrintOptions GetFlags() => _printOption;

	// Sets the print option.
	public void SetFlags(PrintOptions option) => _printOption = option;

	// Returns the page header.
	public HeaderFooterInfo GetHeaderInfo() => _header;

	// Sets the page header.
	public void SetHeaderInfo(HeaderFooterInfo header) => _header.Assign(header);

	// Returns the page footer.
	public HeaderFooterInfo GetFooterInfo() => _footer;

	// Sets the page footer.
	public void SetFooterInfo(HeaderFooterInfo footer) => _footer.Assign(footer);

	// Print dialog.
	public PrintDialog GetPrintDialog()
	{
		// Created on first use and shares the document and settings with the other dialogs.
		// AllowSomePages enables page ranges, and ShowHelp shows the button that OnHook relabels.
		if (_printDialog == null)
		{
			_printDialog = new PrintDialog();
			_printDialog.Document = _printDocument;
			_printDialog.PrinterSettings = _printerSettings;
			_printDialog.AllowSomePages = true;
			_printDialog.ShowHelp = true;
			_printDialog.HelpRequest += new EventHandler(OnPrintSetupHelpRequest);
		}
		return _printDialog;
	}
	
	// Page setup dialog.
	public PageSetupDialog GetPageSetupDialog()
	{
		if (_pageSetupDialog == null)
		{
			_pageSetupDialog = new PageSetupDialog();
			_pageSetupDialog.Document = _printDocument;
			_pageSetupDialog.PrinterSettings = _printerSettings;
			// Edits the print document's default page settings.
			_pageSetupDialog.PageSettings = _printDocument.DefaultPageSettings;
		}
		return _pageSetupDialog;
	}

	// Print preview dialog.
	public PrintPreviewDialog GetPrintPreviewDialog()
	{
		if (_printPreviewDialog == null)
		{
			_printPreviewDialog = new PrintPreviewDialog();
			_printPreviewDialog.Document = _printDocument;
		}
		return _printPreviewDialog;
	}
	
	// Print options dialog.
	public PrintDialogBase GetPageDialog()
	{
		// A default dialog is created whenever none is set, including after SetPageDialog(null).
		if (_pageDialog == null) _pageDialog = new DefaultPageDialog();
		return _pageDialog;
	}

	// Sets the print options dialog.
	public void SetPageDialog(PrintDialogBase dialog) => _pageDialog = dialog;

	// Returns the options that can be chosen; printing the selection only when text is selected.
	public PrintOptions GetSecondaryFlags()
	{
		// Selection becomes allowed only while the host has selected text.
		if (!_host.GetSelection().IsSelectionNone()) return _secondaryFlags | PrintOptions.Selection;
		return _secondaryFlags;
	}

	// Sets the options that can be chosen.
	public void SetSecondaryFlags(PrintOptions option) => _secondaryFlags = option;

	/// <summary>
	/// Pairs with RestoreMemento, which attaches the returned object back to a manager.
	/// </summary>
	public object CreateMemento() => new ErrorSettings(this);
	
	// Restores the settings from the given memento.
	public void RestoreMemento(object memento) => ((ErrorSettings)memento).Attach(this);

	#region events
	/// <summary>
	/// Synchronized locks on the instance, so concurrent add and remove calls don't lose handlers.
	/// </summary>
	[MethodImpl(MethodImplOptions.Synchronized)]
	public void AddRenderRequested(RenderRequestedEventHandler value) => this._renderRequested += value;

	[MethodImpl(MethodImplOptions.Synchronized)]
	public void RemoveRenderRequested(RenderRequestedEventHandler value) => this._renderRequested -= value;

	[MethodImpl(MethodImplOptions.Synchronized)]
	public void AddSettingsChanged(EventHandler value) => this._settingsChanged += value;

	[MethodImpl(MethodImplOptions.Synchronized)]
	public void RemoveSettingsChanged(EventHandler value) => this._settingsChanged -= value;
	#endregion
	#endregion
}
}
