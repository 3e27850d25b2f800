/*
 * Repository item behind FilterEdit. Edits to the value are buffered, and each buffered change
 * calls UpdateFilter. UpdateFilter raises ApplyFilter with the current text, lets the handlers
 * fill in counts, and then updates the count button. The Delete button, also bound to Escape,
 * clears the value, which triggers a new filtering pass.
 */
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Drawing;
using DevExpress.XtraEditors.Registrator;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraEditors.ViewInfo;
using System;
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.Utils;
using System.Runtime.CompilerServices;
using DevExpress.LookAndFeel;

namespace Devart.Shell.Controls
{
	[UserRepositoryItem("Register")]
	public class FilterEditRepositoryItem : RepositoryItemButtonEdit
	{
		public const bool DefaultCountVisibility = false;

		private bool _showCount;

		/// <summary>
		/// Backing delegate for ApplyFilter. It is changed only through compare-exchange loops.
		/// </summary>
		private EventHandler<ApplyFilterEventArgs> _onApplyFilter;

		public override string EditorTypeName
		{
			get
			{
				return "FilterEdit";
			}
		}

		/// <summary>
		/// Clicking this button is handled in RaiseButtonClick, which clears the text.
		/// </summary>
		public EditorButton DeleteButton { get; private set; } = new EditorButton(ButtonPredefines.Delete)
		{
			IsLeft = false,
			ToolTip = ControlsSR.ClearFilter,
			Shortcut = new KeyShortcut(Keys.Escape),
			IsDefaultButton = true
		};

		/// <summary>
		/// A disabled, display-only button that stays hidden until UpdateFilter shows it.
		/// </summary>
		public EditorButton CountButton { get; private set; } = new EditorButton(ButtonPredefines.Glyph)
		{
			IsLeft = false,
			Enabled = false,
			IsDefaultButton = true,
			Visible = false
		};

		[DefaultValue(false)]
		[Browsable(true)]
		public bool ShowCount { get
            {
                return this._showCount;
            }
            set { this._showCount = value; }
        }

		/// <summary>
		/// Needs OwnerEdit to be non-null, so the item must be attached to an editor before
		/// UpdateFilter or a Delete click runs.
		/// </summary>
		private string Text
		{
			get
			{
				if (this.OwnerEdit.EditValue == null)
					return string.Empty;

                return Convert.ToString(this.OwnerEdit.EditValue);
			}
            set { this.OwnerEdit.EditValue = (object) value; }
        }

		[MethodImpl(MethodImplOptions.NoInlining)]
		public FilterEditRepositoryItem()
		{
			this.BeginInit();
			this.EditValueChangedFiringMode = EditValueChangedFiringMode.Buffered;
			// This static property is assigned through the type name, so the 600 ms delay applies
			// to every buffered repository item, not only this one.
			RepositoryItem.EditValueChangedFiringDelay = 600;
			// In Buffered mode the filter runs after typing pauses rather than on every keystroke.
			this.EditValueChanged += (System.EventHandler)((_, __) => this.UpdateFilter());
            this.NullValuePrompt = ControlsSR.Search;
            this.NullValuePromptShowForEmptyValue = true;

            Buttons.Add(CountButton);
            Buttons.Add(DeleteButton);

			this.EndInit();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void Register()
		{
			// Maps the "FilterEdit" name to the editor, item, view info and painter types.
			EditorRegistrationInfo.Default.Editors.Add(new EditorClassInfo("FilterEdit", typeof(FilterEdit), typeof(FilterEditRepositoryItem), typeof(ButtonEditViewInfo), (BaseEditPainter)new ButtonEditPainter(), true, null));
		}

		public void UpdateFilter()
		{
			// Handlers fill FilteredCount and TotalCount on these args. The caption shows whatever
			// values are left after every handler has run.
			ApplyFilterEventArgs args = new ApplyFilterEventArgs(Text);
			_onApplyFilter?.Invoke(this, args);
			// The count is shown only when ShowCount is on and the search text is non-empty.
			this.CountButton.Visible = this.ShowCount && !string.IsNullOrEmpty(Text);
            this.CountButton.Caption = string.Format(GlossaryRes.QuantitiesOf, args.FilteredCount, args.TotalCount);
		}

		public event EventHandler<ApplyFilterEventArgs> ApplyFilter
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			add
			{
				// If another thread replaced the delegate between the read and the swap,
				// CompareExchange returns the newer value and the loop retries.
				var current = _onApplyFilter;
				EventHandler<ApplyFilterEventArgs> comparand;
				do
				{
					comparand = current;
					EventHandler<ApplyFilterEventArgs> updated = (EventHandler<ApplyFilterEventArgs>)Delegate.Combine(comparand, value);
					current = System.Threading.Interlocked.CompareExchange(ref _onApplyFilter, updated, comparand);
				}
				while (current != comparand);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			remove
            {
				var current = _onApplyFilter;
				EventHandler<ApplyFilterEventArgs> comparand;
				do
				{
					comparand = current;
					EventHandler<ApplyFilterEventArgs> updated = (EventHandler<ApplyFilterEventArgs>)Delegate.Remove(comparand, value);
					current = System.Threading.Interlocked.CompareExchange(ref _onApplyFilter, updated, comparand);
				}
				while (current != comparand);
			}
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void RaiseButtonClick(ButtonPressedEventArgs e)
		{
			base.RaiseButtonClick(e);
			if (e.Button == this.DeleteButton)
            {
				// Clearing the value raises a buffered edit-value change, which re-runs
				// UpdateFilter with empty text.
				Text = string.Empty;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static FilterEditRepositoryItem()
        {
            Register();
        }
    }
}
