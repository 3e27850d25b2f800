/*
 * Supplies editors and values for the CopyDatabase option group in an options grid.
 * MaxParallelCopying gets an integer spin editor limited to 1 through 20 and is written through
 * the typed CopyDatabaseOptions property. Every other option gets a shared check box editor and is
 * written by name. Values and defaults are read straight from the group. Names, descriptions and
 * display text return null, all options are visible and enabled, and every change is accepted.
 */
using System;
using System.Collections.Generic;

using DevExpress.XtraEditors.Repository;

using Devart.SytaTor;
using Devart.SytaTor.Interfaces;
using Devart.SytaTor.Interfaces.SchemaTools;
using Devart.SytaTor.SchemaTools;
using Devart.Shell;
using Devart.Shell.Controls;
using Devart.Windows.Forms.XtraEditors.Repository;

namespace Devart.SytaTor.SchemaTools.CopyDatabase
{
	public class CopyDatabaseOptionGroupController : IOptionGroupEditorController, IOptionGroupController
	{
		private readonly RepositoryItemCheckEdit checkEdit;
		private readonly DRepositoryItemSpinEdit spinEditMaxParallelCopying;

		public CopyDatabaseOptionGroupController()
		{
			// One instance of each editor is created here and returned for every request.
			checkEdit = new RepositoryItemCheckEdit();
			spinEditMaxParallelCopying = new DRepositoryItemSpinEdit()
			{
				IsFloatValue = false,
				MaxValue = 20,
				MinValue = 1,
			};
		}

		public RepositoryItem GetEditor(object context, IOptionGroup group, string name)
		{
			if (name == nameof(CopyDatabaseOptions.MaxParallelCopying))
				return spinEditMaxParallelCopying;
			return checkEdit;
		}

		public bool Edit(object context, IOptionGroup group, string name, IList<string> optionsToRefresh)
		{
			return false;
		}

		public object GetDefaultValue(object context, IOptionGroup group, string name)
		{
			return group.GetDefaultValue(name);
		}

		public string GetDescription(object context, IOptionGroup group, string name)
		{
			return null;
		}

		public virtual string GetDisplayText(object context, IOptionGroup group, string name)
		{
			return null;
		}

		public string GetName(object context, IOptionGroup group, string name)
		{
			return null;
		}

		public object GetValue(object context, IOptionGroup group, string name)
		{
			return group.GetValue(name);
		}

		public bool HasSpecialEditor(object context, IOptionGroup group, string name)
		{
			return name == nameof(CopyDatabaseOptions.MaxParallelCopying);
		}

		public bool IsEnabled(object context, IOptionGroup group, string name)
		{
			return true;
		}

		public bool IsVisible(object context, IOptionGroup group, string name)
		{
			return true;
		}

		public bool OnValueChanging(object context, IOptionGroup group, string name, object newValue, IList<string> optionsToRefresh)
		{
			return true;
		}

		public bool SetValue(object context, IOptionGroup group, string name, object value, IList<string> optionsToRefresh)
		{
			if (name == nameof(CopyDatabaseOptions.MaxParallelCopying))
			{
				((CopyDatabaseOptions)group).MaxParallelCopying = Convert.ToInt32(value);
			}
			else
				group.SetValue(name, value);

			return true;
		}
	}
}
