/*
 * Saves and restores the arrangement of the shell's user interface: toolbar settings from the bar
 * manager, plus two docking arrangements, one for each window layout mode. The two arrangements
 * are kept as XML fragments in two static memory streams. SaveLayout writes a Config root holding
 * a ToolbarConfig element and then the default and debug fragments; LoadLayout reads that
 * structure back, applies the toolbars, swaps in both fragments and restores the default one.
 * Switching modes through the Layout property first saves the on-screen arrangement into the
 * stream of the mode being left, then loads the other, so those streams are the state every path
 * reads and writes. A loading counter, exposed as IsLoading, stays raised for the length of each
 * load, nested loads included.
 */
using Devart.Common;
using DevExpress.XtraBars.Docking;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;
using System.Xml;
using System.Drawing;
using Devart.Shell.Common;
using System.Reflection;
using DevExpress.XtraBars;
using Devart.Shell.Common.Comparer;
using System.Linq;
namespace Devart.Shell.Studio
{
	public class StudioLayoutManager
	{
		/// <summary>
		/// Version stamped on the root element and on each docking fragment; CheckLayoutVersion
		/// rejects any other value on load.
		/// </summary>
		private static string formatVersion;
		/// <summary>
		/// XML fragment of the default-mode docking arrangement; created lazily, truncated and
		/// rewritten on save or switch, and replaced as a whole on load.
		/// </summary>
		private static Stream defaultLayout;
		/// <summary>
		/// Same as the default stream but for the debug mode; it stays empty until the first save
		/// or switch, and SetWindowLayout treats empty as nothing to load.
		/// </summary>
		private static Stream debugLayout;
		private static WindowsLayout currentLayout;
		/// <summary>
		/// Raised on entry to each load routine and lowered in its finally block, so it counts
		/// nested loads; a plain flag would be cleared by the inner load while the outer one was
		/// still running.
		/// </summary>
		private static int loadingCount;
		private static string layoutFilePath;
		private static TypeConverter windowVisibilityTypeConverter;
		[SuppressMessage("Microsoft.Performance", "CA1811")]
		internal static Hashtable NodeNames;
		public static bool IsLoading
		{
			get
			{
				return loadingCount != 0;
			}
		}
		public static WindowsLayout Layout
		{
			get
			{
				return currentLayout;
			}
			// Only a real change triggers the switch; SetWindowLayout runs before the field is
			// updated, so if it throws the field keeps the old mode.
			set
			{
				if (value == currentLayout)
				{
					return;
				}
				SetWindowLayout(value);
				currentLayout = value;
			}
		}
		private static string LayoutFilePath
		{
			// Computed once and cached, so the config folder is asked of the shell only the first
			// time.
			get
			{
				if (layoutFilePath == null)
				{
					layoutFilePath = Path.Combine(ServiceManager.Shell.ConfigFolder, "Layout.xml");
				}
				return layoutFilePath;
			}
		}
		private static TypeConverter WindowVisibilityTypeConverter
		{
			get
			{
				if (windowVisibilityTypeConverter == null)
				{
					windowVisibilityTypeConverter = TypeDescriptor.GetConverter(typeof(WindowVisibility));
				}
				return windowVisibilityTypeConverter;
			}
		}
		/// <summary>
		/// Sets the format version and the mode-to-element-name table before any other member can
		/// use them.
		/// </summary>
		static StudioLayoutManager()
		{
			formatVersion = "3.2";
			windowVisibilityTypeConverter = null;
			NodeNames = new Hashtable();
			NodeNames.Add(WindowsLayout.Default, "DefaultDockingConfig");
			NodeNames.Add(WindowsLayout.Debug, "DebugDockingConfig");
		}
		/// <summary>
		/// Swaps the docking arrangement to the given mode. Example: switching to Debug truncates
		/// the default stream, writes the current panels into it under DefaultDockingConfig, and
		/// then restores the debug stream only if it holds something, so the first switch leaves
		/// the panels as they are. The window service stays in layout mode for the whole swap. The
		/// native focus handle is captured first and restored afterwards, so keyboard focus goes
		/// back to the control that had it.
		/// </summary>
		public static void SetWindowLayout(WindowsLayout layout)
		{
			IStudioWindowService studioWindowService = ServiceManager.Windows as IStudioWindowService;
			DockManager dockingManager = (DockManager)studioWindowService.DockingManager;
			IntPtr focus = UnsafeNativeMethods.GetFocus();
			studioWindowService.BeginLayout();
			Stream debugStream = GetDebugStream();
			Stream defaultStream = GetDefaultStream();
			try
			{
				// Order matters: the arrangement now on screen is saved into the layout being left
				// before the target one is loaded, so each mode keeps its own last state.
				if (layout == WindowsLayout.Default)
				{
					// Truncating first matters because the writer starts at position zero; a
					// shorter new fragment would otherwise leave the tail of the old one behind.
					debugStream.SetLength(0L);
					SaveDockingConfigToStream(dockingManager, debugStream, NodeNames[WindowsLayout.Debug].ToString());
					LoadDockingConfigFromStream(dockingManager, defaultStream, false);
				}
				else
				{
					defaultStream.SetLength(0L);
					SaveDockingConfigToStream(dockingManager, defaultStream, NodeNames[WindowsLayout.Default].ToString());
					if (debugStream.Length != 0)
						LoadDockingConfigFromStream(dockingManager, debugStream, false);
				}
			}
			finally
			{
				studioWindowService.EndLayout();
				UnsafeNativeMethods.SetFocus(focus);
			}
		}
		/// <summary>
		/// Writes both docking fragments as raw XML into the open Config element, default first and
		/// debug second, which is the order LoadLayoutFromStream expects. Only the fragment of the
		/// current mode is regenerated, with the active tool window recorded. The other fragment is
		/// copied from its stream as last saved or loaded, and an empty stream contributes nothing.
		/// </summary>
		public static void SaveWindowLayoutsToXml(IToolWindow activeToolWindow, XmlWriter xmlOut)
		{
			var studioWindowService = (IStudioWindowService)ServiceManager.GetService(typeof(IWindowService));
			DockManager dockingManager = (DockManager)studioWindowService.DockingManager;

			if (defaultLayout == null)
			{
				defaultLayout = new MemoryStream();
			}
			if (debugLayout == null)
			{
				debugLayout = new MemoryStream();
			}
			if (Layout == WindowsLayout.Default)
			{
				defaultLayout.SetLength(0L);
				SaveDockingConfigToStream(dockingManager, defaultLayout, NodeNames[WindowsLayout.Default].ToString(), activeToolWindow);
			}
			else
			{
				debugLayout.SetLength(0L);
				SaveDockingConfigToStream(dockingManager, debugLayout, NodeNames[WindowsLayout.Debug].ToString(), activeToolWindow);
			}
			// Rewinding is needed because a stream filled by GetAnyStream is left at its end; the
			// newline written between the fragments is what LoadLayoutFromStream steps over to
			// reach the debug element.
			StreamReader streamReader = null;
			defaultLayout.Position = 0L;
			streamReader = new StreamReader(defaultLayout);
			xmlOut.WriteRaw(streamReader.ReadToEnd());
			xmlOut.WriteRaw(Environment.NewLine);
			debugLayout.Position = 0L;
			streamReader = new StreamReader(debugLayout);
			xmlOut.WriteRaw(streamReader.ReadToEnd());
		}

