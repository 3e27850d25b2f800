/*
 * Exports, imports and resets user settings grouped by category, each owned by a controller
 * implementing IUserSettings. A setting is identified by a UserSettingInfo, read either from
 * registry keys under the shell's UserSettings root or from the attributes of a settings file.
 * Export writes a UserSettings root with one Settings element per setting and lets the controller
 * write the content. Import walks such a file and hands each matching element to the controller of
 * the requested setting. An empty module id selects the options service and any other id a loaded
 * module; failures go to a caller-supplied handler that can cancel the rest.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.IO;
using Microsoft.Win32;
using System.Globalization;

namespace Devart.Shell
{
  // This structure contains information about an user settings that can be stored in
  // the settings file.
  //
  internal struct UserSettingInfo
  {
    public Guid ModuleId;
    public string Category;
    public string[] ObsoleteCategories;
    public static readonly UserSettingInfo Empty;

    public UserSettingInfo(Guid moduleId, string category)
    {
      ModuleId = moduleId;
      Category = category;
      ObsoleteCategories = null;
    }

    public UserSettingInfo(Guid moduleId, string category, string[] oldCategoryNames)
      : this(moduleId, category)
    {
      ObsoleteCategories = oldCategoryNames;
    }

    /// <summary>
    /// Equality uses ModuleId and Category only, matching GetHashCode; ObsoleteCategories play no
    /// part.
    /// </summary>
    public override bool Equals(object obj)
    {
      bool res = false;
      if (obj != null)
      {
        UserSettingInfo info = (UserSettingInfo)obj;
        res = (ModuleId == info.ModuleId) && (Category.CompareTo(info.Category) == 0);
      }

      return res;
    }

    public override int GetHashCode()
    {
      return Category.GetHashCode() ^ ModuleId.GetHashCode();
    }

    public bool IsObsoleteCategory(string category)
    {
      if (ObsoleteCategories != null)
      {
        foreach (string oldCategoryName in ObsoleteCategories)
        {
          // Obsolete names compare exactly, case included, so a file written under an old category
          // name still imports.
          if (string.Equals(category, oldCategoryName, StringComparison.InvariantCulture))
          {
            return true;
          }
        }
      }

      return false;
    }

    /// <summary>
    /// Empty means no category text and an empty module id; both Empty and default() satisfy this,
    /// which ImportSettings relies on when List.Find matches nothing.
    /// </summary>
    public static bool IsEmpty(UserSettingInfo setting)
    {
      return (setting.Category == null || setting.Category.Length == 0) && setting.ModuleId == Guid.Empty;
    }
  }

  // Contains functions for export/import user settings.
  //
  internal static class UserSettingsManager
  {
    public const string UserSettingsWizard = "UserSettingsWizard";
    public const string Version = "Version";
    public const string CurrentFileFormatVersion = "1.2";
    public const string UserSettings = "UserSettings";
    public const string Settings = "Settings";
    public const string UserSettingsCaption = "Caption";
    public const string UserSettingsModuleId = "ModuleId";
    
    public const string UserSettingsDescription  = "Description";
    public const string UserSettingsResourceAssembly = "ResourceAssembly";
    public const string UserSettingsFolder = "UserSettingsFolder";
    public const string Category = "Category";
    public const string UserSettingsCategoryId = "CategoryId";
    public const string UserSettingsCategory = "Category";
    public const string UserSettingsObsoleteCategories = "ObsoleteCategories";
    public const string UserSettingsExtentsion = ".settings";
    public const string Controller = "Controller";

    public static string UserSettingsKey
    {
      get
      {
        return ServiceManager.Shell.GetRegistryRoot(RegistryHive.CurrentUser) + UserSettings;
      }
    }

    /// <summary>
    /// After the root start tag, each child element gives one UserSettingInfo from its attributes,
    /// and Skip moves past that element's content. XML errors become a MessageException naming the
    /// file, and the reader is closed on every path.
    /// </summary>
    public static List<UserSettingInfo> GetSettingsFromFile(string filePath)
    {
      List<UserSettingInfo> settings = new List<UserSettingInfo>();

      XmlTextReader xmlIn = new XmlTextReader(new StreamReader(filePath));
      try
      {
        xmlIn.WhitespaceHandling = WhitespaceHandling.None;
        // With no resolver set, no external resources are fetched while reading.
        xmlIn.XmlResolver = null;
        xmlIn.MoveToContent();
        xmlIn.ReadStartElement();

        while (!xmlIn.EOF && (xmlIn.NodeType != XmlNodeType.EndElement))
        {
          UserSettingInfo info = ReadInfo(xmlIn);
          settings.Add(info);
          xmlIn.Skip();
        }
      }
      catch (XmlException ex)
      {
        throw new MessageException(
          string.Format(CultureInfo.CurrentCulture, ShellSR.UserSettingsInvalidFileContent, filePath), ex);
      }
      finally
      {
        if (xmlIn != null)
        {
          xmlIn.Close();
        }
      }

      return settings;
    }

    public static List<UserSettingInfo> GetSettingsFromRegistry(RegistryKey key)
    {
      List<UserSettingInfo> settings = new List<UserSettingInfo>();
      RetrieveSettings(key, settings);
      return settings;
    }

    /// <summary>
    /// Returns false without creating a file when the list is empty. A setting without a controller
    /// goes to ProcessError with a null exception; a cancel stops the loop, yet the root is still
    /// closed and the result is true. XML, IO, argument, access and not-supported errors make the
    /// result false and are passed to errorHandler, which is called directly here.
    /// </summary>
    public static bool ExportSettings(string filePath, List<UserSettingInfo> settings, UserSettingsProcessErrorHandler errorHandler)
    {
      bool succeeded = false;
      if (settings.Count == 0)
      {
        return succeeded;
      }

      Exception ex = null;
      XmlTextWriter writer = null;
      try
      {
        writer = new XmlTextWriter(filePath, Encoding.UTF8);
        writer.Formatting = Formatting.Indented;
        writer.WriteStartDocument();

        // Start of settings in file.
        writer.WriteStartElement(UserSettings);
        writer.WriteAttributeString(Version, CurrentFileFormatVersion);

        // Processing all settings.
        for (int i = 0; i < settings.Count; i++)
        {
          UserSettingInfo setting = settings[i];
          // Null means either no object came back or it does not implement IUserSettings.
          IUserSettings controller = GetSettingsController(setting.ModuleId);

          if (controller != null)
          {
            // Setting element.
            writer.WriteStartElement(Settings);
            writer.WriteAttributeString(Category, setting.Category);

            writer.WriteAttributeString(Controller, 
              setting.ModuleId != Guid.Empty ? setting.ModuleId.ToString("B") : "");

            // Export setting in the sub element.
            try
            {
              controller.ExportSettings(setting.Category, writer);
            }
            finally
            {
              // End current setting element
              writer.WriteEndElement();
            }
          }
          else
          {
            if (ProcessError(errorHandler, controller, setting,
              // Bad version of package
              null
              ))
            {
              break;
            }
          }
        }

        writer.WriteEndElement();

        succeeded = true;
      }
      catch (XmlException exc)
      {
        ex = exc;
      }
      catch (IOException exc)
      {
        ex = exc;
      }
      catch (ArgumentException exc)
      {
        ex = exc;
      }
      catch (UnauthorizedAccessException exc)
      {
        ex = exc;
      }
      catch (NotSupportedException exc)
      {
        ex = exc;
      }
      finally
      {
        if (writer != null)
        {
          writer.Close();
        }
      }

      if (ex != null)
      {
        bool cancel = true;
        // Cancel starts as true, and the handler's answer is not read afterwards.
        errorHandler(UserSettingInfo.Empty, null, ex, ref cancel);
      }

      return succeeded;
    }

    /// <summary>
    /// Scans the whole file node by node. Each non-empty Settings element is matched to the
    /// requested setting whose current or obsolete category equals its Category, and that setting's
    /// own controller reads the content. Elements with no match are skipped together with their
    /// content, and the module id written in the file is not used. Returns false for an empty list,
    /// or when the handler cancels after a missing controller or an exception.
    /// </summary>
    public static bool ImportSettings(string filePath, List<UserSettingInfo> settings, UserSettingsProcessErrorHandler errorHandler)
    {
      bool succeeded = true;
      if (settings.Count == 0)
      {
        return false;
      }

      XmlTextReader reader = null;

      // Declared outside the try so the error handlers receive the last element and controller
      // that were reached.
      UserSettingInfo serialized = UserSettingInfo.Empty;
      IUserSettings controller = null;

      try
      {
        reader = new XmlTextReader(new StreamReader(filePath));
        reader.WhitespaceHandling = WhitespaceHandling.None;
        reader.XmlResolver = null;
        reader.MoveToContent();

        // Processing of all file settings.
        while (!reader.EOF)
        {
          bool skip = false;
          if (reader.NodeType == XmlNodeType.Element)
          {
            // If element is setting - import settings.
            if (reader.Name == Settings)
            {
              // If element is empty - skip it.
              if (reader.IsEmptyElement)
              {
                skip = true;
              }
              else
              {
                serialized = ReadInfo(reader);

                // Search import setting in the settings arrays.
                UserSettingInfo current = settings.Find(delegate(UserSettingInfo setting)
                  {
                    return (setting.Category == serialized.Category) || setting.IsObsoleteCategory(serialized.Category);
                  });

                if (UserSettingInfo.IsEmpty(current))
                {
                  // If setting is not found - do not import it.
                  skip = true;
                }
                else
                {
                  controller = GetSettingsController(current.ModuleId);

                  if (controller == null)
                  {
                    // Bad version of package
                    if (ProcessError(errorHandler, controller, current, null))
                    {
                      return false;
                    }

                    skip = true;
                  }
                  // Import settings
                  else if (reader.Read())
                  {
                    controller.ImportSettings(current.Category, reader);
                  }
                }
              }
            }
            // Else if checking file version.
            else if ((reader.Name == UserSettings) &&
              (string.Compare(reader.GetAttribute(Version), CurrentFileFormatVersion) > 0) &&
                !ServiceManager.Messages.AskQuestion(null, ShellSR.UserSettingsConflictFileVersion))
            {
              throw new MessageException(ShellSR.UserSettingsImportProcessCanceled);
            }
          }

          // Skip and move next, or simple move next.
          if (skip)
          {
            reader.Skip();
          }
          else
          {
            reader.Read();
          }
        }

      }
      catch (XmlException ex)
      {
        // succeeded turns false only if the handler cancels; with no handler, ProcessError returns
        // false, so the import still reports success.
        succeeded = !ProcessError(errorHandler, controller, serialized, ex);
      }
      catch (Exception ex)
      {
        succeeded = !ProcessError(errorHandler, controller, serialized,
          new Exception(
          ErrorsRes.SettingsFileCannotLoad, ex
        ));
      }
      finally
      {
        if (reader != null)
        {
          reader.Close();
        }
      }

      return succeeded;
    }

    // Reset settings.
    // <param name="settings">List of settings for reset</param>
    // If null - all settings are resetted.
    // <param name="errorHandler">Handler for process import exceptions (if not specifyed will be shown error message)</param>
    public static bool ResetSettings(List<UserSettingInfo> settings, UserSettingsProcessErrorHandler errorHandler, bool resetWindowLayout = true)
    {
      if (settings == null)
      {
        settings = GetCurrentSettings();
      }

      // In Visual Studio, window layouts and toolbar customization are never reset; elsewhere
      // window layouts are kept only when resetWindowLayout is false. RemoveAll changes the list
      // passed in by the caller.
      List<string> excludeCategories = new List<string>();
      if (ServiceManager.Shell.IdeType == IdeType.VisualStudio)
      {
        excludeCategories.Add("WindowLayouts");
        excludeCategories.Add("ToolbarCustomization");
      }
      else
      {
        if (!resetWindowLayout)
          excludeCategories.Add("WindowLayouts");
      }

      if (excludeCategories.Count > 0)
      {
        settings.RemoveAll(Item => excludeCategories.Contains(Item.Category));
      }

      int resettedCout = 0;
      foreach (UserSettingInfo serialized in settings)
      {
        IUserSettings controller = GetSettingsController(serialized.ModuleId);
        if (controller == null)
        {
          if (ProcessError(errorHandler, controller, serialized,
              // Bad version of package
              null
              ))
          {
            break;
          }

          continue;
        }

        try
        {
          controller.ResetSettings(serialized.Category);
        }
        catch (Exception ex)
        {
          if (errorHandler != null)
          {
            if (ProcessError(errorHandler, controller, serialized, ex))
            {
              break;
            }

            continue;
          }
          else
          {
            // Without a handler, the exception goes to the shell's handler and the loop goes on.
            ServiceManager.HandleException(controller, ex);
            continue;
          }
        }

        resettedCout++;
      }

      // True only if every remaining setting was reset; for example, five settings with one
      // missing controller count 4 and give false. A cancel also leaves the count short and gives
      // false.
      return resettedCout == settings.Count;
    }

    /// Return true if application has settings.
    public static bool HasSettings()
    {
      // Only the key's presence is tested, and the key is disposed at once.
      using (RegistryKey key = Registry.LocalMachine.OpenSubKey(UserSettingsKey))
      {
        return key != null;
      }
    }

    // Retriev list of current settings in registry.
    public static List<UserSettingInfo> GetCurrentSettings()
    {
      List<UserSettingInfo> settings = null;

      using (RegistryKey key = Registry.LocalMachine.OpenSubKey(UserSettingsKey))
      {
        settings = GetSettingsFromRegistry(key);
      }

      return settings;
    }

    // Helper function, return a settings controller, if its ID is set to EmptyGuid
    // then a controller is the options service;
    // This method loads the specified module if it is not loaded yet.
    //
    private static IUserSettings GetSettingsController(Guid moduleId)
    {
      if (moduleId == Guid.Empty)
      {
        return ServiceManager.Options as IUserSettings;  // controller is Options service
      }
      else
      {
        return ServiceManager.Modules.LoadModule(moduleId) as IUserSettings; // controller is IModule
      }
    }

    // Read information name of user settings from XML item.
    private static UserSettingInfo ReadInfo(XmlTextReader xmlIn)
    {
      // Reads attributes of the element under the reader without moving it. A missing or empty
      // Controller leaves ModuleId as Guid.Empty, and a malformed one makes the Guid constructor
      // throw FormatException.
      UserSettingInfo result = new UserSettingInfo();
      result.Category = xmlIn[Category];

      string idString = xmlIn[Controller];
      if (!string.IsNullOrEmpty(idString))
      {
        result.ModuleId = new Guid(idString);
      }

      return result;
    }

    // Retrieve settings from user register settings.
    // <param name="key">Initial register key</param>
    // <param name="result">List for settings</param>
    private static void RetrieveSettings(RegistryKey key, List<UserSettingInfo> result)
    {
      // Each key holding a Category or ModuleId value adds one entry, then its subkeys are walked
      // depth-first, so a parent precedes its children in the list.
      UserSettingInfo info = UserSettingInfo.Empty;

      info.Category = (string)key.GetValue(Category);
      string value = (string)key.GetValue(UserSettingsModuleId);
      info.ObsoleteCategories = GetObsoleteCategories((string)key.GetValue(UserSettingsObsoleteCategories));
      if (value != null)
      {
        info.ModuleId = new Guid(value);
      }

      if (!UserSettingInfo.IsEmpty(info))
      {
        result.Add(info);
      }

      string[] keys = key.GetSubKeyNames();
      foreach (string sub in keys)
      {
        using (RegistryKey subKey = key.OpenSubKey(sub))
        {
          RetrieveSettings(subKey, result);
        }
      }
    }

    /// <summary>
    /// Splits a semicolon list, trims each name and drops blanks; for example "Old1; ;Old2" gives
    /// Old1 and Old2, while " ; " or an empty string gives null.
    /// </summary>
    public static string[] GetObsoleteCategories(string oldNames)
    {
      if (oldNames == null || oldNames.Length == 0)
      {
        return null;
      }

      string[] allNames = oldNames.Split(';');
      List<string> res = new List<string>();
      for (int i = 0; i < allNames.Length; i++)
      {
        string currName = allNames[i].Trim();
        if (!string.IsNullOrEmpty(currName))
        {
          res.Add(currName);
        }
      }

      if (res.Count <= 0)
      {
        return null;
      }

      return res.ToArray();
    }

    // Process error with help errorHandler. If handler is not set, internal error handler is process exception.
    private static bool ProcessError(UserSettingsProcessErrorHandler errorHandler, IUserSettings controller,
      UserSettingInfo info, Exception exception)
    {
      // Returns the handler's cancel answer; with no handler the exception is only traced and
      // false is returned, so processing continues.
      bool canceledFlag = false;

      // If not errorHandler - use common error handler. Else if error must be process of call controller.
      if (errorHandler != null)
      {
        errorHandler(info, controller, exception, ref canceledFlag);
      }
      else
      {
        ServiceManager.TraceException(null, exception);
      }

      return canceledFlag;
    }
  } // end of class UserSettingsManager
} // end of namespace Devart.Shell
