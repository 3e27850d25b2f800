/*
 * Lets the user pick the encoding for one file. The caller sets Path and Encoding before showing
 * the dialog. OnShown fills the combo with an auto-detect entry followed by the system encodings,
 * then preselects the entry matching Encoding. OnClosed writes the choice back to Encoding only
 * when the dialog ends with OK: null for auto-detect, otherwise an Encoding built from the chosen
 * entry.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.IO;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using Devart.Shell.Controls;
using Devart.Shell.Utils;

namespace Devart.Shell.Forms
{
	partial class ChooseFileEncodingDialog : SizeableDialog
	{
	    /// <summary>
	    /// Shared by every dialog instance; FillItems adds this exact object, so the IndexOf call
	    /// in OnShown finds it and it stands for "auto-detect" (null Encoding).
	    /// </summary>
	    static ChooseFileItem firstItem = new ChooseFileItem(null);

	    private Encoding encoding;


		public ChooseFileEncodingDialog()
		{
            InitializeComponent();
            // Replaces the designer's literal captions with resource strings before the fonts are
            // set.
            InitializeControls();

		    SuspendLayout();
		    lbFilePath.Font = WinUtils.FontTahoma;
		    lbEncoding.Font = WinUtils.FontTahoma;
		    cbEncodings.Font = WinUtils.FontTahoma;
		    btOK.Font = WinUtils.FontTahoma;
		    btCancel.Font = WinUtils.FontTahoma;
		    ResumeLayout(true);
		}

        public Encoding Encoding
        {
            get { return encoding; }
            set { encoding = value; }
        }

	    public string Path
	    {
            get { return lbFilePath.Text; }
            set { lbFilePath.Text = value; }
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);

            // Items are appended here rather than in the constructor, so the list is built only
            // when the dialog is actually displayed.
            FillItems(cbEncodings.Properties.Items);

            // A null Encoding selects the auto-detect entry. Otherwise the entry is found by
            // comparing code pages (Mono names every EncodingInfo by a resource key), and SelectedIndex is left at -1 when no entry matches.
            if (encoding == null)
                cbEncodings.SelectedIndex = cbEncodings.Properties.Items.IndexOf(firstItem);
            else
            {
                int index = -1;
                for (int i = 0; i < cbEncodings.Properties.Items.Count; i++)
                {
                    ChooseFileItem item = (ChooseFileItem)cbEncodings.Properties.Items[i];
                    if (item.EncodingInfo != null && item.EncodingInfo.CodePage == encoding.CodePage)
                    {
                        index = i;
                        break;
                    }
                }

                cbEncodings.SelectedIndex = index;    
            }
        }
	    
        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);

            // On Cancel, or when nothing is selected, Encoding keeps the value the caller
            // supplied.
            if (DialogResult == DialogResult.OK && cbEncodings.SelectedItem != null)
            {
                EncodingInfo ei = ((ChooseFileItem)cbEncodings.SelectedItem).EncodingInfo;
                if (ei == null)
	                Encoding = null;
                else
                {
                    // The Encoding is rebuilt from the entry's name, so the caller gets a new
                    // instance rather than the one passed in.
                    Encoding = Encoding.GetEncoding(ei.Name);
                }
            }
        }

        private void InitializeControls()
        {
            lbEncoding.Text = VsControlsRes.ChooseFileEncodingDialog_lbEncoding_Text;
            btOK.Text = VsControlsRes.ChooseFileEncodingDialog_btOK_Text;
            btCancel.Text = VsControlsRes.ChooseFileEncodingDialog_btCancel_Text;
            Text = VsControlsRes.ChooseFileEncodingDialog_this_Text;
        }

        /// <summary>
        /// Combo entry wrapping an EncodingInfo; a null EncodingInfo marks the auto-detect entry,
        /// and ToString supplies the text the combo shows.
        /// </summary>
        class ChooseFileItem
        {
            public EncodingInfo EncodingInfo;

            public ChooseFileItem(EncodingInfo ei)
            {
                EncodingInfo = ei;
            }

            public override string ToString()
            {
                if (EncodingInfo == null)
                    return VsShellSR.EncodingAutoDetect;
                else
                    return EncodingInfo.DisplayName;
            }
	    }

        private void FillItems(IList items)
        {
	        items.Add(firstItem);
	        foreach (EncodingInfo info in FileUtils.GetSystemEncodings(true))
	        {
	            items.Add(new ChooseFileItem(info));
	        }
        }

	}
}