		/// <summary>
		/// Restores docking from a reader already positioned on a DefaultDockingConfig or
		/// DebugDockingConfig element and applies the saved active window. Any failure is traced
		/// and swallowed, and the two static streams are not touched.
		/// </summary>
		[SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", MessageId = "Devart.Shell.Studio.ServiceManager.TraceException(System.Object,System.Exception)")]
		internal static void LoadWindowLayoutsFromXml(XmlTextReader xmlIn)
		{
			var studioWindowService = (IStudioWindowService)ServiceManager.GetService(typeof(IWindowService));
			DockManager dockingManager = (DockManager)studioWindowService.DockingManager;

			try
			{
				LoadDockingConfigFromXml(dockingManager, xmlIn, true);
			}
			catch (Exception exception)
			{
				ServiceManager.TraceException(null, exception);
			}
		}
		/// <summary>
		/// Writes the whole layout file: the Config root with FormatVersion, an AppCode attribute
		/// (omitted when appCode is -1, which LoadLayout(int) also uses to mean no check) and a
		/// SavedAt stamp, followed by the toolbars and both docking fragments. PrepareToSave runs
		/// on the window service before anything is written.
		/// </summary>
		public static void SaveLayout(int appCode, IToolWindow activeToolWindow)
		{
			var windowService = ServiceManager.GetService(typeof(IWindowService)) as IStudioWindowService;
			windowService.PrepareToSave();

			XmlTextWriter xmlOut = null;

			try
			{
				// A read-only file would make the writer fail, so that flag is cleared first; a
				// failure here is traced and the save is still attempted.
				if (File.Exists(LayoutFilePath) && (File.GetAttributes(LayoutFilePath) & FileAttributes.ReadOnly) != 0)
				{
					File.SetAttributes(LayoutFilePath, FileAttributes.Normal);
				}
			}
			catch (Exception exception)
			{
				Tracer.WriteException(exception);
			}

			// Errors are traced and not rethrown; the finally block closes the writer, and with it
			// the file, in every case.
			try
			{
				xmlOut = new XmlTextWriter(LayoutFilePath, System.Text.Encoding.UTF8)
				{
					Formatting = Formatting.Indented
				};
				xmlOut.WriteStartDocument();
				xmlOut.WriteComment(" Devart (www.devart.com), the User Interface Config File ");
				xmlOut.WriteComment(" Modifying this generated file will probably render it invalid ");
				xmlOut.WriteStartElement("Config");
				xmlOut.WriteAttributeString("FormatVersion", formatVersion);
				if (appCode != -1)
				{
					xmlOut.WriteAttributeString("AppCode", appCode.ToString());
				}
				// SavedAt uses the current culture and is not read back by the loaders here.
				xmlOut.WriteAttributeString("SavedAt", DateTime.Now.ToString());
				SaveToolBarsToXml(xmlOut);
				SaveWindowLayoutsToXml(activeToolWindow, xmlOut);
				xmlOut.WriteEndElement();
				xmlOut.WriteEndDocument();
			}
			catch (Exception exception)
			{
				Tracer.WriteException(exception);
			}
			finally
			{
				if (xmlOut != null)
				{
					xmlOut.Close();
				}
			}
		}
		/// <summary>
		/// Writes the bar manager's global options, then one Toolbar element per bar. The bars
		/// docked at the top come first, in row and column order, followed by every remaining bar
		/// except the status bar. The list of bars already written keeps a top-docked bar from
		/// appearing twice. The written order is the order LoadToolBarsFromXml meets the bars and
		/// creates any custom ones that are missing.
		/// </summary>
		[SuppressMessage("Microsoft.Performance", "CA1804", MessageId = "xmlOut")]
		internal static void SaveToolBarsToXml(XmlTextWriter xmlOut)
		{
			var barManager = (BarManager)((IMainForm)ServiceManager.GetService(typeof(IMainForm))).BarManager;
			xmlOut.WriteStartElement("ToolbarConfig");
			xmlOut.WriteStartElement("Options");
			xmlOut.WriteAttributeString("MenuAnimationType", barManager.MenuAnimationType.ToString());
			xmlOut.WriteAttributeString("ShowFullMenus", barManager.ShowFullMenus.ToString());
			xmlOut.WriteAttributeString("ShowFullMenusAfterDelay", barManager.ShowFullMenusAfterDelay.ToString());
			xmlOut.WriteAttributeString("LargeIcons", barManager.LargeIcons.ToString());
			xmlOut.WriteAttributeString("ShowScreenTipsInToolbars", barManager.ShowScreenTipsInToolbars.ToString());
			xmlOut.WriteAttributeString("ShowShortcutInScreenTips", barManager.ShowShortcutInScreenTips.ToString());
			xmlOut.WriteEndElement();

			var bars = new ArrayList();
			var topDockControl = barManager.DockControls[BarDockStyle.Top];
			for (int i = 0; i < topDockControl.Rows.Count; i++)
			{
				var row = topDockControl.Rows[i];
				for (int j = 0; j < row.Count; j++)
				{
					var bar = row[j].Dockable as Bar;
					if (bar != null)
					{
						SaveToolBarToXml(bar, xmlOut);
						bars.Add(bar);
					}
				}
			}
			for (int i = 0; i < barManager.Bars.Count; i++)
			{
				var bar = barManager.Bars[i];
				if (!bar.IsStatusBar && !bars.Contains(bar))
				{
					SaveToolBarToXml(bar, xmlOut);
				}
			}
			xmlOut.WriteEndElement();
		}
		/// <summary>
		/// Entry point for a reader already on the ToolbarConfig element; custom bars missing from
		/// the bar manager are created.
		/// </summary>
		internal static void LoadToolBarsFromXml(XmlTextReader xmlIn)
		{
			var barManager = (BarManager)((IMainForm)ServiceManager.GetService(typeof(IMainForm))).BarManager;
			LoadToolBarsFromXml(barManager, xmlIn, true);
		}
		/// <summary>
		/// Saves without an active window, so ActiveContent is written empty.
		/// </summary>
		[SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope")]
		private static void SaveDockingConfigToStream(DockManager dockingManager, Stream stream, string nodeName)
		{
			SaveDockingConfigToStream(dockingManager, stream, nodeName, null);
		}
		/// <summary>
		/// Writes one docking fragment into the stream and rewinds it. The writer is flushed but
		/// not disposed, because disposing it would also close the stream, which is kept in a
		/// static field and reused.
		/// </summary>
		[SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope")]
		private static void SaveDockingConfigToStream(DockManager dockingManager, Stream stream, string nodeName, IToolWindow activeWindow)
		{
			var xmlOut = new XmlTextWriter(stream, System.Text.Encoding.UTF8)
			{
				Formatting = Formatting.Indented
			};
			SaveDockingConfigToXml(dockingManager, xmlOut, nodeName, activeWindow);
			xmlOut.Flush();
			stream.Flush();

			stream.Seek(0L, SeekOrigin.Begin);
		}
		/// <summary>
		/// Fragment layout: an element named after the mode, carrying FormatVersion and
		/// ActiveContent; a WindowsVisibility list with one ToolWindow entry per studio tool window
		/// (Id, Visibility, and AutoHides only when true); then the dock manager's own saved
		/// layout, copied in raw. LoadDockingConfigFromXml reads these parts in this order.
		/// </summary>
		[SuppressMessage("Microsoft.Performance", "CA1804", MessageId = "xmlOut")]
		private static void SaveDockingConfigToXml(DockManager dockingManager, XmlTextWriter xmlOut, string nodeName, IToolWindow activeWindow)
		{
			xmlOut.WriteRaw(String.Empty);
			xmlOut.WriteStartElement(nodeName);

			string activeUniqueName = "";
			if (activeWindow != null)
			{
				activeUniqueName = ((IStudioToolWindow)activeWindow).UniqueName;
			}
			xmlOut.WriteAttributeString("FormatVersion", formatVersion);
			xmlOut.WriteAttributeString("ActiveContent", activeUniqueName);
			xmlOut.WriteStartElement("WindowsVisibility");
			foreach (object window in ServiceManager.Windows)
			{
				var toolWindow = window as StudioToolWindow;
				if (toolWindow != null)
				{
					bool autoHides = toolWindow.AutoHides;
					xmlOut.WriteStartElement("ToolWindow");
					xmlOut.WriteAttributeString("Id", toolWindow.Id.ToString());
					// The invariant converter keeps the text independent of the current culture,
					// so it converts back the same way on load.
					xmlOut.WriteAttributeString("Visibility", WindowVisibilityTypeConverter.ConvertToInvariantString(toolWindow.Visibility));
					// AutoHides is written only when true; on load a missing attribute leaves the
					// window's auto-hide switched off.
					if (autoHides)
					{
						xmlOut.WriteAttributeString("AutoHides", toolWindow.AutoHides.ToString());
					}
					xmlOut.WriteEndElement();
				}
			}
			xmlOut.WriteEndElement();

			xmlOut.WriteRaw(Environment.NewLine);
			// The dock manager writes to a stream, so its XML is captured in a temporary buffer
			// and embedded unescaped as the fragment's last child.
			using (var streamDocking = new MemoryStream())
			{
				dockingManager.SaveLayoutToStream(streamDocking);
				streamDocking.Seek(0L, SeekOrigin.Begin);
				using (var reader = new StreamReader(streamDocking))
				{
					xmlOut.WriteRaw(reader.ReadToEnd());
				}
			}
			xmlOut.WriteRaw(Environment.NewLine);

			xmlOut.WriteEndElement();
		}
		/// <summary>
		/// Writes one Toolbar element. Custom holds AllowDelete, which is how the loader tells
		/// user-created bars from built-in ones. The command-bar Visibility is written only for
		/// built-in bars other than the main menu, the same condition the loader applies. Dock,
		/// FloatLocation, FloatSize and Indent carry only attributes, so the writer closes them as
		/// empty elements; that is why the loader needs no Read to step past their ends.
		/// </summary>
		private static void SaveToolBarToXml(Bar toolBar, XmlTextWriter xmlOut)
		{
			xmlOut.WriteStartElement("Toolbar");
			xmlOut.WriteAttributeString("Name", toolBar.BarName);
			xmlOut.WriteAttributeString("Custom", toolBar.OptionsBar.AllowDelete.ToString());
			if (!toolBar.OptionsBar.AllowDelete && !toolBar.IsMainMenu)
			{
				xmlOut.WriteAttributeString("Visibility", ((int)ServiceManager.CommandBars[toolBar.BarName].Visibility).ToString(CultureInfo.InvariantCulture));
			}
			xmlOut.WriteAttributeString("Visible", toolBar.Visible.ToString());
			xmlOut.WriteStartElement("Dock");
			xmlOut.WriteAttributeString("CanDockStyle", toolBar.CanDockStyle.ToString());
			xmlOut.WriteAttributeString("Col", toolBar.DockCol.ToString());
			xmlOut.WriteAttributeString("Row", toolBar.DockRow.ToString());
			xmlOut.WriteAttributeString("Offset", toolBar.Offset.ToString());
			xmlOut.WriteAttributeString("DockStyle", toolBar.DockStyle.ToString());
			xmlOut.WriteEndElement();
			xmlOut.WriteStartElement("FloatProperties");
			xmlOut.WriteAttributeString("IsFloating", toolBar.IsFloating.ToString());
			xmlOut.WriteStartElement("FloatLocation");
			xmlOut.WriteAttributeString("X", toolBar.FloatLocation.X.ToString());
			xmlOut.WriteAttributeString("Y", toolBar.FloatLocation.Y.ToString());
			xmlOut.WriteEndElement();
			xmlOut.WriteStartElement("FloatSize");
			xmlOut.WriteAttributeString("Width", toolBar.FloatSize.Width.ToString());
			xmlOut.WriteAttributeString("Height", toolBar.FloatSize.Height.ToString());
			xmlOut.WriteEndElement();
			xmlOut.WriteEndElement();
			xmlOut.WriteStartElement("Indent");
			xmlOut.WriteAttributeString("HorzIndent", toolBar.BarItemHorzIndent.ToString());
			xmlOut.WriteAttributeString("VertIndent", toolBar.BarItemVertIndent.ToString());
			xmlOut.WriteEndElement();
			// Commands are saved only for a bar that is not the main menu and whose links were
			// customized or include hidden ones; otherwise the loader leaves its links as they
			// are.
			if (!toolBar.IsMainMenu)
			{
				if (toolBar.IsCustomizedByUser || toolBar.VisibleLinks.Count != toolBar.ItemLinks.Count)
				{
					xmlOut.WriteStartElement("Commands");
					xmlOut.WriteAttributeString("Count", toolBar.LinksPersistInfo.Count.ToString());
					foreach (LinkPersistInfo item in toolBar.LinksPersistInfo)
					{
						xmlOut.WriteStartElement("Command");
						xmlOut.WriteAttributeString("Name", item.Item.Name);
						xmlOut.WriteAttributeString("BeginGroup", item.Link.BeginGroup.ToString());
						xmlOut.WriteAttributeString("Width", item.Link.UserWidth.ToString());
						xmlOut.WriteAttributeString("UserCaption", item.Link.UserCaption);
						xmlOut.WriteAttributeString("UserPaintStyle", item.Link.UserPaintStyle.ToString());
						xmlOut.WriteAttributeString("Visible", item.Link.Visible.ToString());
						xmlOut.WriteEndElement();
					}
					xmlOut.WriteEndElement();
				}
			}
			xmlOut.WriteEndElement();
		}

		/// <summary>
		/// Loads a layout embedded as a manifest resource, without a bar manager, so toolbars in it
		/// are skipped and the active window is not restored. Missing arguments or a missing
		/// resource give false. A load that stops early also gives false, since any exception
		/// inside is traced and shows only in the stage count. When the current mode is Debug, the
		/// debug arrangement is applied after the default one has loaded.
		/// </summary>
		[SuppressMessage("Microsoft.Design", "CA1502:AvoidExcessiveComplexity")]
		[SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
		public static bool LoadLayout(Assembly resourceAssembly, string resourceName)
		{
			if (resourceAssembly == null || string.IsNullOrEmpty(resourceName))
			{
				return false;
			}
			var windowService = ServiceManager.Windows as IStudioWindowService;
			windowService.BeginLayout();
			try
			{
				Stream stream = resourceAssembly.GetManifestResourceStream(resourceName);
				if (stream == null)
				{
					return false;
				}
				// Stages counted here: root read 1, toolbar section skipped 2, Contexts section
				// skipped 3, default fragment 4, debug fragment 5, default restored 6.
				int loadedElements = LoadLayoutFromStream((DockManager)windowService.DockingManager, null, stream, false, -1);
				stream.Close();
				// Without a bar manager a full load reaches 6 stages.
				if (loadedElements < 6)
				{
					return false;
				}
				if (currentLayout == WindowsLayout.Debug)
				{
					SetWindowLayout(currentLayout);
				}
			}
			finally
			{
				// EndLayout runs even when the resource is missing and false is returned early.
				windowService.EndLayout();
			}
			return true;
		}

		/// <summary>
		/// Loads the layout file with the bar manager, so toolbars and the active window are
		/// restored too. With a bar manager the toolbar section counts as a single stage, so a full
		/// load reaches 5: root 1, toolbars 2, default fragment 3, debug fragment 4, default
		/// restored 5. A missing file, a failure to open it or a load that stops early returns
		/// false.
		/// </summary>
		[SuppressMessage("Microsoft.Design", "CA1502:AvoidExcessiveComplexity")]
		[SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
		public static bool LoadLayout(int appCode)
		{
			if (!File.Exists(LayoutFilePath))
			{
				return false;
			}

			DockManager dockingManager = (DockManager)(ServiceManager.GetService(typeof(IWindowService)) as IStudioWindowService).DockingManager;
			BarManager barManager = (BarManager)((IMainForm)(ServiceManager.GetService(typeof(IMainForm)))).BarManager;
			int loadedElements = -1;
			FileStream stream = null;
			try
			{
				stream = new FileStream(LayoutFilePath, FileMode.Open, FileAccess.Read, FileShare.Read);
				loadedElements = LoadLayoutFromStream(dockingManager, barManager, stream, true, appCode);
			}
			catch (Exception ex)
			{
				ServiceManager.TraceException(null, ex);
			}
			finally
			{
				if (stream != null)
				{
					stream.Close();
				}
			}
			return loadedElements >= 5;
		}

		/// <summary>
		/// Parses a Config document and returns how many stages completed. Every exception is
		/// traced and the count reached so far is returned, so callers judge success by the number.
		/// A version mismatch throws from CheckLayoutVersion before any stage counts, so the skip
		/// branch below serves the case with no bar manager.
		/// </summary>
		[SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope")]
		private static int LoadLayoutFromStream(DockManager dockingManager, BarManager barManager, Stream stream, bool setActiveWindow, int appCode)
		{
			int number = 0;
			loadingCount++;
			try
			{
				// Whitespace is ignored at first so MoveToContent and Read land directly on
				// elements; a null resolver means no external resources are fetched.
				var xmlIn = new XmlTextReader(stream)
				{
					WhitespaceHandling = WhitespaceHandling.None,
					XmlResolver = null
				};
				xmlIn.MoveToContent();
				if (xmlIn.Name != "Config")
				{
					throw new ArgumentException("First Root element must be 'Config'");
				}
				var layoutFormatVersion = xmlIn.GetAttribute("FormatVersion");
				CheckLayoutVersion(layoutFormatVersion);
				// -1 disables the check; a file with no AppCode attribute is accepted for any
				// code.
				if (appCode != -1)
				{
					var attribute = xmlIn.GetAttribute("AppCode");
					if (!string.IsNullOrEmpty(attribute) && attribute != appCode.ToString())
					{
						throw new Exception("The layout stream was saved for another application.");
					}
				}
				xmlIn.Read();
				number++;
				if (barManager != null && layoutFormatVersion == formatVersion)
				{
					LoadToolBarsFromXml(barManager, xmlIn, true);
					number++;
				}
				else
				{
					if (xmlIn.Name == "ToolbarConfig")
					{
						// Skip moves past the whole element, so the Contexts test sees the next
						// sibling.
						xmlIn.Skip();
					}
					number++;
					if (xmlIn.Name == "Contexts")
					{
						xmlIn.Skip();
					}
					number++;
				}
				// Whitespace is kept from here on so that, after ReadOuterXml leaves the reader on
				// the newline written between the two fragments, the Read below steps onto the
				// debug element rather than past it.
				xmlIn.WhitespaceHandling = WhitespaceHandling.All;
				// A Config end element here means the file holds no docking fragments; the stage
				// still counts and the current stream is kept.
				if (!(xmlIn.Name == "Config" && xmlIn.NodeType == XmlNodeType.EndElement))
				{
					// The new stream is built before the old one is closed, so a malformed
					// fragment leaves the previous arrangement in place.
					Stream newDefaultLayout = GetDefaultStream(xmlIn, stream);
					if (defaultLayout != null)
					{
						defaultLayout.Close();
					}
					defaultLayout = newDefaultLayout;
					xmlIn.Read();
				}
				number++;
				if (!(xmlIn.Name == "Config" && xmlIn.NodeType == XmlNodeType.EndElement))
				{
					Stream newDebugLayout = GetDebugStream(xmlIn, stream);
					if (debugLayout != null)
					{
						debugLayout.Close();
					}
					debugLayout = newDebugLayout;
				}
				number++;
				xmlIn.Close();
				// Only the default arrangement is applied; the debug one waits in its stream for a
				// switch to Debug or for the follow-up in LoadLayout.
				LoadDockingConfigFromStream(dockingManager, defaultLayout, setActiveWindow);
				number++;
			}
			catch (Exception exception)
			{
				ServiceManager.TraceException(null, exception);
			}
			finally
			{
				loadingCount--;
			}
			return number;
		}
		/// <summary>
		/// Rewinds before reading because the stream may arrive positioned at its end after being
		/// filled.
		/// </summary>
		private static void LoadDockingConfigFromStream(DockManager dockingManager, Stream stream, bool setActiveWindow)
		{
			stream.Flush();
			stream.Position = 0L;
			var xmlIn = new XmlTextReader(stream)
			{
				WhitespaceHandling = WhitespaceHandling.None,
				XmlResolver = null
			};
			LoadDockingConfigFromXml(dockingManager, xmlIn, setActiveWindow);
		}
		/// <summary>
		/// Copies the element under the reader, its own tags included, into a new UTF-8 memory
		/// stream and moves the reader past it. The returned stream is left at its end, and its
		/// readers rewind first. The writer is not disposed because that would close the returned
		/// stream.
		/// </summary>
		[SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope")]
		private static Stream GetAnyStream(XmlReader xmlIn, Stream stream, string elementName)
		{
			if (xmlIn.Name != elementName)
			{
				throw new ArgumentException("The node must be " + elementName);
			}
			var streamLayout = new MemoryStream();
			var layout = xmlIn.ReadOuterXml();
			var streamWriter = new StreamWriter(streamLayout, System.Text.Encoding.UTF8);
			streamWriter.Write(layout);
			streamWriter.Flush();
			return streamLayout;
		}
		private static Stream GetDefaultStream(XmlReader xmlIn, Stream stream)
		{
			return GetAnyStream(xmlIn, stream, NodeNames[WindowsLayout.Default].ToString());
		}
		private static Stream GetDebugStream(XmlReader xmlIn, Stream stream)
		{
			return GetAnyStream(xmlIn, stream, NodeNames[WindowsLayout.Debug].ToString());
		}
		/// <summary>
		/// Lazily creates an empty stream for SetWindowLayout; an empty debug stream means no debug
		/// arrangement has been saved yet.
		/// </summary>
		private static Stream GetDefaultStream()
		{
			if (defaultLayout == null)
			{
				defaultLayout = new MemoryStream();
			}
			return defaultLayout;
		}
		private static Stream GetDebugStream()
		{
			if (debugLayout == null)
			{
				debugLayout = new MemoryStream();
			}
			return debugLayout;
		}
		/// <summary>
		/// Applies one docking fragment in its saved order. Every panel is hidden first; the
		/// WindowsVisibility entries then set each known tool window's visibility and auto-hide
		/// state; the remaining element goes to the dock manager; last, the saved active window is
		/// activated when requested. An empty fragment element returns before anything is hidden.
		/// </summary>
		[SuppressMessage("Microsoft.Design", "CA1502:AvoidExcessiveComplexity")]
		[SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
		[SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope")]
		private static void LoadDockingConfigFromXml(DockManager dockingManager, XmlTextReader xmlIn, bool setActiveWindow)
		{
			loadingCount++;
			try
			{
				xmlIn.MoveToContent();
				if (xmlIn.IsEmptyElement)
				{
					return;
				}
				if (xmlIn.Name != NodeNames[WindowsLayout.Default].ToString() && xmlIn.Name != NodeNames[WindowsLayout.Debug].ToString())
				{
					throw new ArgumentException("'DockingConfig' expected. Got " + xmlIn.Name);
				}
				CheckLayoutVersion(xmlIn.GetAttribute("FormatVersion"));
				// Hiding every panel first means a panel missing from the saved arrangement stays
				// hidden; the loop walks a copy of the panel list.
				foreach (Control item in new ArrayList(dockingManager.Panels))
				{
					((DockPanel)item).Visibility = DockVisibility.Hidden;
				}
				var studioWindowService = (IStudioWindowService)ServiceManager.Windows;
				string activeContent = xmlIn.GetAttribute("ActiveContent");
				if (!xmlIn.IsEmptyElement)
				{
					if (!xmlIn.Read())
					{
						throw new ArgumentException("An element was expected but could not be read in");
					}
					var toolWindows = new List<IStudioToolWindow>();
					if (!xmlIn.EOF && xmlIn.Name == "WindowsVisibility")
					{
						// Runs until the WindowsVisibility end element, whose following Read puts
						// the reader on the dock manager's layout element. Unknown window ids are
						// ignored, while a missing or malformed Id makes the Guid constructor
						// throw.
						do
						{
							if (xmlIn.NodeType == XmlNodeType.EndElement && xmlIn.Name == "WindowsVisibility")
							{
								if (xmlIn.Read())
								{
									break;
								}
								throw new ArgumentException("An element was expected but could not be read in");
							}
							if (xmlIn.Name == "ToolWindow")
							{
								string attr = xmlIn.GetAttribute("Id");
								var toolWindow = studioWindowService.FindToolWindow(new Guid(attr)) as StudioToolWindow;
								if (toolWindow != null)
								{
									string attr2 = xmlIn.GetAttribute("Visibility");
									if (!string.IsNullOrEmpty(attr2))
									{
										toolWindow.Visibility = (WindowVisibility)WindowVisibilityTypeConverter.ConvertFromInvariantString(attr2);
									}
									string attr3 = xmlIn.GetAttribute("AutoHides");
									// Auto-hide windows are only collected here and switched on
									// after the dock manager has restored its layout below; every
									// other listed window has auto-hide cleared now.
									if (!string.IsNullOrEmpty(attr3) && Convert.ToBoolean(attr3))
									{
										toolWindows.Add(toolWindow);
									}
									else
									{
										toolWindow.AutoHides = false;
									}
								}
							}
							xmlIn.Read();
						}
						while (!xmlIn.EOF);
					}
					// ReadOuterXml takes the dock manager's element as SaveLayoutToStream wrote
					// it; it is buffered because the dock manager restores from a stream.
					var body = xmlIn.ReadOuterXml();
					using (var memoryStream = new MemoryStream())
					{
						using (var streamWriter = new StreamWriter(memoryStream, System.Text.Encoding.UTF8))
						{
							streamWriter.Write(body);
							streamWriter.Flush();
							memoryStream.Seek(0L, SeekOrigin.Begin);
							dockingManager.BeginUpdate();
							dockingManager.BeginInit();
							dockingManager.RestoreLayoutFromStream(memoryStream);
							dockingManager.EndInit();
							dockingManager.EndUpdate();
						}
					}
					((CustomDockManager)dockingManager).UpdateInvisibleCollection();
					foreach (var toolWindow in toolWindows)
					{
						((StudioToolWindow)toolWindow).AutoHides = true;
					}
				}
				bool windowActivated = false;
				// Example: ActiveContent names a docked window, which is activated. If it names an
				// auto-hide window, or no window matches, nothing is activated, ActiveWindow is
				// cleared and the property browser refreshes its selection. When the named window
				// is the property browser, its selection is cleared first.
				if (setActiveWindow)
				{
					if (!string.IsNullOrEmpty(activeContent))
					{
						foreach (var window in studioWindowService)
						{
							var toolWindow = window as IStudioToolWindow;
							if (toolWindow == null || toolWindow.UniqueName != activeContent)
							{
								continue;
							}
							if (toolWindow.Id == ShellToolWindows.PropertyBrowser)
							{
								var propertyBrowserService = ServiceManager.TryGetService<IPropertyBrowserService>();
								if (propertyBrowserService != null)
								{
									propertyBrowserService.ClearSelectedObject();
								}
							}
							if (toolWindow.AutoHides)
							{
								break;
							}
							toolWindow.Activate();
							windowActivated = true;
							break;
						}
					}
					if (!windowActivated)
					{
						studioWindowService.ActiveWindow = null;
						var propertyBrowserService = ServiceManager.TryGetService<IPropertyBrowserService>();
						if (propertyBrowserService != null)
						{
							propertyBrowserService.UpdateSelectedObject(false);
						}
					}
				}
			}
			finally
			{
				loadingCount--;
			}
		}
		/// <summary>
		/// Reads the ToolbarConfig written by SaveToolBarsToXml: optional Options, then Toolbar
		/// elements until the section's end or any other element. Bars are matched by name. An
		/// unknown bar is created only when createToolBars is set and it is marked Custom;
		/// otherwise its element is skipped. When any custom bar was met, the bar collection is
		/// re-sorted by ToString, even if reading failed part way.
		/// </summary>
		[SuppressMessage("Microsoft.Design", "CA1502:AvoidExcessiveComplexity")]
		[SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
		private static void LoadToolBarsFromXml(BarManager barManager, XmlTextReader xmlIn, bool createToolBars)
		{
			if (xmlIn.Name != "ToolbarConfig")
			{
				throw new ArgumentException("Second subitem of the Root must be 'ToolbarConfig'");
			}
			if (!xmlIn.IsEmptyElement)
			{
				bool readOptions = false;
				if (!xmlIn.Read())
				{
					throw new ArgumentException("Could not read in next expected node");
				}
				if (xmlIn.Name == "Options")
				{
					readOptions = true;
					barManager.MenuAnimationType = (AnimationType)Enum.Parse(typeof(AnimationType), xmlIn.GetAttribute("MenuAnimationType"));
					barManager.ShowFullMenus = Convert.ToBoolean(xmlIn.GetAttribute("ShowFullMenus"));
					barManager.ShowFullMenusAfterDelay = Convert.ToBoolean(xmlIn.GetAttribute("ShowFullMenusAfterDelay"));
					barManager.LargeIcons = Convert.ToBoolean(xmlIn.GetAttribute("LargeIcons"));
					barManager.ShowScreenTipsInToolbars = Convert.ToBoolean(xmlIn.GetAttribute("ShowScreenTipsInToolbars"));
					barManager.ShowShortcutInScreenTips = Convert.ToBoolean(xmlIn.GetAttribute("ShowShortcutInScreenTips"));
				}
				bool lastBarCustom = false;
				bool lastBarSkipped = false;
				try
				{
					do
					{
						// The Read moves off the node the previous pass stopped on; after a Skip
						// the reader already sits on the next sibling, so that one Read is
						// suppressed.
						if (readOptions && !lastBarSkipped && !xmlIn.Read())
						{
							throw new ArgumentException("An element was expected but could not be read in");
						}
						lastBarSkipped = false;
						if (xmlIn.NodeType == XmlNodeType.EndElement && xmlIn.Name == "ToolbarConfig")
						{
							break;
						}
						if (xmlIn.Name != "Toolbar")
						{
							break;
						}
						string barName = xmlIn.GetAttribute("Name");
						var bar = barManager.Bars[barName];
						if (bar == null)
						{
							if (createToolBars && Convert.ToBoolean(xmlIn.GetAttribute("Custom")))
							{
								// The new bar is fetched by the index Add returns; AllowDelete
								// marks it custom so it is saved as such next time.
								bar = barManager.Bars[barManager.Bars.Add(new Bar(barManager, barName))];
								bar.OptionsBar.AllowDelete = true;
							}
							else
							{
								xmlIn.Skip();
								lastBarSkipped = true;
								continue;
							}
						}
						else
						{
							bar.OptionsBar.AllowDelete = Convert.ToBoolean(xmlIn.GetAttribute("Custom"));
						}
						lastBarCustom |= bar.OptionsBar.AllowDelete;
						// Renaming is allowed exactly for the deletable, that is custom, bars.
						bar.OptionsBar.AllowRename = bar.OptionsBar.AllowDelete;
						if (!bar.OptionsBar.AllowDelete && !bar.IsMainMenu)
						{
							ServiceManager.CommandBars[bar.BarName].Visibility = (Visibility)Convert.ToInt32(xmlIn.GetAttribute("Visibility"), CultureInfo.InvariantCulture);
						}
						// Visible is read now because it is an attribute of the Toolbar element
						// the reader is about to leave.
						bool visible = Convert.ToBoolean(xmlIn.GetAttribute("Visible"));
						if (!xmlIn.Read())
						{
							throw new ArgumentException("Could not read in next expected node");
						}
						bar.CanDockStyle = (BarCanDockStyle)Enum.Parse(typeof(BarCanDockStyle), xmlIn.GetAttribute("CanDockStyle"));
						bar.DockCol = Convert.ToInt32(xmlIn.GetAttribute("Col"), CultureInfo.InvariantCulture);
						bar.DockRow = Convert.ToInt32(xmlIn.GetAttribute("Row"), CultureInfo.InvariantCulture);
						bar.Offset = Convert.ToInt32(xmlIn.GetAttribute("Offset"), CultureInfo.InvariantCulture);
						bar.DockStyle = (BarDockStyle)Enum.Parse(typeof(BarDockStyle), xmlIn.GetAttribute("DockStyle"));
						// Visible is assigned only when it changes; otherwise ApplyDockRowCol is
						// called to apply the dock position just assigned.
						if (bar.Visible != visible)
						{
							bar.Visible = visible;
						}
						else
						{
							bar.ApplyDockRowCol();
						}
						// Reader path through one toolbar: Dock, FloatProperties, FloatLocation,
						// FloatSize, the FloatProperties end (the unchecked Read below), Indent,
						// then Commands or the Toolbar end.
						if (!xmlIn.Read())
						{
							throw new ArgumentException("Could not read in next expected node");
						}
						if (!xmlIn.Read())
						{
							throw new ArgumentException("Could not read in next expected node");
						}
						bar.FloatLocation = new Point(Convert.ToInt32(xmlIn.GetAttribute("X"), CultureInfo.InvariantCulture), Convert.ToInt32(xmlIn.GetAttribute("Y"), CultureInfo.InvariantCulture));
						if (!xmlIn.Read())
						{
							throw new ArgumentException("Could not read in next expected node");
						}
						bar.FloatSize = new Size(Convert.ToInt32(xmlIn.GetAttribute("Width"), CultureInfo.InvariantCulture), Convert.ToInt32(xmlIn.GetAttribute("Height"), CultureInfo.InvariantCulture));
						xmlIn.Read();
						if (!xmlIn.Read())
						{
							throw new ArgumentException("Could not read in next expected node");
						}
						bar.BarItemHorzIndent = Convert.ToInt32(xmlIn.GetAttribute("HorzIndent"), CultureInfo.InvariantCulture);
						bar.BarItemVertIndent = Convert.ToInt32(xmlIn.GetAttribute("VertIndent"), CultureInfo.InvariantCulture);
						if (!xmlIn.Read())
						{
							throw new ArgumentException("Could not read in next expected node");
						}
						// LoadToolBarCommandFromXml leaves the reader on the Commands end element,
						// or on the Commands element itself when it is empty, so one more Read
						// reaches the Toolbar end.
						if (!bar.IsMainMenu && xmlIn.Name == "Commands")
						{
							LoadToolBarCommandFromXml(bar, xmlIn);
							if (!xmlIn.Read())
							{
								throw new ArgumentException("Could not read in next expected node");
							}
						}
						if (xmlIn.NodeType != XmlNodeType.EndElement)
						{
							throw new ArgumentException("EndElement expected but not found");
						}
					}
					while (!xmlIn.EOF);
					xmlIn.ReadEndElement();
				}
				finally
				{
					if (lastBarCustom)
					{
						barManager.Bars.Sort(new ObjectToStringComparer());
					}
				}
			}
		}
		/// <summary>
		/// Makes the bar's links match the saved Commands list, in order. Count is tested only for
		/// zero, which removes every link; otherwise the Command elements themselves decide the
		/// list.
		/// </summary>
		private static void LoadToolBarCommandFromXml(Bar toolBar, XmlTextReader xmlIn)
		{
			if (Convert.ToInt32(xmlIn.GetAttribute("Count")) == 0)
			{
				while (toolBar.LinksPersistInfo.Count > 0)
				{
					var linkPersistInfo = toolBar.LinksPersistInfo[0];
					toolBar.LinksPersistInfo.Remove(linkPersistInfo);
					toolBar.ItemLinks.Remove(linkPersistInfo.Link);
				}
				return;
			}
			var commands = new List<Tuple<string, bool, int, string, BarItemPaintStyle, bool>>();
			do
			{
				if (!xmlIn.Read())
				{
					throw new ArgumentException("An element was expected but could not be read in");
				}
				if (xmlIn.NodeType == XmlNodeType.EndElement && xmlIn.Name == "Commands")
				{
					break;
				}
				if (xmlIn.Name == "Command")
				{
					commands.Add(Tuple.Create<string, bool, int, string, BarItemPaintStyle, bool>(xmlIn.GetAttribute("Name"), Convert.ToBoolean(xmlIn.GetAttribute("BeginGroup")), 
						Convert.ToInt32(xmlIn.GetAttribute("Width")), xmlIn.GetAttribute("UserCaption"),
						(BarItemPaintStyle)Enum.Parse(typeof(BarItemPaintStyle), xmlIn.GetAttribute("UserPaintStyle")),
						Convert.ToBoolean(xmlIn.GetAttribute("Visible"))));
				}
			}
			while (!xmlIn.EOF);
			// Reconciles by position. Example: links A,B,C and saved C,A. At i=0, C is found at
			// index 2 and moved to 0, giving C,A,B; at i=1, A is already at 1; the trailing loop
			// then drops B. A saved name with no existing link gets a new link, to the manager's
			// item of that name, inserted at i. The search starts at i so links already placed are
			// not matched again.
			for (int i = 0; i < commands.Count; i++)
			{
				LinkPersistInfo linkPersistInfo = null;
				int index;
				for (index = i; index < toolBar.LinksPersistInfo.Count; index++)
				{
					if (commands[i].Item1 == toolBar.LinksPersistInfo[index].Item.Name)
					{
						linkPersistInfo = toolBar.LinksPersistInfo[index];
						break;
					}
				}
				if (linkPersistInfo != null)
				{
					if (i != index)
					{
						toolBar.LinksPersistInfo.RemoveAt(index);
						toolBar.LinksPersistInfo.Insert(i, linkPersistInfo);
					}
					linkPersistInfo.Link.BeginGroup = commands[i].Item2;
					linkPersistInfo.Link.UserWidth = commands[i].Item3;
					linkPersistInfo.Link.UserCaption = commands[i].Item4;
					linkPersistInfo.Link.UserPaintStyle = commands[i].Item5;
					linkPersistInfo.Link.Visible = commands[i].Item6;
					continue;
				}
				var barItem = toolBar.Manager.Items[commands[i].Item1];
				var barItemLink = toolBar.ItemLinks.Insert(i, barItem);
				barItemLink.BeginGroup = commands[i].Item2;
				barItemLink.UserWidth = commands[i].Item3;
				barItemLink.UserCaption = commands[i].Item4;
				barItemLink.UserPaintStyle = commands[i].Item5;
				barItemLink.Visible = commands[i].Item6;
			}
			while (toolBar.LinksPersistInfo.Count > commands.Count)
			{
				LinkPersistInfo linkPersistInfo = toolBar.LinksPersistInfo[commands.Count];
				toolBar.LinksPersistInfo.Remove(linkPersistInfo);
				toolBar.ItemLinks.Remove(linkPersistInfo.Link);
			}
		}
		/// <summary>
		/// Throws unless the version string compares equal to the current one; string.Compare
		/// orders null before any string, so a missing FormatVersion is reported as the old format.
		/// </summary>
		[SuppressMessage("Microsoft.Design", "CA1305:SpecifyIFormatProvider", MessageId = "System.String.Format(System.String,System.Object)")]
		private static void CheckLayoutVersion(string version)
		{
			int comparison = string.Compare(version, formatVersion);
			if (comparison < 0)
			{
				throw new Exception("Layout was saved in the old format. Default configuration was loaded now.");
			}
			if (comparison > 0)
			{
				throw new Exception("Layout was saved in the new format. Default configuration was loaded now.");
			}
		}
	}
}
