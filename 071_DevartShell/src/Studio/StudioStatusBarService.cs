/*
 * Drives the main form's status bar. It shows a text panel, a progress caption and bar, an
 * animated glyph and a caret-position panel. Each public call is funnelled into OnStatusAction,
 * which is invoked directly on the UI thread or posted there through BeginInvoke from other
 * threads. When no main form or BarManager is available, the service runs in a fake mode: it
 * builds no panels, ignores every action and reports itself as hidden. Visibility follows the
 * "ShowStatusBar" option in the "Shell" group, and text colours follow the current skin.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;

using Devart.Shell.Common;
using Devart.Shell.Resources;

using DevExpress.LookAndFeel;
using DevExpress.Skins;
using DevExpress.XtraBars;
using DevExpress.XtraEditors.Repository;

namespace Devart.Shell.Studio
{	

	/// <summary>
	/// Has the same signature as OnStatusAction, so that method can be posted through BeginInvoke.
	/// The action goes first and the payload array becomes args.
	/// </summary>
	public delegate void StatusBarActionDelegate(StatusAction action, params object[] args);

	public class StudioStatusBarService : IStatusBarService
	{
		private Bar statusBar;
		
		private BarEditItem textPanel = new BarEditItem();
		private RepositoryItemTextEdit textPanelEdit = new RepositoryItemTextEdit();
		private BarStaticItem progressTextPanel = new BarStaticItem();
		private BarEditItem progressEditItem = new BarEditItem();
		private RepositoryItemProgressBar repositoryProgress = new RepositoryItemProgressBar();
		private BarStaticItem animationPanel = new BarStaticItem();
		private BarItemLink animationPanelLink;
		private BarStaticItem caretPosPanel = new BarStaticItem();
		private Bitmap animation;
		private EventHandler frameChangedEventHandler;
		/// <summary>
		/// Used to decide whether a call must be marshalled to the UI thread. It is assigned even
		/// in fake mode.
		/// </summary>
		private ISynchronizeInvoke synchronizingObject;
		private StatusBarActionDelegate statusActionHandler;
		/// <summary>
		/// True when no BarManager was obtained. In that case statusBar and every link stay unset,
		/// so every path that touches them first checks this flag.
		/// </summary>
		private bool isFake;

		public StudioStatusBarService()
		{
			BarManager manager = null;
			if (ServiceManager.IsServiceLoaded(typeof(IMainForm)))
			{
				manager = (BarManager)((IMainForm)ServiceManager.GetService(typeof(IMainForm))).BarManager;
			}
          	isFake = manager == null;
			if (!isFake)
			{
				statusBar = manager.StatusBar;

				manager.Items.Add(textPanel);
				textPanel.Border = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
				textPanel.Edit = textPanelEdit;
				textPanel.AutoFillWidth = true;
				textPanel.Enabled = false;
				textPanel.ShowInCustomizationForm = false;
				textPanelEdit.AutoHeight = true;
				textPanelEdit.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;

				statusBar.ItemLinks.Add(textPanel);

				manager.Items.Add(progressTextPanel);
				progressTextPanel.AutoSize = BarStaticItemSize.Spring;
				progressTextPanel.Border = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
				progressTextPanel.PaintStyle = BarItemPaintStyle.CaptionGlyph;
				progressTextPanel.RightIndent = 2;
				progressTextPanel.TextAlignment = StringAlignment.Near;
				progressTextPanel.ShowInCustomizationForm = false;
				// The progress caption and bar start hidden. SetProgress swaps them with the text
				// panel.
				statusBar.ItemLinks.Add(progressTextPanel).Visible = false;

				manager.Items.Add(progressEditItem);
				progressEditItem.Border = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
				progressEditItem.Edit = repositoryProgress;
				progressEditItem.EditHeight = 12;
				progressEditItem.Width = 150;
				progressEditItem.ShowInCustomizationForm = false;
				statusBar.ItemLinks.Add(progressEditItem).Visible = false;

				manager.Items.Add(animationPanel);
				animationPanel.AutoSize = BarStaticItemSize.Content;
				animationPanel.Border = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
				animationPanel.LeftIndent = 2;
				animationPanel.PaintStyle = BarItemPaintStyle.CaptionGlyph;
				animationPanel.ShowInCustomizationForm = false;

				animationPanelLink = statusBar.ItemLinks.Add(animationPanel);
				animationPanelLink.Visible = false;
				// Kept in a field so that the same delegate instance is passed to
				// ImageAnimator.Animate and StopAnimate, and is used again for re-posting in
				// FrameChanged.
				frameChangedEventHandler = new EventHandler(FrameChanged);

				manager.Items.Add(caretPosPanel);
				caretPosPanel.AutoSize = BarStaticItemSize.Content;
				caretPosPanel.Border = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
				caretPosPanel.LeftIndent = 2;
				caretPosPanel.TextAlignment = StringAlignment.Center;
				caretPosPanel.PaintStyle = BarItemPaintStyle.CaptionGlyph;
				caretPosPanel.Width = 150;
				caretPosPanel.ShowInCustomizationForm = false;
				caretPosPanel.Glyph = new Bitmap(1, 18);
				statusBar.ItemLinks.Add(caretPosPanel);

				IOptionService optionService = ServiceManager.GetService<IOptionService>();

				this.Visible = (bool)optionService.GetValue("Shell", "ShowStatusBar");
				optionService.OptionsChanged += optionService_OptionsChanged;

				ServiceManager.VisualStyle.StyleChanged += VisualStyleChanged;
				SetupVisualStyles();
				// Copies the links' current visibility, including the hidden progress and
				// animation links, into the bar's persisted layout info.
				UpdatePersistInfo();
			}
			this.synchronizingObject = ServiceManager.SyncInvoke;

			this.statusActionHandler = new StatusBarActionDelegate(OnStatusAction);
		}
	
		private void UpdatePersistInfo()
		{
            foreach (LinkPersistInfo persistInfo in this.statusBar.LinksPersistInfo)
            {
                persistInfo.Visible = persistInfo.Link.Visible;
            }
		}

		public Bitmap Animation
		{
			get
			{
				return this.animation;
			}
			set
			{
				// Does nothing when the same bitmap is set again. Otherwise the change is applied
				// on the UI thread, where SetAnimation also stores the new field value.
				if (!Object.ReferenceEquals(this.animation, value))
				{
					if (this.synchronizingObject.InvokeRequired)
					{
						this.synchronizingObject.BeginInvoke(this.statusActionHandler, new object[] { StatusAction.Animation, new object[] { value } });					
					}
					else
					{
						OnStatusAction(StatusAction.Animation, new object[] { value });
					}
				}
			}
		}

		public bool Visible
		{
			get 
			{ 
				if (isFake)
				{
					return false;
				}
				return this.statusBar.Visible; 
			}
			// Ignored in fake mode. Otherwise the bar is written only when the value actually
			// differs.
			set 
			{
				if (!isFake)
				{
					if (value != this.statusBar.Visible)
					{
						this.statusBar.Visible = value;
					}
				}
			}
		}
		
		#region IStatusBarService Members

		public void SetText(string text)
		{
			SetText(text, false);
		}

		/// <summary>
		/// Posted asynchronously from other threads, so the text may appear after this call
		/// returns.
		/// </summary>
		public void SetText(string text, bool highLight)
		{
			if (this.synchronizingObject.InvokeRequired)
			{
				this.synchronizingObject.BeginInvoke(statusActionHandler, new object[] { StatusAction.SetText, new object[] { text, highLight } });
			}
			else
			{
				OnStatusAction(StatusAction.SetText, new object[] { text, highLight });
			}
		}

		public void SetLineColumnChar(int line, int column, int character)
		{
			if (this.synchronizingObject.InvokeRequired)
			{
				// As with the other actions, the payload (line, column, character) is wrapped in an
				// inner array. OnStatusAction reads args[0..2] as
				// line, column and character in both paths.
				this.synchronizingObject.BeginInvoke(this.statusActionHandler, new object[] { StatusAction.SetLineColumnChar, new object[] { line, column, character } });
			}
			else
			{
				OnStatusAction(StatusAction.SetLineColumnChar, new object[] { line, column, character });
			}
		}

		/// <summary>
		/// The panels only change while inProgress is true. Passing false just hides the progress
		/// links and shows the text panel again.
		/// </summary>
		public void Progress(bool inProgress, string label, int complete, int total)
		{
			if (this.synchronizingObject.InvokeRequired)
			{
				this.synchronizingObject.BeginInvoke(this.statusActionHandler, new object[] { StatusAction.Progress, new object[] { inProgress, label, complete, total } });
			}
			else
			{
				OnStatusAction(StatusAction.Progress, new object[] { inProgress, label, complete, total });
			}
		}

		/// <summary>
		/// Empties the text panel and the caret caption, going through the same thread check as the
		/// other actions.
		/// </summary>
		public void Clear()
		{
			if (this.synchronizingObject.InvokeRequired)
			{
				this.synchronizingObject.BeginInvoke(this.statusActionHandler, new object[] { StatusAction.Clear, null });
			}
			else
			{
				OnStatusAction(StatusAction.Clear, new object[] { });
			}
		}

		/// <summary>
		/// Detaches the option and style handlers. Either service may already be gone, so each is
		/// looked up with TryGetService and skipped if missing.
		/// </summary>
		public void Unload()
		{
			IOptionService optionService = ServiceManager.TryGetService<IOptionService>();
			if (optionService != null)
			{
				optionService.OptionsChanged -= optionService_OptionsChanged;
			}

			IVisualStyleService visualService = ServiceManager.TryGetService<IVisualStyleService>();
			if (visualService != null)
			{
				visualService.StyleChanged -= VisualStyleChanged;
			}
		}

		#endregion

		/// <summary>
		/// Resets the text panel to the skin's default status-bar foreground over a transparent
		/// back colour. This is also how highlighting is removed.
		/// </summary>
		private void SetupVisualStyles()
		{
			this.textPanelEdit.Appearance.ForeColor = BarSkins.GetSkin(UserLookAndFeel.Default)[BarSkins.SkinStatusBar].GetAppearanceDefault().ForeColor;
			this.textPanelEdit.Appearance.BackColor = System.Drawing.Color.Transparent;
			this.textPanel.Refresh();
		}

		private void VisualStyleChanged(object sender, EventArgs e)
		{
			SetupVisualStyles();
		}

		/// <summary>
		/// Runs on the UI thread and unpacks args by position for each action. In fake mode it
		/// returns before touching any panel.
		/// </summary>
		private void OnStatusAction(StatusAction action, params object[] args)
		{
			if (isFake)
			{
				return;
			}
			switch (action)
			{
				case StatusAction.Animation:
					SetAnimation(args[0] as Bitmap);
					break;
				case StatusAction.SetLineColumnChar:
					this.caretPosPanel.Caption = string.Format(CultureInfo.CurrentCulture, ShellSR.CaretPosition, args[0], args[1], args[2]);
					break;
				case StatusAction.SetText:
					InternalSetText(args[0] as string, (bool)args[1]);
					break;
				case StatusAction.Clear:
					this.SetText(string.Empty);
					this.caretPosPanel.Caption = "";
					break;
				case StatusAction.Progress:
					SetProgress((bool)args[0], (string)args[1], (int)args[2], (int)args[3]);
					break;
			}
		}

		/// <summary>
		/// A non-null bitmap replaces the glyph and shows the panel. The old bitmap is stopped from
		/// animating first. The new one is animated only if ImageAnimator reports it can be. Null
		/// hides the panel and stops the old animation.
		/// </summary>
		private void SetAnimation(Bitmap newAnimation)
		{
			if (null != newAnimation)
			{
				if (ImageAnimator.CanAnimate(this.animation))
				{
					ImageAnimator.StopAnimate(this.animation, frameChangedEventHandler);
				}
				this.animationPanel.Glyph = newAnimation;
				if (ImageAnimator.CanAnimate(newAnimation))
				{
					ImageAnimator.Animate(newAnimation, frameChangedEventHandler);
				}
				this.animationPanelLink.Visible = true;
			}
			else
			{
				this.animationPanelLink.Visible = false;
				this.animationPanel.Glyph = null;
				if (ImageAnimator.CanAnimate(this.animation))
				{
					ImageAnimator.StopAnimate(this.animation, frameChangedEventHandler);
				}
			}
			this.animation = newAnimation;
		}

		private void InternalSetText(string text, bool highLight)
		{
			// Highlighted text uses the visual-style marker colours when that service is
			// registered, and the system highlight colours otherwise. Plain text goes back to the
			// skin default.
			if (ServiceManager.IsServiceRegistered<IVisualStyleService>() && highLight)
			{
				this.textPanelEdit.Appearance.ForeColor = ServiceManager.VisualStyle.GetColor(SkinColors.StatusBarMarkerForeground);
				this.textPanelEdit.Appearance.BackColor = ServiceManager.VisualStyle.GetColor(SkinColors.StatusBarMarkerBackground);
			}
			else if (highLight)
			{
				this.textPanelEdit.Appearance.ForeColor = System.Drawing.SystemColors.HighlightText;
				this.textPanelEdit.Appearance.BackColor = System.Drawing.SystemColors.Highlight;
			}
			else
			{
				SetupVisualStyles();
			}

			// The text is shown with one leading space, so "Ready" appears as " Ready".
			this.textPanel.EditValue = " " + text;
			this.textPanel.Refresh();
		}

		/// <summary>
		/// With inProgress true, for example ("Loading", 3, 10), the caption becomes "Loading", the
		/// bar maximum 10 and the value 3. The link loop then shows exactly one side: the text
		/// panel or the progress pair.
		/// </summary>
		private void SetProgress(bool inProgress, string text, int complete, int total)
		{
			if (inProgress)
			{
				this.progressTextPanel.Caption = text;
				this.repositoryProgress.Maximum = total;
				this.progressEditItem.EditValue = complete;
			}

			foreach (BarItemLink link in this.statusBar.ItemLinks)
			{
				if (object.ReferenceEquals(link.Item, this.textPanel))
				{
					link.Visible = !inProgress;
				}
				else if (object.ReferenceEquals(link.Item, this.progressTextPanel) || object.ReferenceEquals(link.Item, this.progressEditItem))
				{
					link.Visible = inProgress;
				}
			}
		}

		/// <summary>
		/// ImageAnimator raises this off the UI thread, so the call is re-posted before
		/// UpdateFrames advances the frame and the link is repainted.
		/// </summary>
		private void FrameChanged(object sender, EventArgs e)
		{
			if (synchronizingObject.InvokeRequired)
			{
				this.synchronizingObject.BeginInvoke(frameChangedEventHandler, new object[] { sender, e });
				return;
			}

			ImageAnimator.UpdateFrames(this.animation);
			if (this.animationPanelLink != null)
			{
				this.animationPanelLink.Invalidate();
			}
		}

		/// <summary>
		/// Only the "Shell" group is handled, and the status bar's visibility is re-read from its
		/// "ShowStatusBar" value.
		/// </summary>
		void optionService_OptionsChanged(object sender, OptionsChangedEventArgs args)
		{
			if (args.OptionGroupId == "Shell")
			{
				this.Visible = args.OptionGroup.GetValue<bool>("ShowStatusBar");
			}
		}
	}
}
