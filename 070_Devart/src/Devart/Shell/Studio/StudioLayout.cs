/*
 * Saves and restores the studio's window arrangement: toolbar state from the bar manager and the
 * docking state for two window layouts, default and debug, kept together in one XML file in the
 * user config directory. Between saves, the docking state of each layout lives in its own
 * in-memory XML stream. Switching layouts saves the live docking into the stream of the layout
 * being left and restores the other one. SaveConfiguration writes a Config root holding
 * ToolbarConfig, then the default and the debug docking elements. RestoreDefaultConfiguration
 * reads them back in that order, copies the two docking elements into the streams and applies the
 * default one. A nesting counter marks a restore in progress and blocks saving while it runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Globalization;
using System.Drawing;

using Devart.Common;
using Devart.Shell;
using Devart.Shell.Common;
using Devart.Shell.Studio;

using System.ComponentModel.Design;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Docking;
using Devart.Shell.Common.Comparer;

namespace Devart.Shell.Studio
{
	/// <summary>
	/// All state is held in static fields, so every caller in the process shares the same two
	/// layout streams, load counter and current layout.
	/// </summary>
	internal static class StudioLayout
	{
		/// <summary>
		/// Written as FormatVersion on Config and on each docking element, and compared by
		/// CheckFormatVersion on load; a file whose value does not compare equal is rejected as a
		/// whole.
		/// </summary>
		static string sFormatVersion = "3.2";

		/// <summary>
		/// Each WindowsLayout gets the element name of its docking section; these names are written
		/// as element names and are also the only names accepted when reading, so existing files
		/// depend on them.
		/// </summary>
		static StudioLayout()
		{
			sLayoutConfigNamesAndKeys.Add(WindowsLayout.Default, "DefaultDockingConfig");
			sLayoutConfigNamesAndKeys.Add(WindowsLayout.Debug, "DebugDockingConfig");
		}

        /// <summary>
        /// A null counter means no RestoreLayoutFromStream call has run yet, which counts as not
        /// loading.
        /// </summary>
        public static bool IsLoading
        {
            get
            {

                return (sLoadingCount != null && sLoadingCount.Value != 0);
            }
        }

        /// <summary>
        /// Assigning the current value does nothing. Otherwise UpdateLayout runs while sLayout
        /// still holds the old layout, and the field changes only if UpdateLayout returns without
        /// throwing.
        /// </summary>
        public static WindowsLayout Layout
        {
            get
            {
                return sLayout;
            }
            set
            {
                if (value == sLayout)
                    return;

                UpdateLayout(value);

                sLayout = value;
            }
        }

        /// <summary>
        /// Backing field for FileName, filled on first access and reused afterwards.
        /// </summary>
        static string LayoutConfigStreams_filName;
		static string FileName
		{
			get
			{
                // The path is resolved once, as Layout.xml in the shell's user config directory.
                if (LayoutConfigStreams_filName == null)
                    LayoutConfigStreams_filName = Path.Combine(
                        ServiceManager.Shell.GetDirectory(ShellDirectoryType.UserConfig), "Layout.xml");

                return LayoutConfigStreams_filName;
			}
		}

        /// <summary>
        /// The converter is used with invariant strings on both save and restore, so the visibility
        /// text in the file does not depend on the current culture.
        /// </summary>
        static TypeConverter VisibilityConverter
        {
            get
            {
                // Fetched lazily and cached in s_vt.
                if (s_vt == null)
                    s_vt = TypeDescriptor.GetConverter(typeof(WindowVisibility));

                return s_vt;
            }
        }

        /// <summary>
        /// Holds one complete docking element (named DefaultDockingConfig) as UTF-8 XML. Loading
        /// replaces it, saving or switching away from the default layout rewrites it, and it is
        /// created empty on demand.
        /// </summary>
        static Stream sDefaultLayout;
        /// <summary>
        /// Same as sDefaultLayout, for the element named DebugDockingConfig.
        /// </summary>
        static Stream sDebugLayout;

        /// <summary>
        /// Depth of nested restore calls. It stays null until the first RestoreLayoutFromStream
        /// call, and SaveConfiguration refuses to write while it is null, so nothing is saved
        /// before a load has been attempted.
        /// </summary>
        static int? sLoadingCount;

		/// <summary>
		/// Lookup from WindowsLayout to its element name; callers index it and call ToString, so
		/// both keys must exist.
		/// </summary>
		internal static Hashtable sLayoutConfigNamesAndKeys = new Hashtable();
        static TypeConverter s_vt;

        static WindowsLayout sLayout = WindowsLayout.Default;

        /// <summary>
        /// Saves the live docking state into the stream of the layout being left, then restores the
        /// target layout's stream. It does not compare the target with the current layout; the
        /// Layout setter makes sure they differ. Example: switching to Debug truncates the default
        /// stream, writes the current docking into it, and restores the debug stream only if that
        /// stream holds data.
        /// </summary>
        public static void UpdateLayout(WindowsLayout layout)
        {
            IStudioWindowService windows = ServiceManager.Windows as IStudioWindowService;
            DockManager manager = (DockManager)windows.DockingManager;
			// The focused native window is captured before panels are rebuilt and given focus
			// again in the finally block.
			System.IntPtr focus = UnsafeNativeMethods.GetFocus();

			// Paired with EndLayout in the finally block.
			windows.BeginLayout();

            Stream debugLayout = GetModifiedDebugLayout();
			// Under the Autotest feature an empty debug stream counts as a lost layout and aborts
			// the switch.
			if ((ServiceManager.Features.IsAvailable("Autotest"))
				&& (debugLayout.Length == 0))
				throw new InvalidOperationException("debug layout lost");

            // This is created empty on demand if no layout was ever loaded from file or resource.
            Stream defaultLayout = GetModifiedDefaultLayout();

            try
            {
                if (layout == WindowsLayout.Default)
                {
                    // Truncating first matters because the save writes from position zero; a
                    // shorter new layout would otherwise leave the tail of the old XML behind.
                    debugLayout.SetLength(0);
                    SaveDockingConfigToStream(manager, debugLayout,
                        sLayoutConfigNamesAndKeys[WindowsLayout.Debug].ToString());

                    // The freshly written debug stream must hold data under Autotest.
                    if ((ServiceManager.Features.IsAvailable("Autotest"))
                        && (debugLayout.Length == 0))
                        throw new InvalidOperationException("debug layout lost after SaveDockingConfigToStream");

					// fromOptions is false here, so the saved ActiveContent is not used to
					// activate a window.
					RestoreDockingConfigFromStream(manager, defaultLayout, false);
                }
                else
                {
                    // Truncated for the same reason as the debug stream above.
                    defaultLayout.SetLength(0);
                    SaveDockingConfigToStream(manager, defaultLayout,
                        sLayoutConfigNamesAndKeys[WindowsLayout.Default].ToString());
                    // A debug stream that was never saved or loaded is empty; in that case the
                    // current docking stays on screen unchanged.
                    if (debugLayout.Length != 0)
                        RestoreDockingConfigFromStream(manager, debugLayout, false);

                }
            }
            finally
            {
                windows.EndLayout();
                UnsafeNativeMethods.SetFocus(focus);
            }
        }

        /// <summary>
        /// Refreshes only the stream of the current layout from the live dock manager, with the
        /// given window as ActiveContent. It then copies both streams raw into the writer, default
        /// first and then debug, separated by a newline. The other layout's stream is written as
        /// last stored. This order and the newline are what RestoreLayoutFromStream expects when it
        /// cuts the two elements back out.
        /// </summary>
        public static void SaveToolWindowConfiguration(IToolWindow toolWindow, XmlWriter writer)
        {
            DockManager manager = (DockManager)((IStudioWindowService)ServiceManager.GetService<IWindowService>()).DockingManager;

            // Both streams must exist before either is read below.
            if (sDefaultLayout == null)
                sDefaultLayout = new MemoryStream();
            if (sDebugLayout == null)
                sDebugLayout = new MemoryStream();

            if (Layout == WindowsLayout.Default)
            {
                sDefaultLayout.SetLength(0);
                SaveDockingConfigToStream(manager, sDefaultLayout,
                    sLayoutConfigNamesAndKeys[WindowsLayout.Default].ToString(), toolWindow);
                // In the default branch the debug stream is not rewritten, so under Autotest it
                // must already hold a saved or loaded layout.
                if ((ServiceManager.Features.IsAvailable("Autotest"))
                    && (sDebugLayout.Length == 0))
                    throw new InvalidOperationException("debug layout lost");
            }
            else
            {
                sDebugLayout.SetLength(0);
                SaveDockingConfigToStream(manager, sDebugLayout,
                    sLayoutConfigNamesAndKeys[WindowsLayout.Debug].ToString(), toolWindow);
            }

            StreamReader wr = null;
            // Each stream is rewound because it may still be at its end from an earlier write or
            // copy.
            sDefaultLayout.Position = 0;
            // The readers are left undisposed; disposing a StreamReader closes its stream, which
            // here is a shared static layout stream.
            wr = new StreamReader(sDefaultLayout);

            writer.WriteRaw(wr.ReadToEnd());
            writer.WriteRaw(Environment.NewLine);

            sDebugLayout.Position = 0;
            wr = new StreamReader(sDebugLayout);
            writer.WriteRaw(wr.ReadToEnd());
        }

        /// <summary>
        /// Applies one docking element from the reader with fromOptions true. Any exception is
        /// traced and not rethrown, so a bad element leaves whatever state the partial restore
        /// reached.
        /// </summary>
        public static void RestoreToolWindowConfiguration(XmlTextReader tr)
        {
            DockManager manager = (DockManager)((IStudioWindowService)ServiceManager.GetService<IWindowService>()).DockingManager;
            try
            {
                RestoreDockingConfigFromReader(manager, tr, true);
            }
            catch (Exception ex)
            {
                ServiceManager.TraceException(null, ex);
            }
        }

        /// <summary>
        /// Writes the whole layout file. It is skipped until a restore has been attempted (counter
        /// null) and while one is running. appCode -1 leaves out the AppCode attribute. Errors are
        /// traced and not rethrown, so a failed write can leave a partial file.
        /// </summary>
        public static void SaveConfiguration(int appCode, IToolWindow activeToolWindow)
        {
            if (sLoadingCount == null || StudioLayout.IsLoading)
                return;

            IStudioWindowService ws = (IStudioWindowService)(((IWindowService)ServiceManager.GetService<IWindowService>()));
            ws.PrepareToSave();

            XmlTextWriter writer = null;
            try
            {
                // Save layout.
                if (File.Exists(StudioLayout.FileName))
                    if ((File.GetAttributes(StudioLayout.FileName) & FileAttributes.ReadOnly) != 0)
                        File.SetAttributes(StudioLayout.FileName, FileAttributes.Normal);
            }
            catch (Exception ex)
            {
                Tracer.WriteException(ex);
            }

            try
            {
                writer = new XmlTextWriter(StudioLayout.FileName, Encoding.UTF8);
                writer.Formatting = Formatting.Indented;
                writer.WriteStartDocument();
                writer.WriteComment(" Devart (www.devart.example), the User Interface Config File ");
                writer.WriteComment(" Modifying this generated file will probably render it invalid ");
                writer.WriteStartElement("Config");
                writer.WriteAttributeString("FormatVersion", sFormatVersion);

                // -1 means no application code; a file without AppCode is later accepted for any
                // code.
                if (appCode != -1)
                    writer.WriteAttributeString("AppCode", appCode.ToString());

                // SavedAt uses the current culture and is not read by any restore code in this
                // class.
                writer.WriteAttributeString("SavedAt", DateTime.Now.ToString());

                // The order is fixed: ToolbarConfig must be the first child, then the default and
                // debug docking elements, because RestoreLayoutFromStream reads them by position.
                SaveBarsConfiguration(writer);
                SaveToolWindowConfiguration(activeToolWindow, writer);

                writer.WriteEndElement();
                writer.WriteEndDocument();
            }
            catch (Exception ex)
            {
                Tracer.WriteException(ex);
            }
            finally
            {
                if (writer != null)
                    writer.Close();
            }
        }
        /// <summary>
        /// Writes the bar manager options, then one Toolbar element per bar. Bars docked at the top
        /// come first, row by row and left to right; the second pass adds the remaining bars in
        /// manager order and leaves out status bars and bars already written. Example: top rows
        /// [Main, Standard] and [Debug], Bars [Main, Standard, Status, Debug, Custom1] gives Main,
        /// Standard, Debug, Custom1.
        /// </summary>
        public static void SaveBarsConfiguration(XmlTextWriter writer)
        {
            BarManager manager = ((IMainForm)ServiceManager.GetService<IMainForm>()).Manager;

            writer.WriteStartElement("ToolbarConfig");

            // toolbar options
            writer.WriteStartElement("Options");
            writer.WriteAttributeString("MenuAnimationType", manager.MenuAnimationType.ToString());
            writer.WriteAttributeString("ShowFullMenus", manager.ShowFullMenus.ToString());
            writer.WriteAttributeString("ShowFullMenusAfterDelay", manager.ShowFullMenusAfterDelay.ToString());
            writer.WriteAttributeString("LargeIcons", manager.LargeIcons.ToString());
            writer.WriteAttributeString("ShowScreenTipsInToolbars", manager.ShowScreenTipsInToolbars.ToString());
            writer.WriteAttributeString("ShowShortcutInScreenTips", manager.ShowShortcutInScreenTips.ToString());
            writer.WriteEndElement();

            // Collects the bars written by the first pass so the second pass does not write them
            // again.
            ArrayList skip = new ArrayList();
            BarDockControl top = manager.DockControls[BarDockStyle.Top];
            for (int i = 0; i < top.Rows.Count; i++)
            {
                DevExpress.XtraBars.Helpers.Docking.DockRow row = top.Rows[i];
                for (int j = 0; j < row.Count; j++)
                {
                    Bar bar = row[j].Dockable as Bar;
                    if (bar != null)
                    {
                        SaveBarConfiguration(bar, writer);
                        skip.Add(bar);
                    }
                }
            }

            for (int i = 0; i < manager.Bars.Count; i++)
            {
                Bar bar = manager.Bars[i];
                if (bar.IsStatusBar || skip.Contains(bar))
                    continue;

                SaveBarConfiguration(bar, writer);
            }

            writer.WriteEndElement();
        }

		/// <summary>
		/// Reads the toolbar section from the main form's bar manager with fromOptions true; the
		/// reader must already sit on ToolbarConfig.
		/// </summary>
		public static void RestoreBarsConfiguration(XmlTextReader reader)
		{
			BarManager manager = ((IMainForm)ServiceManager.GetService<IMainForm>()).Manager;
			RestoreBarsConfiguration(manager, reader, true);
		}

        /// <summary>
        /// Loads a Config document from an embedded resource. No bar manager is passed, so the
        /// toolbar section is skipped, and no AppCode check is made. The result is false only for
        /// missing arguments or a missing resource; parse errors are traced inside
        /// RestoreLayoutFromStream and still give true. In the debug layout, UpdateLayout(Debug)
        /// then stores the freshly applied default docking in the default stream and shows the
        /// debug stream.
        /// </summary>
        public static bool RestoreLayoutFromResource(Assembly assembly, string resourceName)
        {
            if (assembly == null || string.IsNullOrEmpty(resourceName))
                return false;

            IStudioWindowService windows = ServiceManager.Windows as IStudioWindowService;
            windows.BeginLayout();
            try
            {
                Stream stream = assembly.GetManifestResourceStream(resourceName);
                if (stream == null)
                    return false;

                // fromOptions false: the resource's ActiveContent is not used to activate a
                // window.
                RestoreLayoutFromStream((DockManager)windows.DockingManager, null, stream, false, -1);
                // Under Autotest the resource must have supplied a debug docking element.
                if ((ServiceManager.Features.IsAvailable("Autotest"))
                    && (sDebugLayout.Length == 0))
                    throw new InvalidOperationException("debug layout lost");

                stream.Close();

                if (sLayout == WindowsLayout.Debug)
                    UpdateLayout(sLayout);
            }
            finally
            {
                windows.EndLayout();
            }

            return true;
        }

		/// <summary>
		/// Restores the user file into the dock and bar managers and reports success only when
		/// every stage finished. Trace for a valid file: the root checks count 1, the toolbar
		/// section 2, the default element 3, the debug element 4, and the final docking restore 5.
		/// A failure while applying docking stops at 4, giving false. A missing file or a failure
		/// to open it also gives false.
		/// </summary>
		public static bool RestoreDefaultConfiguration(int appCode)
        {
            if (!File.Exists(StudioLayout.FileName))
                return false;

            DockManager manager = (DockManager)((IStudioWindowService)((IWindowService)ServiceManager.GetService<IWindowService>())).DockingManager;
            BarManager barManager = ((IMainForm)ServiceManager.GetService<IMainForm>()).Manager;

            int configCount = -1;
			FileStream stream = null;
            try
            {
				// The file is opened for reading with read sharing.
				stream = new FileStream(FileName, FileMode.Open, FileAccess.Read, FileShare.Read);
                configCount = RestoreLayoutFromStream(manager, barManager, stream, true, appCode);
            }
			catch (Exception ex)
			{
				ServiceManager.TraceException(null, ex);
			}
			finally
			{
				if (stream != null)
					stream.Close();
			}

			if (configCount >= 5)
                return true;

            return false;
        }

        /// <summary>
        /// Parses a Config document: checks root name and format version, checks the application
        /// code, restores or skips the toolbar section, and copies the default and debug docking
        /// elements into new streams that replace the static ones. It then applies the default
        /// docking. The return value counts the stages reached. Exceptions are traced, not
        /// rethrown. The counter is raised for the whole call, so IsLoading is true and
        /// SaveConfiguration is blocked meanwhile.
        /// </summary>
        static int RestoreLayoutFromStream(DockManager manager, BarManager barManager, Stream configStream,
            bool fromOptions, int appCode)
        {
            int configCount = 0;

            // The first call moves the counter from null to 0, which is what later allows
            // SaveConfiguration to write.
            if (sLoadingCount == null)
                sLoadingCount = 0;
            sLoadingCount = sLoadingCount + 1;

            try
            {
                XmlTextReader configurationReader = new XmlTextReader(configStream);
                configurationReader.WhitespaceHandling = WhitespaceHandling.None;
                // With no resolver, the reader resolves no external entities or DTDs.
                configurationReader.XmlResolver = null;
                // Skips the declaration, comments and whitespace so the reader sits on the root
                // element.
                configurationReader.MoveToContent();

                if (configurationReader.Name != "Config")
                    throw new ArgumentException("First Root element must be 'Config'");

                string formatVersion = configurationReader.GetAttribute("FormatVersion");

                CheckFormatVersion(formatVersion);

                // Example: appCode 7 accepts AppCode "7" or a missing attribute, and rejects "8"
                // with an exception that ends the load at a count of 0.
                if (appCode != -1)
                {
                    string configAppCode = configurationReader.GetAttribute("AppCode");
                    if (!string.IsNullOrEmpty(configAppCode) && configAppCode != appCode.ToString())
					{
                        throw new System.Exception("The layout stream was saved for another application.");
                    }
                }

                // Steps into the first child, which must be ToolbarConfig when a bar manager is
                // given.
                configurationReader.Read();
                configCount++;

                // Without a bar manager (the resource case) the toolbar and Contexts sections are
                // skipped if present, and both stages still count.
                if (barManager != null && formatVersion == sFormatVersion)
                {
                    RestoreBarsConfiguration(barManager, configurationReader, true);
                    configCount++;
                }
                else
                {
                    if (configurationReader.Name == "ToolbarConfig") // reading of "Toolbars" ( <Toolbars> or <Toolbars/> )
                        configurationReader.Skip();
                    configCount++;
                    // same for "Contexts" - context menu support is out one
                    if (configurationReader.Name == "Contexts") // reading of "Contexts" ( <Contexts> or <Contexts/> )
                        configurationReader.Skip();
                    configCount++;
                }

                // From here whitespace nodes are reported. Copying the default element then leaves
                // the reader on the newline that SaveToolWindowConfiguration writes between the
                // two docking elements, and the Read below steps past it onto the debug element.
                configurationReader.WhitespaceHandling = WhitespaceHandling.All;

                // The branch is skipped only when the reader already sits on the Config end tag;
                // the stored stream is then left as it was.
                if (configurationReader.Name != "Config" || configurationReader.NodeType != XmlNodeType.EndElement) // <Config> or <Config/>
                {
                    Stream defaultStream = GetDefaultElementStream(configurationReader, configStream);
                    // The replaced stream is closed before the field takes the new one.
                    if (sDefaultLayout != null)
                        sDefaultLayout.Close();
                    sDefaultLayout = defaultStream;
                    configurationReader.Read();
                }
                configCount++;

                if (configurationReader.Name != "Config" || configurationReader.NodeType != XmlNodeType.EndElement) // <Config> or <Config/>
                {
                    Stream debugStream = GetDebugElementStream(configurationReader, configStream);
                    if (sDebugLayout != null)
                        sDebugLayout.Close();
                    sDebugLayout = debugStream;
                }
                configCount++;

                // Under Autotest a missing debug element is only logged here, not thrown.
                if (ServiceManager.Features.IsAvailable("Autotest"))
                {
                    if (sDebugLayout == null || sDebugLayout.Length == 0)
                    {
                        Tracer.WriteErrorLine("debug layout lost" + Environment.StackTrace);
                    }
                }

                configurationReader.Close();

                // Only the default docking is applied; the debug stream waits for a layout switch.
                // fromOptions is true for the user file and false for resources.
                RestoreDockingConfigFromStream(manager, sDefaultLayout, fromOptions);
                configCount++;
            }
            catch (Exception ex)
            {
				ServiceManager.TraceException(null, ex);
            }
            finally
            {
                sLoadingCount = sLoadingCount - 1;
            }
            return configCount;
        }

        /// <summary>
        /// Rewinds the shared stream and parses it from the start as a single docking element;
        /// whitespace nodes are ignored, so Read calls inside land on elements.
        /// </summary>
        static void RestoreDockingConfigFromStream(DockManager manager, Stream configStream, bool fromOptions)
        {
            configStream.Flush();
            configStream.Position = 0;

            XmlTextReader reader = new XmlTextReader(configStream);
			reader.WhitespaceHandling = WhitespaceHandling.None;

            RestoreDockingConfigFromReader(manager, reader, fromOptions);
        }

        /// <summary>
        /// The reader must sit on the named element. ReadOuterXml copies that element and moves the
        /// reader past it. The text is stored as UTF-8 in a new MemoryStream, which is returned
        /// positioned at its end; every reader of these streams rewinds first.
        /// </summary>
        static Stream GetElementStream(XmlReader reader, Stream stream, string elementName)
        {
            if (reader.Name != elementName)
                throw new ArgumentException("The node must be " + elementName);

            MemoryStream layout = new MemoryStream();
            string layoutString = reader.ReadOuterXml();
            // The writer is flushed and not disposed, since disposing it would also close the
            // returned MemoryStream.
            StreamWriter writer = new StreamWriter(layout, Encoding.UTF8);
            writer.Write(layoutString);
            writer.Flush();
            return layout;
        }

        static Stream GetDefaultElementStream(XmlReader reader, Stream stream)
        {
            return GetElementStream(reader, stream, sLayoutConfigNamesAndKeys[WindowsLayout.Default].ToString());
        }

        static Stream GetDebugElementStream(XmlReader reader, Stream stream)
        {
            return GetElementStream(reader, stream, sLayoutConfigNamesAndKeys[WindowsLayout.Debug].ToString());
        }

        /// <summary>
        /// Returns the shared object itself, so writes through the result change the stored default
        /// layout.
        /// </summary>
        static Stream GetModifiedDefaultLayout()
        {
            if (sDefaultLayout == null)
                sDefaultLayout = new MemoryStream();

            return sDefaultLayout;
        }

        /// <summary>
        /// Same as GetModifiedDefaultLayout, for the debug stream.
        /// </summary>
        static Stream GetModifiedDebugLayout()
        {
            if (sDebugLayout == null)
                sDebugLayout = new MemoryStream();

            return sDebugLayout;
        }

        /// <summary>
        /// Applies one docking element. An empty element leaves the current state unchanged. Either
        /// layout name is accepted whatever the current layout is. Otherwise every panel is hidden,
        /// and visibility and auto-hide are set for each listed tool window. The dock manager's own
        /// layout XML is then loaded, and auto-hide is re-enabled after it. With fromOptions, the
        /// window named by ActiveContent is activated or the active window is cleared.
        /// </summary>
        static void RestoreDockingConfigFromReader(DockManager manager, XmlTextReader reader, bool fromOptions)
        {
            sLoadingCount = sLoadingCount + 1;
            try
            {
                reader.MoveToContent();

                // Returns before any panel is hidden.
                if (reader.IsEmptyElement)
                    return;

                if (reader.Name != sLayoutConfigNamesAndKeys[WindowsLayout.Default].ToString() && reader.Name != sLayoutConfigNamesAndKeys[WindowsLayout.Debug].ToString())
                    throw new ArgumentException("'DockingConfig' expected. Got " + reader.Name);

                string formatVersion = reader.GetAttribute("FormatVersion");

                CheckFormatVersion(formatVersion);

                // Iterates over a copy, so changing panel visibility does not enumerate the live
                // Panels collection.
                foreach (DockPanel panel in new ArrayList(manager.Panels))
                    panel.Visibility = DockVisibility.Hidden;

                IStudioWindowService windows = (IStudioWindowService)ServiceManager.Windows;

                string activeContent = reader.GetAttribute("ActiveContent");

                if (!reader.IsEmptyElement)
                {
                    if (!reader.Read())
                        throw new ArgumentException("An element was expected but could not be read in");

                    // oszym contains all autohidden windows after restoring
                    List<IStudioToolWindow> oszym = new List<IStudioToolWindow>();

                    // WindowsVisibility is optional; without it the reader already sits on the
                    // dock manager's layout XML.
                    if (!reader.EOF && reader.Name == "WindowsVisibility")
                    {
                        do
                        {
                            // At the end tag, one more Read moves onto the sibling element that
                            // holds the dock manager's layout, which ReadOuterXml below takes.
                            if (reader.NodeType == XmlNodeType.EndElement && reader.Name == "WindowsVisibility")
                            {
                                if (!reader.Read())
                                    throw new ArgumentException("An element was expected but could not be read in");

                                break;
                            }

                            if (reader.Name == "ToolWindow")
                            {
                                string id = reader.GetAttribute("Id");
                                // The Id must be a GUID string, or the Guid constructor throws and
                                // the restore stops; ids with no matching tool window are ignored.
                                ToolWindow window = windows.FindToolWindow(new Guid(id)) as ToolWindow;
                                if (window != null)
                                {
                                    string visibility = reader.GetAttribute("Visibility");
                                    if (!string.IsNullOrEmpty(visibility))
                                    {
                                        window.Visibility = (WindowVisibility)VisibilityConverter.ConvertFromInvariantString(visibility);
                                    }

                                    string autoHides = reader.GetAttribute("AutoHides");
                                    // The attribute is written only when true, so a missing
                                    // attribute turns auto-hide off right away, while auto-hiding
                                    // windows are only collected here.
                                    if (!string.IsNullOrEmpty(autoHides) && Convert.ToBoolean(autoHides))
                                    {
                                        oszym.Add(window);
                                    }
                                    else
                                        window.AutoHides = false;
                                }
                            }

                            reader.Read();

                        } while (!reader.EOF);
                    }

                    // Takes the whole current element, which is the XML the dock manager wrote
                    // through SaveLayoutToStream in WriteDockingConfig.
                    string xmlConf = reader.ReadOuterXml();

                    using (MemoryStream layoutStream = new MemoryStream())
                    {
                        using (StreamWriter sw = new StreamWriter(layoutStream, Encoding.UTF8))
                        {
                            sw.Write(xmlConf);
                            sw.Flush();

                            // Rewound so the dock manager reads the XML from its start.
                            layoutStream.Seek(0, SeekOrigin.Begin);
                            manager.BeginUpdate();
                            manager.BeginInit();
                            manager.RestoreLayoutFromStream(layoutStream);
                            manager.EndInit();
                            manager.EndUpdate();
                        }
                    }

                    ((DockManager_DX)(object)manager).InternalFireQueryClosingEvent();

                    // This is done AFTER the actual restore because controls
                    // are *recreated* during restore, and the toolwindow is
                    // subsequently reparented into the control container.

                    foreach (IStudioToolWindow tw in oszym)
                        ((ToolWindow)tw).AutoHides = true;
                }

                // Active-window handling runs only for the user file and
                // RestoreToolWindowConfiguration, not for resources or layout switches.
                bool foundActiveWindow = false;
                if (fromOptions)
                {
                    if (!string.IsNullOrEmpty(activeContent))
                    {
                        foreach (IWindow window in windows)
                        {
                            IStudioToolWindow toolWindow = window as IStudioToolWindow;
                            if (toolWindow != null && toolWindow.UniqueName == activeContent)
                            {
                                // Before the property browser itself is activated, its selected
                                // object is cleared.
                                if (toolWindow.Id == ShellToolWindows.PropertyBrowser)
                                {
                                    IPropertyBrowserService pbs = ServiceManager.TryGetService<IPropertyBrowserService>();

                                    if (pbs != null)
                                        pbs.ClearSelectedObject();
                                }

                                // A matching window that auto-hides ends the search without
                                // activation, so foundActiveWindow stays false and the fallback
                                // below clears the active window.
                                if (toolWindow.AutoHides)
                                    break;

                                toolWindow.Activate();
                                foundActiveWindow = true;
                                break;
                            }
                        }
                    }

                    // Also reached when ActiveContent is empty or names no open window.
                    if (!foundActiveWindow)
                    {
                        windows.ActiveWindow = null;

                        IPropertyBrowserService pbs = ServiceManager.TryGetService<IPropertyBrowserService>();

                        if (pbs != null)
                            pbs.UpdateSelectedObject(false);
                    }
                }
            }
            finally
            {
                sLoadingCount = sLoadingCount - 1;
            }
        }

        /// <summary>
        /// Restores the toolbar section; the reader must sit on ToolbarConfig and, after a full
        /// section, is left past its end tag. Each Toolbar is read by position in the order
        /// SaveBarConfiguration writes it: Dock, FloatProperties with FloatLocation and FloatSize,
        /// Indent, then an optional Commands element, ending on the Toolbar end tag. Any change to
        /// one method's element order must be matched in the other.
        /// </summary>
        static void RestoreBarsConfiguration(BarManager manager, XmlTextReader reader, bool fromOptions)
        {
            if (reader.Name != "ToolbarConfig") // reading "ToolbarConfig" ( <ToolbarConfig> or <ToolbarConfig/> )
                throw new ArgumentException("Second subitem of the Root must be 'ToolbarConfig'");

            if (reader.IsEmptyElement)
                return;

            // Set when any restored bar is a custom bar; the finally block then re-sorts the bars,
            // even if reading fails partway.
            bool added = false;

            try
            {
                bool optionsLoaded = false;

                if (!reader.Read())
                    throw new ArgumentException("Could not read in next expected node");

                // Options is optional; when missing, the reader already sits on the first Toolbar
                // and the loop does not read first.
                if (reader.Name == "Options")
                {
                    optionsLoaded = true;
                    manager.MenuAnimationType = (AnimationType)Enum.Parse(typeof(AnimationType), reader.GetAttribute("MenuAnimationType"));
                    manager.ShowFullMenus = Convert.ToBoolean(reader.GetAttribute("ShowFullMenus"));
                    manager.ShowFullMenusAfterDelay = Convert.ToBoolean(reader.GetAttribute("ShowFullMenusAfterDelay"));
                    manager.LargeIcons = Convert.ToBoolean(reader.GetAttribute("LargeIcons"));
                    manager.ShowScreenTipsInToolbars = Convert.ToBoolean(reader.GetAttribute("ShowScreenTipsInToolbars"));
                    manager.ShowShortcutInScreenTips = Convert.ToBoolean(reader.GetAttribute("ShowShortcutInScreenTips"));
                }

                bool readToolbar = false;
                do
                {
                    // Read next element
                    if (optionsLoaded && !readToolbar && !reader.Read())
                        throw new ArgumentException("An element was expected but could not be read in");

                    // readToolbar is set after Skip, which has already moved the reader to the
                    // next node, so the loop must not read again.
                    readToolbar = false;

                    // if no toolbards to restore
                    if ((reader.NodeType == XmlNodeType.EndElement && reader.Name == "ToolbarConfig") || reader.Name != "Toolbar") // <ToolbarConfig> or <ToolbarConfig/>
                        break;

                    string barName = reader.GetAttribute("Name");

                    Bar bar = manager.Bars[barName];

                    if (bar == null) // такого тулбара нет, т.е. его, видимо, убили и добавили кастомный.
                    {
						// An unknown bar is created only for the user file and only when marked
						// Custom; otherwise its element is skipped.
						if (fromOptions && Convert.ToBoolean(reader.GetAttribute("Custom")) == true)
                        {
                            bar = manager.Bars[manager.Bars.Add(new Bar(manager, barName))];
                            bar.OptionsBar.AllowDelete = true;
                        }
						else
						{
							reader.Skip();
							readToolbar = true;
							continue;
						}
                    }
                    else
                        bar.OptionsBar.AllowDelete = Convert.ToBoolean(reader.GetAttribute("Custom"));

					added |= bar.OptionsBar.AllowDelete;

                    bar.OptionsBar.AllowRename = bar.OptionsBar.AllowDelete;

                    // Built-in bars other than the main menu carry a Visibility integer, parsed
                    // invariantly and applied to the shell's command bar entry of the same name.
                    if (!bar.OptionsBar.AllowDelete && !bar.IsMainMenu)
                        ServiceManager.CommandBars[bar.BarName].Visibility = (Visibility)Convert.ToInt32(reader.GetAttribute("Visibility"), CultureInfo.InvariantCulture);

                    bool visible = Convert.ToBoolean(reader.GetAttribute("Visible"));

                    // Moves onto the Dock element.
                    if (!reader.Read())
                        throw new ArgumentException("Could not read in next expected node");

                    bar.CanDockStyle = (BarCanDockStyle)Enum.Parse(typeof(BarCanDockStyle), reader.GetAttribute("CanDockStyle"));
                    bar.DockCol = Convert.ToInt32(reader.GetAttribute("Col"), CultureInfo.InvariantCulture);
                    bar.DockRow = Convert.ToInt32(reader.GetAttribute("Row"), CultureInfo.InvariantCulture);
                    bar.Offset = Convert.ToInt32(reader.GetAttribute("Offset"), CultureInfo.InvariantCulture);
                    bar.DockStyle = (BarDockStyle)Enum.Parse(typeof(BarDockStyle), reader.GetAttribute("DockStyle"));
                    // Setting Visible only when it changes; otherwise ApplyDockRowCol is called so
                    // the new row, column and offset take effect.
                    if (bar.Visible != visible)
                        bar.Visible = visible;
                    else
                        bar.ApplyDockRowCol();

                    // <FloatProperties>
                    if (!reader.Read())
                        throw new ArgumentException("Could not read in next expected node");

                    // <FloatLocation>
                    if (!reader.Read())
                        throw new ArgumentException("Could not read in next expected node");

                    bar.FloatLocation = new Point(Convert.ToInt32(reader.GetAttribute("X"), CultureInfo.InvariantCulture), Convert.ToInt32(reader.GetAttribute("Y"), CultureInfo.InvariantCulture));

                    if (!reader.Read())
                        throw new ArgumentException("Could not read in next expected node");
                    bar.FloatSize = new Size(Convert.ToInt32(reader.GetAttribute("Width"), CultureInfo.InvariantCulture), Convert.ToInt32(reader.GetAttribute("Height"), CultureInfo.InvariantCulture));

                    // After FloatSize this Read lands on the FloatProperties end tag, and the next
                    // one on Indent, whose values are not applied.
                    reader.Read(); //</FloatProperties>

                    // <Indent>
                    if (!reader.Read())
                        throw new ArgumentException("Could not read in next expected node");

                    // Lands on Commands, or directly on the Toolbar end tag for the main menu and
                    // for bars saved without Commands.
                    if (!reader.Read())
                        throw new ArgumentException("Could not read in next expected node");

                    // <Commands> or <Commands/>
                    if (!bar.IsMainMenu)
                    {
                        if (reader.Name == "Commands")
                        {
                            // RestoreBarCommands leaves the reader on the Commands end tag, or on
                            // the empty Commands element when Count is 0, so one Read reaches the
                            // Toolbar end tag.
                            RestoreBarCommands(bar, reader);
                            if (!reader.Read())
                                throw new ArgumentException("Could not read in next expected node");
                        }
                    }

                    if (reader.NodeType != XmlNodeType.EndElement)
                        throw new ArgumentException("EndElement expected but not found");

                } while (!reader.EOF); // next "Toolbar" or end of node <Toolbars>

                // Consumes the ToolbarConfig end tag, leaving the reader on the default docking
                // element for the caller.
                reader.ReadEndElement(); // exit from <Toolbars> ( </Toolbars> )
            }
            finally
            {
                if (added)
                    manager.Bars.Sort(new ObjectToStringComparer());
            }
        }

        /// <summary>
        /// Writes with no active tool window, so ActiveContent is saved empty.
        /// </summary>
        static void SaveDockingConfigToStream(DockManager manager, Stream configStream, String configName)
        {
            SaveDockingConfigToStream(manager, configStream, configName, null);
        }

        /// <summary>
        /// Writes at the stream's current position, so callers truncate first. The writer is only
        /// flushed, not closed, which keeps the shared stream open. The stream is rewound at the
        /// end.
        /// </summary>
        static void SaveDockingConfigToStream(DockManager manager, Stream configStream, String configName, IToolWindow activeToolWindow)
        {
            XmlTextWriter writer = new XmlTextWriter(configStream, Encoding.UTF8);
            writer.Formatting = Formatting.Indented;
            // write layout
            WriteDockingConfig(manager, writer, configName, activeToolWindow);

            writer.Flush();
            configStream.Flush();
			configStream.Seek(0, SeekOrigin.Begin);
		}

		/// <summary>
		/// Writes one docking element: FormatVersion, ActiveContent, a WindowsVisibility list of
		/// every tool window, then the dock manager's own layout XML inserted raw between newlines.
		/// RestoreDockingConfigFromReader reads the list and then takes that inserted XML as the
		/// next element.
		/// </summary>
		static void WriteDockingConfig(DockManager manager, XmlTextWriter writer, String configName, IToolWindow activeToolWindow)
        {
            writer.WriteRaw(String.Empty);
            // write the start element of "DockingConfig" node
            writer.WriteStartElement(configName);

            // CurVersion is to allow us to change the layout in later builds.
            writer.WriteAttributeString("FormatVersion", sFormatVersion);

            // Without an active window the attribute is empty, which restore treats as no active
            // window and clears the current one.
            string activeToolWindowUniqueName = "";
            if (activeToolWindow != null)
                activeToolWindowUniqueName = ((IStudioToolWindow)activeToolWindow).UniqueName;
            writer.WriteAttributeString("ActiveContent", activeToolWindowUniqueName);

			writer.WriteStartElement("WindowsVisibility");

	        // Only ToolWindow instances are listed; other windows have no entry.
	        foreach (IWindow window in ServiceManager.Windows)
	        {
		        ToolWindow toolwindow = window as ToolWindow;
		        if (toolwindow == null)
			        continue;

				bool autoHides = toolwindow.AutoHides;

		        writer.WriteStartElement("ToolWindow");
		        writer.WriteAttributeString("Id", toolwindow.Id.ToString());
		        writer.WriteAttributeString("Visibility", VisibilityConverter.ConvertToInvariantString(toolwindow.Visibility));
				// Written only when true; restore reads a missing attribute as false.
				if (autoHides)
					writer.WriteAttributeString("AutoHides", toolwindow.AutoHides.ToString());
				writer.WriteEndElement();
	        }
			
	        writer.WriteEndElement();

            writer.WriteRaw(Environment.NewLine);

            // The dock manager's layout is captured in a temporary stream and copied in as text.
            using (MemoryStream layoutStream = new MemoryStream())
            {
                manager.SaveLayoutToStream(layoutStream);
                layoutStream.Seek(0, SeekOrigin.Begin);

                using (StreamReader sr = new StreamReader(layoutStream))
                {
                    // write data from manager-prepared layoutStream
                    writer.WriteRaw(sr.ReadToEnd());
                }
            }

            writer.WriteRaw(Environment.NewLine);
            // close config
            writer.WriteEndElement();
        }

        /// <summary>
        /// Writes one Toolbar element; the order of child elements is exactly what
        /// RestoreBarsConfiguration reads by position. Visibility is written only for built-in bars
        /// that are not the main menu. Commands appears only for bars other than the main menu that
        /// were customized or have hidden links.
        /// </summary>
        static void SaveBarConfiguration(Bar bar, XmlTextWriter writer)
		{
			writer.WriteStartElement("Toolbar");
			writer.WriteAttributeString("Name", bar.BarName);
			writer.WriteAttributeString("Custom", bar.OptionsBar.AllowDelete.ToString());
			if (!bar.OptionsBar.AllowDelete && !bar.IsMainMenu)
				writer.WriteAttributeString("Visibility", ((int)ServiceManager.CommandBars[bar.BarName].Visibility).ToString(CultureInfo.InvariantCulture));

			writer.WriteAttributeString("Visible", bar.Visible.ToString());

			writer.WriteStartElement("Dock");
			writer.WriteAttributeString("CanDockStyle", bar.CanDockStyle.ToString());
			writer.WriteAttributeString("Col", bar.DockCol.ToString());
			writer.WriteAttributeString("Row", bar.DockRow.ToString());
			writer.WriteAttributeString("Offset", bar.Offset.ToString());
			writer.WriteAttributeString("DockStyle", bar.DockStyle.ToString());
			writer.WriteEndElement();

			writer.WriteStartElement("FloatProperties");
			writer.WriteAttributeString("IsFloating", bar.IsFloating.ToString());

			writer.WriteStartElement("FloatLocation");
			writer.WriteAttributeString("X", bar.FloatLocation.X.ToString());
			writer.WriteAttributeString("Y", bar.FloatLocation.Y.ToString());
			writer.WriteEndElement();

			writer.WriteStartElement("FloatSize");
			writer.WriteAttributeString("Width", bar.FloatSize.Width.ToString());
			writer.WriteAttributeString("Height", bar.FloatSize.Height.ToString());
			writer.WriteEndElement();

			writer.WriteEndElement();

			writer.WriteStartElement("Indent");
			writer.WriteAttributeString("HorzIndent", bar.BarItemHorzIndent.ToString());
			writer.WriteAttributeString("VertIndent", bar.BarItemVertIndent.ToString());
			writer.WriteEndElement();

			if (!bar.IsMainMenu)
			{
				// Example: a bar with 10 item links of which 8 are visible gets a Commands element
				// even when not customized.
				if (bar.IsCustomizedByUser || bar.VisibleLinks.Count != bar.ItemLinks.Count)
				{
					writer.WriteStartElement("Commands");
					writer.WriteAttributeString("Count", bar.LinksPersistInfo.Count.ToString());
					foreach (LinkPersistInfo link in bar.LinksPersistInfo)
					{
						writer.WriteStartElement("Command");
						writer.WriteAttributeString("Name", link.Item.Name);
						writer.WriteAttributeString("BeginGroup", link.Link.BeginGroup.ToString());
						writer.WriteAttributeString("Width", link.Link.UserWidth.ToString());
						writer.WriteAttributeString("UserCaption", link.Link.UserCaption);
						writer.WriteAttributeString("UserPaintStyle", link.Link.UserPaintStyle.ToString());
						writer.WriteAttributeString("Visible", link.Link.Visible.ToString());
						writer.WriteEndElement();
					}
					writer.WriteEndElement();
				}
			}
			writer.WriteEndElement();
		}

		/// <summary>
		/// Applies saved commands to a bar. Count 0 removes every link. Otherwise saved entries are
		/// collected until the Commands end tag, and the links are rearranged in place. Each entry
		/// i is searched for from position i on, moved to i and given its saved properties. If it
		/// is not on the bar, the manager's item of that name is inserted at i; if the manager
		/// lacks the item, the entry is dropped. Links left after the saved ones are removed only
		/// when every entry was found.
		/// </summary>
		static void RestoreBarCommands(Bar bar, XmlTextReader reader)
		{
			// Only zero is checked; otherwise the number of Command elements read decides the
			// count.
			if (Convert.ToInt32(reader.GetAttribute("Count")) == 0)
			{
				while (bar.LinksPersistInfo.Count > 0)
				{
					LinkPersistInfo info = bar.LinksPersistInfo[0];
					bar.LinksPersistInfo.Remove(info);
					bar.ItemLinks.Remove(info.Link);
				}
			}
			else
			{
				List<Tuple<string, bool, int, string, BarItemPaintStyle, bool>> properties = new List<Tuple<string, bool, int, string, BarItemPaintStyle, bool>>();
				do
				{
					if (!reader.Read())
						throw new ArgumentException("An element was expected but could not be read in");

					if (reader.NodeType == XmlNodeType.EndElement && reader.Name == "Commands")
						break;

					if (reader.Name == "Command")
					{
						properties.Add(Tuple.Create
						(
							reader.GetAttribute("Name"),
							Convert.ToBoolean(reader.GetAttribute("BeginGroup")),
							Convert.ToInt32(reader.GetAttribute("Width")),
							reader.GetAttribute("UserCaption"),
							(BarItemPaintStyle)Enum.Parse(typeof(BarItemPaintStyle), reader.GetAttribute("UserPaintStyle")),
							Convert.ToBoolean(reader.GetAttribute("Visible"))
						));
					}
				} while (!reader.EOF);

				bool notAllFound = false;
				// Example: links [A,B,C,D] and saved [C,A]. C is found at 2 and moved to 0, giving
				// [C,A,B,D]; A is already at 1; then B and D are removed, leaving [C,A].
				for (int i = 0; i < properties.Count; i++)
				{
					int j;
					LinkPersistInfo info = null;
					// The search starts at i because earlier positions already hold placed
					// entries; a name that appears twice matches its later occurrence.
					for (j = i; j < bar.LinksPersistInfo.Count; j++)
					{
						if (properties[i].Item1 == bar.LinksPersistInfo[j].Item.Name)
						{
							info = bar.LinksPersistInfo[j];
							break;
						}
					}

					if (info != null)
					{
						if (i != j)
						{
							bar.LinksPersistInfo.RemoveAt(j);
							bar.LinksPersistInfo.Insert(i, info);
						}
						info.Link.BeginGroup = properties[i].Item2;
						info.Link.UserWidth = properties[i].Item3;
						info.Link.UserCaption = properties[i].Item4;
						info.Link.UserPaintStyle = properties[i].Item5;
						info.Link.Visible = properties[i].Item6;
					}
					else
					{
						BarItem item = bar.Manager.Items[properties[i].Item1];
						if (item == null)
						{
							// possible
							properties.RemoveAt(i--);
							notAllFound = true;
						}
						else
						{
							BarItemLink link = bar.ItemLinks.Insert(i, item);
							link.BeginGroup = properties[i].Item2;
							link.UserWidth = properties[i].Item3;
							link.UserCaption = properties[i].Item4;
							link.UserPaintStyle = properties[i].Item5;
							link.Visible = properties[i].Item6;
						}
					}
				}

				// Trimming happens only when every saved entry was placed, so links are never
				// removed when some saved items were missing.
				if (!notAllFound)
				{
					while (bar.LinksPersistInfo.Count > properties.Count)
					{
						LinkPersistInfo info = bar.LinksPersistInfo[properties.Count];
						bar.LinksPersistInfo.Remove(info);
						bar.ItemLinks.Remove(info.Link);
					}
				}
			}
		}

		/// <summary>
		/// Equal strings pass. A different value throws, named old or new by string order: "3.1" is
		/// reported as old, "3.3" as new. A null version, from a missing attribute, compares lower
		/// than any string and is reported as old.
		/// </summary>
		static void CheckFormatVersion(string formatVersion)
		{
			int i = System.String.Compare(formatVersion, sFormatVersion);
			if (i < 0)
				throw new Exception("Layout was saved in the old format. Default configuration was loaded now.");
			if (i > 0)
				throw new Exception("Layout was saved in the new format. Default configuration was loaded now.");
		}
    }
}
