/*
 * A button edit used as a search box. Its ApplyFilter event, ShowCount and UpdateFilter all
 * forward to its FilterEditRepositoryItem, which does the work.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.Accessibility;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraEditors.ViewInfo;
using System.Runtime.CompilerServices;
using DevExpress.Utils;
using DevExpress.LookAndFeel;
using DevExpress.XtraEditors.Drawing;

namespace Devart.Shell.Controls
{
	public class FilterEdit : ButtonEdit
	{
		public event EventHandler<ApplyFilterEventArgs> ApplyFilter
		{
			add
			{
				this.Properties.ApplyFilter += value;
			}
			remove
			{
				this.Properties.ApplyFilter -= value;
			}
		}

		[DefaultValue(false)]
		[Browsable(true)]
		public bool ShowCount
		{
			get
			{
				return this.Properties.ShowCount;
			}
			set
			{
				this.Properties.ShowCount = value;
			}
		}

		/// <summary>
		/// Must equal the name used in FilterEditRepositoryItem.Register so the editor and its item
		/// are paired.
		/// </summary>
		public override string EditorTypeName
		{
			get
			{
				return "FilterEdit";
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public FilterEditRepositoryItem Properties
		{
			get
			{
				// The cast relies on the registration pairing this editor with
				// FilterEditRepositoryItem.
				return (FilterEditRepositoryItem)base.Properties;
			}
		}

		public void UpdateFilter()
		{
			this.Properties.UpdateFilter();
		}

		/// <summary>
		/// Runs before the first use of the type, so the editor is registered before any instance
		/// creates its properties.
		/// </summary>
		static FilterEdit()
		{
			FilterEditRepositoryItem.Register();
		}
    }
}
