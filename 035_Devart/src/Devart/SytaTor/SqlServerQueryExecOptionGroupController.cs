/*
 * Controls how the SQL Server query-execution options appear and are edited in an option grid. The
 * constructor builds one repository editor per kind of value. GetEditor hands these editors out by
 * option name, and SetValue turns the edited values back into typed properties on
 * SqlServerQueryExecOptionGroup. The names, visibility, enabling and default values are either
 * left at null/true/false or passed straight through to the group.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using Devart.SytaTor.Data;
using Devart.SytaTor.DbObjects;
using Devart.Shell;
using Devart.Shell.Controls;
using Devart.Shell.Utils;

namespace Devart.SytaTor
{
    internal sealed class SqlServerQueryExecOptionGroupController : IOptionGroupController, IOptionGroupEditorController
    {
        /// <summary>
        /// The integer spin editor for RowCount allows 0 to 999999999 in steps of 1.
        /// </summary>
        private RepositoryItemSpinEdit spinEditRowCount;
        /// <summary>
        /// This editor is shared by TextSize and QueryGovernorCostLimit, so both get the range 0 to
        /// int.MaxValue.
        /// </summary>
        private RepositoryItemSpinEdit spinEditTextSize;
        /// <summary>
        /// This is the only spin editor whose lower bound is -1.
        /// </summary>
        private RepositoryItemSpinEdit spinEditLockTimeout;
        private RepositoryItemLookUpEdit lookupEditIsolation;
        private RepositoryItemComboBox comboBoxEditPriority;
        /// <summary>
        /// The fallback editor is used for every option name that GetEditor does not list.
        /// </summary>
        private RepositoryItemCheckEdit checkEdit;

        public SqlServerQueryExecOptionGroupController()
        {
            checkEdit = new RepositoryItemCheckEdit();
            spinEditRowCount = new RepositoryItemSpinEdit();
            spinEditRowCount.MinValue = 0;
            spinEditRowCount.IsFloatValue = false;
            spinEditRowCount.Increment = 1;
            spinEditRowCount.MaxValue = 999999999;
            spinEditTextSize = new RepositoryItemSpinEdit();
            spinEditTextSize.IsFloatValue = false;
            spinEditTextSize.MinValue = 0;
            spinEditTextSize.MaxValue = int.MaxValue;
            spinEditLockTimeout = new RepositoryItemSpinEdit();
            spinEditLockTimeout.IsFloatValue = false;
            spinEditLockTimeout.MinValue = -1;
            spinEditLockTimeout.MaxValue = int.MaxValue;
            
            lookupEditIsolation = new RepositoryItemLookUpEdit();
            lookupEditIsolation.TextEditStyle = TextEditStyles.DisableTextEditor;
            lookupEditIsolation.AllowDropDownWhenReadOnly = DefaultBoolean.True;
            // Each enum value is the key and its SQL text from GetStringValue is the shown value.
            // Any member other than the three named in GetStringValue is displayed as "READ
            // COMMITTED".
            Dictionary<TransactionIsolationLevel, string> vals = new Dictionary<TransactionIsolationLevel, string>();
            foreach (TransactionIsolationLevel til in Enum.GetValues(typeof(TransactionIsolationLevel)))
            {
                vals.Add(til, til.GetStringValue());
            }
            lookupEditIsolation.DataSource = vals;
            // Because the value member is "Key", the editor's value is the
            // TransactionIsolationLevel itself, which is why SetValue can cast it directly.
            lookupEditIsolation.ValueMember = "Key";
            lookupEditIsolation.DisplayMember = "Value";
            lookupEditIsolation.ShowHeader = false;
            lookupEditIsolation.ShowFooter = false;
            lookupEditIsolation.PopupFormMinSize = new Size(100, 25);
            // The row count is set to the number of enum members, so every level fits in the
            // drop-down without scrolling.
            lookupEditIsolation.DropDownRows = vals.Count;
            lookupEditIsolation.PopupSizeable = false;
            lookupEditIsolation.Columns.Add(new LookUpColumnInfo("Value"));

            comboBoxEditPriority = new RepositoryItemComboBox();
            comboBoxEditPriority.TextEditStyle = TextEditStyles.DisableTextEditor;
            comboBoxEditPriority.AllowDropDownWhenReadOnly = DefaultBoolean.True;
            comboBoxEditPriority.Items.Clear();
            // The items are plain enum names, so the edited value is a string that SetValue turns
            // back into a value with Enum.Parse.
            comboBoxEditPriority.Items.AddRange(Enum.GetNames(typeof(DeadlockPriority)));
        }
        
        /// <summary>
        /// No option gets a custom name, display text or description from this controller; each of
        /// these three methods returns null.
        /// </summary>
        public string GetName(object context, IOptionGroup group, string name)
        {
            return null;
        }

        public string GetDisplayText(object context, IOptionGroup group, string name)
        {
            return null;
        }

        public string GetDescription(object context, IOptionGroup group, string name)
        {
            return null;
        }

        /// <summary>
        /// Every option is enabled and visible, whatever the context or name.
        /// </summary>
        public bool IsEnabled(object context, IOptionGroup group, string name)
        {
            return true;
        }

        public bool IsVisible(object context, IOptionGroup group, string name)
        {
            return true;
        }

        /// <summary>
        /// No option uses a special editor, and Edit below also returns false, so all editing goes
        /// through the editors from GetEditor.
        /// </summary>
        public bool HasSpecialEditor(object context, IOptionGroup group, string name)
        {
            return false;
        }

        public object GetDefaultValue(object context, IOptionGroup group, string name)
        {
            return group.GetDefaultValue(name);
        }

        public object GetValue(object context, IOptionGroup group, string name)
        {
            return group.GetValue(name);
        }

        /// <summary>
        /// The four integer options are read through value.ToString() and int.TryParse. Text such
        /// as "12a" fails to parse and leaves the property unchanged, yet the method still returns
        /// true. A null value would make ToString throw.
        /// </summary>
        public bool SetValue(object context, IOptionGroup group, string name, object value, IList<string> optionsToRefresh)
        {
        	int newTmp;
            switch (name)
            {
                case "RowCount":
                    if (!int.TryParse(value.ToString(), out newTmp))
                        break;
                    (group as SqlServerQueryExecOptionGroup).RowCount = newTmp;
                    break;
                case "TextSize":
                    if (!int.TryParse(value.ToString(), out newTmp))
                        break;
                    (group as SqlServerQueryExecOptionGroup).TextSize = newTmp;
                    break;
                case "LockTimeout":
                    if (!int.TryParse(value.ToString(), out newTmp))
                        break;
                    (group as SqlServerQueryExecOptionGroup).LockTimeout = newTmp;
                    break;
                case "QueryGovernorCostLimit":
                    if (!int.TryParse(value.ToString(), out newTmp))
                        break;
                    (group as SqlServerQueryExecOptionGroup).QueryGovernorCostLimit = newTmp;
                    break;
                // No parsing is needed because the lookup editor's value member is the enum key.
                case "TransactionIsolatonLevel":
                    (group as SqlServerQueryExecOptionGroup).TransactionIsolatonLevel = (TransactionIsolationLevel) value;
                    break;
                // The combo box supplies the member name as a string. Enum.Parse here is
                // case-sensitive, so the name must match a DeadlockPriority member exactly.
                case "DeadlockPriority":
                    (group as SqlServerQueryExecOptionGroup).DeadlockPriority =
                        (DeadlockPriority) Enum.Parse(typeof (DeadlockPriority), (string) value);
                    break;
                // Options not handled above, such as those edited with the check box, go to the
                // group unconverted.
                default:
                    group.SetValue(name, value);
                    break;
            }
            // True is returned for every name, including when parsing failed.
            return true;
        }

        public bool Edit(object context, IOptionGroup group, string name, IList<string> optionsToRefresh)
        {
            return false;
        }

        /// <summary>
        /// No change is ever vetoed.
        /// </summary>
        public bool OnValueChanging(object context, IOptionGroup group, string name, object newValue, IList<string> optionsToRefresh)
        {
            return true;
        }

        public RepositoryItem GetEditor(object context, IOptionGroup group, string name)
        {
            switch (name)
            {
                case "RowCount":
                    return spinEditRowCount;
                case "TextSize":
                case "QueryGovernorCostLimit":
                    return spinEditTextSize;
                case "LockTimeout":
                    return spinEditLockTimeout;
                case "TransactionIsolatonLevel":
                    return lookupEditIsolation;
                case "DeadlockPriority":
                    return comboBoxEditPriority;
                default:
                    return checkEdit;
            }
        }
    }
}
