/*
 * Shows a resizable dialog that lists source control repositories, describes the selected one, and
 * lets the user add, edit or delete repositories. The constructor builds the layout and then
 * assigns ViewModel, whose setter binds the list, the info label and the Edit and Delete buttons
 * to the RepositoryManagerViewModel, so selection, info text and button states all flow through
 * the view model's properties. Button clicks call the view model, or the shell's DeleteRepository
 * command, and then redraw the list. Keys and double-clicks on the list are routed to those same
 * buttons.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using Devart.SytaTor.VersionControl.ViewModels;
using Devart.Shell;
using Devart.Shell.Common.Utils;
using Devart.Shell.Controls;
using Devart.Windows.Forms;
using Devart.Windows.Forms.Utils;
using Devart.Windows.Forms.XtraEditors;
using Binding = System.Windows.Forms.Binding;
using Control = System.Windows.Forms.Control;
using GroupControl = DevExpress.XtraEditors.GroupControl;
using DXGroupBoxButton = DevExpress.XtraEditors.ButtonsPanelControl.GroupBoxButton;
using Padding = System.Windows.Forms.Padding;


namespace Devart.SytaTor.VersionControl
{
    public class RepositoryManagerForm : SizeableDialog
    {
        readonly DImageListBoxControl _repositoryList;
        readonly GroupControl _repositoryInfo;
        readonly DLabelControl _repositoryInfoLabel;
        readonly DSimpleButton _bNewRepository;
        readonly DSimpleButton _bEditRepository;
        readonly DSimpleButton _bDeleteRepository;
        readonly DSimpleButton _bOK;
        /// <summary>
        /// Set once, from the constructor, through the private ViewModel setter; every binding on
        /// the form reads from it.
        /// </summary>
        RepositoryManagerViewModel _viewModel;

        public RepositoryManagerForm(RepositoryManagerViewModel viewModel)
        {
            Name = "RepositoryManagerForm";
            Text = VersionControlRes.RepositoryManagerForm_this_Text;
            ClientSize = new Size(512, 384);
            // Size now includes the borders around the 512x384 client area, so the dialog can grow
            // but cannot shrink below its initial layout.
            MinimumSize = Size;

            // One controller serves both the list and the info group;
            // ToolTipController_GetActiveObjectInfo tells them apart by the control under the
            // mouse.
            var toolTip = new DToolTipController(new Container());
            toolTip.GetActiveObjectInfo += ToolTipController_GetActiveObjectInfo;

            var tlpMain = new DTableLayoutPanel
            {
                Padding = Paddings.DefaultMargin,
                Name = "tlpMain",
                RowCount = 3,
                ColumnCount = 2
            };
            // Column 0 and row 1 receive the 100 percent styles, so the list takes the space
            // gained when the dialog is resized.
            tlpMain.InitColumnStyles(2, (0, new ColumnStyle(SizeType.Percent, 100f)));
            tlpMain.InitRowStyles(3, (1, new RowStyle(SizeType.Percent, 100f)));
            // Paired with ResumeLayout at the end of the constructor, so the panel lays out once
            // instead of after every Controls.Add.
            tlpMain.SuspendLayout();

            //repository list
            var repositoriesLabel = new DLabelControl
            {
                Name = "lbRepositories",
                Text = VersionControlRes.RepositoryManagerForm_lbRepositories_Text
            };
            // Sticking the label to the bottom of row 0 keeps it directly above the list.
            tlpMain.Controls.Add(repositoriesLabel.Stick(AnchorStyles.Bottom), 0, 0);
            // MultiExtended lets the user select several repositories with Shift or Ctrl, and
            // DeleteRepository passes all of them to the delete command in one call.
            _repositoryList = new DImageListBoxControl
            {
                Name = "lbxRepositories",
                SelectionMode = SelectionMode.MultiExtended,
                HorizontalScrollbar = true,
                ToolTipController = toolTip
            };
            _repositoryList.KeyDown += ListBox_KeyDown;
            _repositoryList.MouseDoubleClick += ListBox_MouseDoubleClick;
            tlpMain.Controls.Add(_repositoryList, 0, 1);

            //info about selected repository
            _repositoryInfoLabel = new DLabelControl(true)
            {
                Name = "lbRepositoryInfo",
                Dock = DockStyle.Top,
                AllowHtmlString = true,
                AllowHtmlTextInToolTip = DevExpress.Utils.DefaultBoolean.True
            };

            var scrollableInfoControl = new DScrollableControl
            {
                Name = "scrollableControl",
                AutoScroll = true,
                Padding = new Padding(8)
            };
            scrollableInfoControl.Controls.Add(_repositoryInfoLabel);

            _repositoryInfo = new GroupControl
            {
                Name = "gbRepositoryInfo",
                Dock = DockStyle.Fill,
                Margin = Paddings.DefaultMargin,
                AllowHtmlText = true,
                Text = "<b>" + VersionControlSR.RepositoryInfo + "</b>",
                ToolTipController = toolTip
            };
            // This is the only custom header button, so index 0 on the next line refers to it.
            _repositoryInfo.CustomHeaderButtons.Add(new DXGroupBoxButton(VersionControlSR.Copy));
            _repositoryInfo.Images = ServiceManager.Images.ImageList;
            _repositoryInfo.CustomHeaderButtons[0].Properties.ImageIndex = 
                ServiceManager.Images.GetImageIndex(ImageIndexes.CopyToClipboard);
            _repositoryInfo.CustomButtonClick += CopyButton_CustomButtonClick;
            _repositoryInfo.Controls.Add(scrollableInfoControl);
            tlpMain.Controls.Add(_repositoryInfo, 0, 2);

            //add, edit, delete, OK buttons
            var buttonsPanel = new DTableLayoutPanel
            {
                Name = "tlpButtons",
                ColumnCount = 1,
                RowCount = 5
            };
            buttonsPanel.InitColumnStyles(1, (0, new ColumnStyle(SizeType.Percent, 100f)));
            // Row 3 absorbs the spare height, so New, Edit and Delete stay at the top and OK in
            // row 4 sits at the bottom.
            buttonsPanel.InitRowStyles(5, (3, new RowStyle(SizeType.Percent, 100f)));
            buttonsPanel.SuspendLayout();
            _bNewRepository = new DSimpleButton
            {
                Name = "btNew",
                Text = VersionControlRes.RepositoryManagerForm_btNew_Text
            };
            _bNewRepository.Click += NewRepository_Click;
            buttonsPanel.Controls.Add(_bNewRepository, 0, 0);
            _bEditRepository = new DSimpleButton
            {
                Name = "btEdit",
                Text = VersionControlRes.RepositoryManagerForm_btEdit_Text
            };
            _bEditRepository.Click += EditRepository_Click;
            buttonsPanel.Controls.Add(_bEditRepository, 0, 1);
            _bDeleteRepository = new DSimpleButton
            {
                Name = "btDelete",
                Text = VersionControlRes.RepositoryManagerForm_btDelete_Text
            };
            _bDeleteRepository.Click += DeleteRepository_Click;
            buttonsPanel.Controls.Add(_bDeleteRepository, 0, 2);
            // A DialogResult on the button closes the modal dialog with OK when it is clicked;
            // making it AcceptButton lets Enter do the same.
            _bOK = new DSimpleButton
            {
                Name = "btOk",
                Text = VersionControlRes.RepositoryManagerForm_btOk_Text,
                DialogResult = DialogResult.OK
            };
            AcceptButton = _bOK;
            buttonsPanel.Controls.Add(_bOK, 0, 4);
            buttonsPanel.ResumeLayout();
            // Spanning rows 1 and 2 places the button column beside both the list and the info
            // group.
            tlpMain.SetRowSpan(buttonsPanel, 2);
            tlpMain.Controls.Add(buttonsPanel, 1, 1);
            tlpMain.ResumeLayout();
            Controls.Add(tlpMain);

            // Must come after every control exists, because the setter binds them.
            ViewModel = viewModel;
        }

        public RepositoryManagerViewModel ViewModel
        {
            get => _viewModel;
            // Data source and member names are set before the SelectedValue binding, and the
            // default selection is made last, once every binding exists.
            private set
            {
                _viewModel = value;

                _repositoryList.ImageList = _viewModel.ImageList;
                _repositoryList.DataSource = _viewModel.RepositoryViewModels;
                // These property names on the list items are resolved at run time, so renaming
                // FullName or ImageIndex still compiles but breaks the display.
                _repositoryList.DisplayMember = "FullName";
                _repositoryList.ImageIndexMember = "ImageIndex";
                // Two-way binding of the selection to RepositoryViewModel; OnPropertyChanged
                // pushes each change to the view model at once rather than on validation.
                _repositoryList.DataBindings.Add("SelectedValue", _viewModel, "RepositoryViewModel",
                                                  true, DataSourceUpdateMode.OnPropertyChanged);

                var binding = new Binding("Text", _viewModel, "RepositoryInfoString", false,
                                          DataSourceUpdateMode.OnPropertyChanged);
                // The Format handler turns the plain text into colored HTML for display only; the
                // view model keeps the plain string, which is what the copy button puts on the
                // clipboard.
                binding.Format += RepositoryInfoLabel_Format;
                _repositoryInfoLabel.DataBindings.Add(binding);

                // Edit and Delete both follow CanEditRepository; New is never disabled by a
                // binding.
                _bEditRepository.DataBindings.Add("Enabled", _viewModel, "CanEditRepository", false,
                                              DataSourceUpdateMode.OnPropertyChanged);
                _bDeleteRepository.DataBindings.Add("Enabled", _viewModel, "CanEditRepository", false,
                                              DataSourceUpdateMode.OnPropertyChanged);

                // When nothing is selected but the list has items, the first one is selected so
                // the info panel has content on opening; an empty list leaves the selection null.
                if (_viewModel.RepositoryViewModel == null && _viewModel.RepositoryViewModels.Count > 0)
                {
                    _viewModel.RepositoryViewModel = _viewModel.RepositoryViewModels[0];
                }
            }
        }

        /// <summary>
        /// Matches the entry that HelpKeywords maps to the Repository_Manager_Dialog_Box topic.
        /// </summary>
        protected override string HelpKeyword => HelpKeywords.RepositoryManagerDialogBox;

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            // The form sets no CancelButton, so Escape is handled here; setting DialogResult on a
            // modal form closes it.
            if (e.KeyCode == Keys.Escape)
            {
                DialogResult = DialogResult.Cancel;
            }
        }

        /// <summary>
        /// Looks up the shell command by name and category and passes it the RepositoryInfo of
        /// every selected item; if the command is not registered, nothing happens. The cast holds
        /// because the list's data source is RepositoryViewModels.
        /// </summary>
        void DeleteRepository()
        {
            var command = ServiceManager.Commands.FindCommand("DeleteRepository", "VersionControl");
            if (command != null)
            {
                var list = new List<IRepositoryInfo>(_repositoryList.SelectedItems.Count);
                foreach (var item in _repositoryList.SelectedItems)
                {
                    var viewModel = (RepositoryViewModel) item;
                    list.Add(viewModel.RepositoryInfo);
                }
                ServiceManager.Commands.InvokeCommand(command, list);
            }
        }

        void ToolTipController_GetActiveObjectInfo(object sender, DevExpress.Utils.ToolTipControllerGetActiveObjectInfoEventArgs e)
        {
            if (e.SelectedControl == _repositoryInfo)
            {
                // Only the top-left 24x24 area of the group, scaled for DPI, shows the copy
                // tooltip; the return keeps the group from falling through to the list lookup
                // below.
                int checkRectSize = WinUtils.Scale(24);
                if (e.ControlMousePosition.X < checkRectSize && e.ControlMousePosition.Y < checkRectSize)
                {
                    e.Info = new DevExpress.Utils.ToolTipControlInfo(_repositoryInfo, DocumenterSR.CopyToClipboard);
                }
                return;
            }

            // A negative index means the mouse is not over any item, for example below the last
            // one.
            var hitIndex = _repositoryList.IndexFromPoint(e.ControlMousePosition);
            if (hitIndex < 0)
                return;

            var viewModel = (RepositoryViewModel)_repositoryList.GetItem(hitIndex);
            // The item's RepositoryInfo text becomes the tooltip body and its Name the title; the
            // view model object serves as the tooltip's key.
            e.Info = new DevExpress.Utils.ToolTipControlInfo(viewModel, viewModel.RepositoryInfo.ToString(), viewModel.Name);
        }

        void ListBox_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            _bEditRepository.PerformClick();
        }

        void ListBox_KeyDown(object sender, KeyEventArgs e)
        {
            // Keys.Add is the numeric keypad plus key; each shortcut goes through its button so
            // the button's handler runs unchanged.
            if (e.KeyCode == Keys.Add)
            {
                _bNewRepository.PerformClick();
                return;
            }
            if (e.KeyCode == Keys.Delete)
            {
                _bDeleteRepository.PerformClick();
                return;
            }
            if (e.KeyCode == Keys.Space)
            {
                _bEditRepository.PerformClick();
            }
        }

        void DeleteRepository_Click(object sender, EventArgs e)
        {
            DeleteRepository();
            // Refresh only redraws the list so changed names or icons show; it does not rebind the
            // data source.
            _repositoryList.Refresh();
        }

        void EditRepository_Click(object sender, EventArgs e)
        {
            ViewModel.EditRepository();
            _repositoryList.Refresh();
        }

        void NewRepository_Click(object sender, EventArgs e)
        {
            ViewModel.NewRepository();
            _repositoryList.Refresh();
        }

        void CopyButton_CustomButtonClick(object sender, DevExpress.XtraBars.Docking2010.BaseButtonEventArgs e)
        {
            try
            {
                // Clipboard.SetText rejects an empty string and can fail while another process
                // holds the clipboard; the empty catch swallows such failures and leaves the
                // dialog as it was.
                if (ViewModel.RepositoryInfoString != null)
                {
                    Clipboard.SetText(ViewModel.RepositoryInfoString);
                }
            }
            catch { }
        }

        /// <summary>
        /// Null or empty input comes back unchanged. Otherwise each name=value segment has its name
        /// wrapped in a color tag and ends with "; ". For example, "Path=C:\repo;Branch=main"
        /// becomes "&lt;color=R,G,B&gt;Path&lt;/color&gt;=C:\repo;
        /// &lt;color=R,G,B&gt;Branch&lt;/color&gt;=main; ".
        /// </summary>
        string FormatInfo(string info)
        {
            if (string.IsNullOrEmpty(info))
                return info;

            StringBuilder sb = new StringBuilder();
            // Uses the skin's link-text color so the names match the current theme; it is read
            // again on every format.
            var color = ServiceManager.VisualStyle.GetColor(SkinColors.HtmlLinkText);
            var tag = $"<color={color.R},{color.G},{color.B}>";
            info.Trim().Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries).ForEach(x =>
            {
                // Each segment splits at its first '='; a segment without one gets an empty value,
                // and text after a second '=' stays in the value.
                var pair = x.Split(new char[] { '=' }, 2);
                sb.Append(tag)
                .Append(pair[0])
                .Append("</color>")
                .Append("=")
                .Append(pair.Length > 1 ? pair[1] : string.Empty)
                .Append("; ");
            });

            return sb.ToString();
        }

        void RepositoryInfoLabel_Format(object sender, ConvertEventArgs e)
        {
            // A value that is not a string becomes null, and FormatInfo returns null unchanged.
            e.Value = FormatInfo(e.Value as string);
        }
    }
}
