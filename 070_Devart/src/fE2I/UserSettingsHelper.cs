/*
 * Reads setting headers from a settings XML file and drives export, import and reset of those
 * settings through controller objects. Each entry's hQ9g value names a type that CreateController
 * instantiates as an IUserSettings. ExportSettings writes one Settings element per entry, with
 * gQ9Z as Category and hQ9g as Controller, and the controller writes its content inside it.
 * ImportSettings finds those elements again and hands the reader to the matching controller.
 * Failures go through HandleError, whose cancel flag lets a caller-supplied handler stop the loop.
 */
using System;
using System.IO;
using System.Xml;
using System.Collections.Generic;
using Devart.Shell;
using Devart.Shell.Common.Utils;
using System.Text;
using System.Globalization;

namespace fE2I
{
    internal static class UserSettingsHelper
    {
        /// <summary>
        /// Collects one entry per child element of the root, taking only its Category and
        /// Controller attributes. An XmlException is rethrown as a MessageException naming the
        /// file, and the reader is closed in every case.
        /// </summary>
        public static List<mQ98> ReadSettings(string filePath)
        {
            List<mQ98> settings = new List<mQ98>();
            XmlTextReader reader = new XmlTextReader(new StreamReader(filePath));
            try
            {
                // With no resolver, external entities and DTDs referenced by the file are not
                // fetched.
                reader.XmlResolver = null;
                reader.WhitespaceHandling = WhitespaceHandling.None;
                reader.MoveToContent();
                // Steps past the root start tag so the loop starts at the first child; the loop
                // ends at the root's end tag.
                reader.ReadStartElement();
                while (!reader.EOF && (reader.NodeType != XmlNodeType.EndElement))
                {
                    mQ98 item = ReadSettingHeader(reader);
                    settings.Add(item);
                    // Skip moves past the whole child, including nested content, onto its next
                    // sibling.
                    reader.Skip();
                }
            }
            catch (XmlException exception)
            {
                throw new MessageException(string.Format(CultureInfo.CurrentCulture, ShellSR.UserSettingsInvalidFileContent, filePath), exception);
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                }
            }

            return settings;
        }

        /// <summary>
        /// Returns false without creating a file when the list is empty. A setting whose controller
        /// cannot be created is reported to the handler, and the loop stops if the handler sets its
        /// flag.
        /// </summary>
        public static bool ExportSettings(string filePath, List<mQ98> settings, mQpb errorHandler)
        {
            bool result = false;
            if (settings.Count == 0)
            {
                return result;
            }
            Exception error = null;
            XmlTextWriter writer = null;

            try
            {
                // Creating the writer opens or overwrites the file, so the I/O and access
                // exceptions caught below can come from here.
                writer = new XmlTextWriter(filePath, Encoding.UTF8)
                {
                    Formatting = Formatting.Indented
                };

                writer.WriteStartDocument();
                writer.WriteStartElement("UserSettings");
                writer.WriteAttributeString("Version", "1.2");
                for (int index = 0; index < settings.Count; index++)
                {
                    var setting = settings[index];
                    var controller = CreateController(setting.hQ9g);
                    if (controller != null)
                    {
                        writer.WriteStartElement("Settings");
                        writer.WriteAttributeString("Category", setting.gQ9Z);
                        writer.WriteAttributeString("Controller", setting.hQ9g);

                        // The finally closes the Settings element even if the controller throws,
                        // so nesting stays balanced; a caught exception then leaves result false.
                        try
                        {
                            controller.ExportSettings(setting.gQ9Z, writer);
                        }
                        finally
                        {
                            writer.WriteEndElement();
                        }
                    }
                    else if (HandleError(errorHandler, controller, setting, null))
                    {
                        break;
                    }
                }

                // Reaching here means every entry was written, reported or the loop was stopped by
                // the handler, so the export counts as done.
                writer.WriteEndElement();
                result = true;
            }
            catch (XmlException exception1)
            {
                error = exception1;

            }
            catch (IOException exception2)
            {
                error = exception2;
            }
            catch (ArgumentException ex)
            {
                error = ex;
            }
            catch (UnauthorizedAccessException ex)
            {
                error = ex;
            }
            catch (NotSupportedException ex)
            {
                error = ex;
            }
            finally
            {
                if (writer != null)
                {
                    writer.Close();
                }
            }

            // File and XML errors go to the handler with the empty header. With no handler the
            // error is only traced.
            if (error != null)
            {
                bool cancel = true;
                if (errorHandler != null)
                    errorHandler(mQ98.lQ9q, null, error, ref cancel);
                else
                    ServiceManager.TraceException(null, error);
            }

            return result;
        }

