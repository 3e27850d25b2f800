/*
 * Finds shell modules in the machine registry, lets each loaded module set up its UI, and reports
 * load failures through ModuleLoadingErrorForm. Registrations go both into an ordered list, which
 * SetupUI walks, and into the inherited dictionary keyed by module id. A per-user registry flag
 * marks modules the user chose not to load. It is read during detection, written when the error
 * dialog's check box is ticked, and cleared by ResetModulesLoading. Failures to read or write the
 * registry are traced and treated as missing data, not raised.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;
using Devart.Shell.Common.Utils;
using Microsoft.Win32;
using Devart.Shell;
using Devart.Shell.Common;

namespace Devart.Shell
{
	internal class ModuleManager : ModuleManagerBase
	{
		/// <summary>
		/// Keeps registry enumeration order, which is the order in which SetupUI calls the modules.
		/// </summary>
		private List<ModuleEntry> moduleList = new List<ModuleEntry>();

		public void SetupUI()
		{
			// When the command service supports batching, all command changes from all modules
			// happen inside one BeginUpdate/EndUpdate pair. The pair is closed in finally even if
			// the loop throws.
			ILazyCommandService lazy = ServiceManager.Commands as ILazyCommandService;
			if (lazy != null)
				lazy.BeginUpdate();
			try
			{
				for (int i = 0; i < moduleList.Count; i++)
				{
					ModuleEntry entry = moduleList[i];
					// Each module is isolated: a failure while loading it or in its SetupUI is
					// traced, and the remaining modules still run. A module whose instance stays
					// null is skipped.
					try
					{
						LoadModuleInstance(entry);
						if (entry.Module != null)
							entry.Module.SetupUI();
					}
					catch (Exception ex)
					{
						Tracer.WriteException(ex);
					}
				}
			}
			finally
			{
				if (lazy != null)
					lazy.EndUpdate();
			}
		}

		internal void ResetModulesLoading()
		{
			// Clears the skip flag, both in memory and in the user's registry, for every module
			// that is currently skipped.
			foreach (ModuleEntry entry in modules.Values)
				if (entry.SkipLoading == true)
					SkipModuleLoading(entry, false);
		}

		protected override void DetectModules()
		{
			RegistryKey localMachineKey = null;
			try
			{
				// The machine key is the registry root plus "Modules". If it cannot be opened or
				// does not exist, no modules are detected.
				localMachineKey = Registry.LocalMachine.OpenSubKey(ServiceManager.Shell.GetRegistryRoot(RegistryHive.LocalMachine) + "Modules");
			}
			catch (Exception exc1)
			{
				Tracer.WriteException(exc1);
			}
			if (localMachineKey == null)
				return;
			string[] subKeyNames = null;
			string[] valueNames = null;
			try
			{
				subKeyNames = localMachineKey.GetSubKeyNames();
				valueNames = localMachineKey.GetValueNames();
			}
			catch (Exception exc2)
			{
				Tracer.WriteException(exc2); //Access deny
			}
			try
			{
				// Every value under the key, whatever its name, adds its data as a shared
				// directory path.
				if (valueNames != null)
					foreach (string valueName in valueNames)
						sharedDirectories.Add(localMachineKey.GetValue(valueName).ToString());
				if (subKeyNames != null)
				{
					foreach (string subKeyName in subKeyNames)
					{
						RegistryKey keyModule = null;
						try
						{
							keyModule = localMachineKey.OpenSubKey(subKeyName);
						}
						catch (Exception ex2)
						{
							Tracer.WriteException(ex2); //Access deny
						}
						if (keyModule != null)
						{
							try
							{
								// The subkey name must parse as a GUID. Otherwise the constructor
								// throws, the error is traced and that subkey is skipped.
								Guid moduleID = new Guid(subKeyName);
								ModuleEntry entry = new ModuleEntry(moduleID);
								// The default value supplies the name. Missing string values
								// become empty, and non-string data becomes null through the as
								// cast.
								entry.Name = keyModule.GetValue(null, string.Empty) as string;
								entry.AssemblyName = keyModule.GetValue("Assembly", string.Empty) as string;
								entry.CodeBase = keyModule.GetValue("CodeBase", string.Empty) as string;
								entry.ClassName = keyModule.GetValue("Class", string.Empty) as string;
								entry.DescriptionResource = keyModule.GetValue("DescriptionResourceName", string.Empty) as string;
								try
								{
									// LoadBehavior must be stored as a DWORD. Any other type fails
									// the cast, and the entry keeps its existing value.
									entry.LoadBehavior = (int)keyModule.GetValue("LoadBehavior", 0);
								}
								catch
								{
								}
								// загрузка модуля может быть временно запрешена, если в него был вставлен
								// код, приводящий к ошибке и не позволяющий пользоваться ею
								entry.SkipLoading = GetModuleSkipped(moduleID);
								moduleList.Add(entry);
								// The indexer overwrites the entry rather than throwing if the
								// same id is met again.
								modules[moduleID] = entry;
							}
							catch (Exception ex2)
							{
								Tracer.WriteException(ex2);
							}
							finally
							{
								keyModule.Close();
							}
						}
					}
				}
			}
			finally
			{
				localMachineKey.Close();
			}
		}

		protected override void ReportModuleLoadingError(ModuleEntry entry, bool notExists = false)
		{
			// The dialog appears only when a UI shell exists and the IDE is not VSEmbedded. The
			// base handling always runs afterwards.
			if (ServiceManager.UIShell != null && ServiceManager.Shell.IdeType != IdeType.VSEmbedded)
			{
				if (notExists)
					entry.LoadingFailedException = new MessageException();
				ShowModuleLoadingErrorForm(entry);
			}
			base.ReportModuleLoadingError(entry, notExists);
		}

		private void ShowModuleLoadingErrorForm(ModuleEntry entry)
		{
			Exception ex = entry.LoadingFailedException;
			// If any exception in the inner-exception chain is a cancellation, the failure is not
			// shown to the user.
			while (ex != null)
			{
				if (ex is OperationCanceledException)
					return;
				ex = ex.InnerException;
			}
			try
			{
				using (ModuleLoadingErrorForm modError = new ModuleLoadingErrorForm(entry.Id, entry.LoadingFailedException))
				{
					modError.ShowDialog(ServiceManager.Windows.DialogOwner);
					if (modError.DisableModuleLoading)
						SkipModuleLoading(entry, true);
				}
			}
			catch (InvalidOperationException)
			{
				// кроссдоменный вызов, сгенерированный из-за того, что
				// при загрузке происходит ошибка в одном из модулей
				if (!loadingModules.Contains(entry.Id))
					throw;
			}
		}

		private bool GetModuleSkipped(Guid moduleId)
		{
			RegistryKey key = null;
			try
			{
				key = Registry.CurrentUser.OpenSubKey(ServiceManager.Shell.GetRegistryRoot(RegistryHive.CurrentUser) + "Modules\\" + moduleId.ToString("B"));
			}
			catch (Exception exc)
			{
				Tracer.WriteException(exc); //Access deny
			}
			if (key == null)
				return false;
			try
			{
				// Skip is read as a string with "False" as the default. SkipModuleLoading writes a
				// bool, which the registry stores as the text True or False, and bool.Parse reads
				// that back. Text that cannot be parsed is traced and counts as not skipped.
				return bool.Parse((string)key.GetValue("Skip", "False"));
			}
			catch (Exception exc)
			{
				Tracer.WriteException(exc);
			}
			finally
			{
				key.Close();
			}
			return false;
		}

		private void SkipModuleLoading(ModuleEntry entry, bool skip)
		{
			// The in-memory flag is set first, so it applies for this session even if the registry
			// write fails.
			entry.SkipLoading = skip;
			RegistryKey key = null;
			try
			{
				// CreateSubKey opens the per-user module key, creating it if it is absent.
				key = Registry.CurrentUser.CreateSubKey(ServiceManager.Shell.GetRegistryRoot(RegistryHive.CurrentUser) + "Modules\\" + entry.Id.ToString("B"));
			}
			catch (Exception exc)
			{
				Tracer.WriteException(exc); //Access deny
			}
			if (key == null)
				return;
			try
			{
				key.SetValue("Skip", skip);
			}
			catch (Exception exc)
			{
				Tracer.WriteException(exc); //Access deny;
			}
				key.Close();
		}
	}
}
