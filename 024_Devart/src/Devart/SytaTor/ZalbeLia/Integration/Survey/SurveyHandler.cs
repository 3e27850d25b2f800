/*
 * Offers a survey inside Visual Studio at most once per survey name. CheckActiveSurveys skips
 * inactive surveys and any survey whose name is already in the Surveys multi-string value under
 * the current user's registry key. Otherwise it creates a SurveyHandler, which shows an info bar
 * or, if that throws, a DevExpress alert window with two links. Either answer goes through
 * HandleDialogResponse, which opens the survey URL when accepted, closes the prompt and records
 * the name so the survey is not offered again.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Devart.Shell;
using Devart.Shell.Common.Utils;
using DevExpress.XtraBars.Alerter;
using DevExpress.XtraEditors;
using EnvDTE80;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.Win32;

namespace Devart.SytaTor.ZalbeLia.Integration.Survey
{
	public partial class SurveyHandler
	{
		private partial class InfoBarUIHandler : IVsInfoBarUIEvents
		{
			private readonly SurveyHandler _owner;

			private readonly uint _eventsCookie;

			public void OnActionItemClicked(IVsInfoBarUIElement infoBarUIElement, IVsInfoBarActionItem actionItem)
			{
				// Only action items whose context is a bool are handled. True means the user chose
				// to take the survey.
				if (actionItem.ActionContext is bool takeSurvey)
				{
					_owner.HandleDialogResponse(takeSurvey, delegate
					{
						infoBarUIElement.Close();
					});
				}
			}

			public void OnClosed(IVsInfoBarUIElement infoBarUIElement)
			{
				// Unadvises with the stored cookie so no further events arrive for the closed bar.
				infoBarUIElement.Unadvise(_eventsCookie);
			}
		}

		private const string RegistryLocation = "SOFTWARE\\Devart\\sytaTor Common Settings\\";

		private const string RegistryEntryName = "Surveys";

		private readonly Survey _info;

		private SurveyHandler(DTE2 dte, Survey survey)
		{
			_info = survey;
			try
			{
				new InfoBarUIHandler(this, dte);
			}
			catch
			{
				// Fallback when the info bar cannot be created. An AutoFormDelay of int.MaxValue
				// keeps the alert from closing on its own in practice.
				AlertControl alertControl = new AlertControl
				{
					ShowPinButton = false,
					AllowHotTrack = false,
					AutoFormDelay = int.MaxValue
				};
				// Adds the two response links just before the alert form appears.
				alertControl.BeforeFormShow += new AlertFormEventHandler(HandleAdvancedAlert);
				alertControl.Show(null, survey.Title, survey.Text, ServiceManager.Shell.ProductInfo.GetImage(ProductImage.Icon));
			}
		}

		public static void CheckActiveSurveys(DTE2 dte, IProductInfo productInfo)
		{
			Survey survey = new Survey();
			if (!survey.IsActive)
			{
				return;
			}
			HashSet<string> hashSet = null;
			try
			{
				using (RegistryKey registryKey = Registry.CurrentUser.CreateSubKey("SOFTWARE\\Devart\\sytaTor Common Settings\\"))
				{
					hashSet = new HashSet<string>(registryKey.GetValue("Surveys", Array.Empty<string>()) as string[] ?? Array.Empty<string>());
				}
			}
			catch
			{
			}
			// The survey is shown when the stored list could not be read or does not contain its
			// name.
			if (hashSet == null || !hashSet?.Contains(survey.Name) == true)
			{
				new SurveyHandler(dte, survey);
			}
		}

		private void HandleDialogResponse(bool takeSurvey, Action action)
		{
			try
			{
				if (takeSurvey)
				{
					Process.Start(_info.Url);
				}
				// The prompt closes for both answers, and then the name is added to the stored
				// list, where the HashSet drops duplicates. An exception at any step skips the
				// steps after it.
				action();
				using (RegistryKey registryKey = Registry.CurrentUser.CreateSubKey("SOFTWARE\\Devart\\sytaTor Common Settings\\"))
				{
					string[] array = registryKey.GetValue("Surveys", Array.Empty<string>()) as string[] ?? Array.Empty<string>();
					registryKey.SetValue("Surveys", new HashSet<string>(array) { _info.Name }.ToArray(), RegistryValueKind.MultiString);
				}
			}
			catch
			{
			}
		}

		private void HandleAdvancedAlert(object sender, AlertFormEventArgs e)
		{
			e.AlertForm.ClientSize = new Size(WinUtils.Scale(350), e.AlertForm.ClientSize.Height);
			e.AlertForm.OpacityLevel = 1.0;
			TableLayoutPanel layoutPanel = new TableLayoutPanel
			{
				AutoSize = true,
				Dock = DockStyle.Bottom,
				ColumnCount = 2,
				RowCount = 1,
				Padding = new Padding(8, 0, 8, 8)
			};
			layoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50f));
			layoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50f));
			layoutPanel.RowStyles.Add(new RowStyle(SizeType.AutoSize));
			LabelControl positiveActionLabel = new LabelControl
			{
				Text = "<href>Evaluate Now</href>",
				Anchor = AnchorStyles.Right
			};
			LabelControl negativeActionLabel = new LabelControl
			{
				Text = "<href>Do not Show Again</href>",
				Anchor = AnchorStyles.Left
			};
			positiveActionLabel.Click += delegate
			{
				HandleDialogResponse(takeSurvey: true, e.AlertForm.Close);
			};
			negativeActionLabel.Click += delegate
			{
				HandleDialogResponse(takeSurvey: false, e.AlertForm.Close);
			};
			layoutPanel.SuspendLayout();
			layoutPanel.Controls.Add(positiveActionLabel, 0, 0);
			layoutPanel.Controls.Add(negativeActionLabel, 1, 0);
			// AllowHtmlString lets each label render its href markup as a clickable link.
			foreach (LabelControl item in layoutPanel.Controls)
			{
				item.Margin = new Padding(4);
				item.AllowHtmlString = true;
			}
			layoutPanel.ResumeLayout();
			e.AlertForm.Controls.Add(layoutPanel);
		}
	}
}