        /// <summary>
        /// Walks every node rather than a fixed structure. Each non-empty Settings element is
        /// matched to the entry whose gQ9Z equals its Category or whose tQ9l accepts it; elements
        /// for which QQ91 is true of the match are skipped whole.
        /// </summary>
        public static bool ImportSettings(string filePath, List<mQ98> settings, mQpb errorHandler)
        {
            bool result = true;
            if (settings.Count == 0)
            {
                return false;
            }

            XmlTextReader textReader = null;
            // header and userSettings keep the last values seen, so an exception is reported
            // against the latest Settings element and controller, or against lQ9q and null before
            // any was read.
            mQ98 header = mQ98.lQ9q;
            IUserSettings userSettings = null;

            try
            {
                textReader = new XmlTextReader(new StreamReader(filePath));
                textReader.XmlResolver = null;
                textReader.WhitespaceHandling = WhitespaceHandling.None;
                textReader.MoveToContent();

                while (!textReader.EOF)
                {
                    bool skipElement = false;
                    if (textReader.NodeType == XmlNodeType.Element)
                    {
                        if (textReader.Name == "Settings")
                        {
                            if (textReader.IsEmptyElement)
                            {
                                skipElement = true;
                            }
                            else
                            {
                                header = ReadSettingHeader(textReader);
                                mQ98 setting = settings.Find(item => item.gQ9Z == header.gQ9Z || item.tQ9l(header.gQ9Z));

                                if (mQ98.QQ91(setting))
                                {
                                    skipElement = true;
                                }
                                else
                                {
                                    userSettings = CreateController(setting.hQ9g);
                                    if (userSettings == null)
                                    {
                                        // Returning here still closes the reader, because the
                                        // finally block runs.
                                        if (HandleError(errorHandler, userSettings, setting, null))
                                            return false;

                                        skipElement = true;
                                    }
                                    else if (textReader.Read())
                                    {
                                        userSettings.ImportSettings(setting.gQ9Z, textReader);
                                    }
                                }
                            }
                        }
                        else if (((textReader.Name == "UserSettings") && (string.Compare(textReader.GetAttribute("Version"), "1.2") > 0))
                            && !ServiceManager.Messages.AskQuestion(null, ShellSR.UserSettingsConflictFileVersion))
                        {
                            throw new MessageException(ShellSR.UserSettingsImportProcessCanceled);
                        }
                    }

                    if (skipElement)
                    {
                        textReader.Skip();
                    }
                    else
                    {
                        textReader.Read();
                    }
                }

                result = true;
            }
            catch (XmlException exception)
            {
                // The handler's cancel flag decides the result: cancel gives false, otherwise the
                // import counts as successful.
                result = !HandleError(errorHandler, userSettings, header, exception);
            }
            catch (Exception exception2)
            {
                result = !HandleError(errorHandler, userSettings, header, new Exception(ErrorsRes.SettingsFileCannotLoad, exception2));
            }
            finally
            {
                if (textReader != null)
                {
                    textReader.Close();
                }
            }

            return result;
        }

        /// <summary>
        /// Returns true only when every setting left after filtering was reset; for example, five
        /// entries with one controller that cannot be created give 4 of 5 and return false. A null
        /// list means the service's own Settings list.
        /// </summary>
        public static bool ResetSettings(List<mQ98> settings, mQpb errorHandler, bool resetWindowLayout = true)
        {
            if (settings == null)
                settings = (List<mQ98>)((UserSettingsService)ServiceManager.GetService<IUserSettingsService>()).Settings;

            List<string> UnselectedItems = new List<string>();

            // In a Visual Studio host, window layouts and toolbar customization are never reset;
            // elsewhere, window layouts are kept when resetWindowLayout is false.
            if (ServiceManager.Shell.IdeType == IdeType.VisualStudio)
            {
                UnselectedItems.Add("WindowLayouts");
                UnselectedItems.Add("ToolbarCustomization");
            }
            else if (!resetWindowLayout)
            {
                UnselectedItems.Add("WindowLayouts");
            }

            if (UnselectedItems.Count > 0)
            {
                // RemoveAll edits the list object itself, so the caller's list, or the service's
                // list when null was passed, loses these entries.
                settings.RemoveAll(Item => UnselectedItems.Contains(Item.gQ9Z));
            }

            int resetCount = 0;
            foreach (mQ98 setting in settings)
            {
                IUserSettings userSettings = CreateController(setting.hQ9g);
                if (userSettings == null)
                {
                    // Without a handler HandleError only traces and returns false, so a missing
                    // controller is passed over.
                    if (HandleError(errorHandler, userSettings, setting, null))
                        break;

                    continue;
                }

                try
                {
                    userSettings.ResetSettings(setting.gQ9Z);
                    resetCount++;
                }
                catch (Exception exception)
                {
                    // With a handler, its cancel flag decides whether to stop; without one the
                    // exception goes to HandleException and the loop moves on.
                    if (errorHandler != null)
                    {
                        if (!HandleError(errorHandler, userSettings, setting, exception))
                            continue;

                        break;
                    }
                    else
                    {
                        ServiceManager.HandleException(userSettings, exception);
                        continue;
                    }
                }
            }

            return resetCount == settings.Count;
        }

        private static IUserSettings CreateController(string typeName)
        {
            // The as cast yields null when the created object is not an IUserSettings; callers
            // treat null as a missing controller.
            return MiscUtils.CreateInstanceWithContainer(typeName, Guid.Empty) as IUserSettings;
        }

        private static mQ98 ReadSettingHeader(XmlTextReader reader)
        {
            return new mQ98() { gQ9Z = reader["Category"], hQ9g = reader["Controller"] };
        }

        private static bool HandleError(mQpb handler, IUserSettings controller, mQ98 setting, Exception e)
        {
            // cancel starts false, so with no handler callers always keep going; a handler can set
            // it through the ref parameter to stop the caller's loop.
            bool cancel = false;

            if (handler != null)
                handler(setting, controller, e, ref cancel);
            else
                ServiceManager.TraceException(null, e);

            return cancel;
        }
    }
}
