/*
 * Holds no value of its own: AttributeValue is read from and written to the model through the
 * converter. Writing raises AttributeValue changed and then runs OnAttributeValueChanged, which
 * re-applies attributes. Any model data change also re-raises AttributeValue, so bound editors
 * read it again.
 */
using Devart.SytaTor.UI.CommadLineSettingsEditor.Interfaces;
using System;

namespace Devart.SytaTor.UI.CommadLineSettingsEditor.ViewModels
{
	public class CmdAttributeValueViewModel : BaseViewModel
	{
		private CmdEditorBuilderModel model;
		private IAttributeValueConverter valueConverter;
		private GeneralAttributeProperties attributeProperties;
		public CmdAttributeValueViewModel(CmdEditorBuilderModel model, IAttributeValueConverter valueConverter)
		{
			this.model = model;
			model.ModelDataChanged += model_ModelDataChanged;
			this.valueConverter = valueConverter;
		}


		public GeneralAttributeProperties AttributeProperties
		{
			get { return attributeProperties; }
			set { attributeProperties = value; }
		}
		public object AttributeValue
		{
			get { return this.valueConverter.GetValueFromModel((CmdEditorBuilderModel)this.model); }
			set
			{
				this.valueConverter.SetValueToModel(this.model, value);
				OnPropertyChanged("AttributeValue");
				this.OnAttributeValueChanged();
			}
		}
		public CmdEditorBuilderModel Model { get { return model; } }
		public virtual IAttributeValueConverter ValueConverter { get { return valueConverter; } }

		void model_ModelDataChanged(object sender, EventArgs e)
		{
			OnPropertyChanged("AttributeValue");
		}

		/// <summary>
		/// An override that skips this base leaves the model's attributes unapplied after a write.
		/// </summary>
		public virtual void OnAttributeValueChanged()
		{
			Model.ApplyAttributes();
		}
	}
}
