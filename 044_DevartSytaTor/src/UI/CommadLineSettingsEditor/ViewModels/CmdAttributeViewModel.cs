/*
 * Builds one row of the attribute tree. Each row wraps a GeneralAttributeProperties, an optional
 * value editor and a parent link, and a composite row also holds children. A row counts as enabled
 * only when its own flag, its properties' IsEnabled and every ancestor are enabled. A change
 * pushes that state to the model for the row and, for composites, for all descendants, then
 * notifies the direct children. On each model data change, a row re-evaluates its dependency
 * checker and sets IsAttributeEnabled from it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using DevExpress.Xpf.Editors;
using Devart.SytaTor.UI;
using System.Windows.Controls;
using Devart.SytaTor.UI.CommadLineSettingsEditor.TemplateSelectors;
using Devart.Shell;

namespace Devart.SytaTor.UI.CommadLineSettingsEditor.ViewModels
{
	public class CmdAttributeViewModel : BaseViewModel
	{
		private GeneralAttributeProperties attributeProperties;
		private CmdAttributeViewModel parent;
		private CmdAttributeValueViewModel attributeValueViewModel;
		private CmdEditorBuilderModel model;
		private string customAttributeToolTip;
		private AttributeDependebcyCheker attributeDependebcyCheker;
		/// <summary>
		/// The properties object is shared with the value view model, which reads it for input
		/// state; ApplyAttributes runs once for each row constructed.
		/// </summary>
		public CmdAttributeViewModel(GeneralAttributeProperties attributeProperties, CmdEditorBuilderModel model, CmdAttributeViewModel parent, CmdAttributeValueViewModel attributeValueViewModel)
		{
			this.attributeProperties = attributeProperties;
			this.attributeValueViewModel = attributeValueViewModel;

			this.model = model;
			model.ModelDataChanged += model_ModelDataChanged;
			this.parent = parent;

			if (attributeValueViewModel !=null)
			{ attributeValueViewModel.AttributeProperties = attributeProperties; }

			model.ApplyAttributes();
		}

		

		public virtual string AttributeName { get { return attributeProperties.AttributeName; } }

		/// <summary>
		/// A non-empty custom tooltip wins; otherwise the text is looked up by AttributeKey and may
		/// be null.
		/// </summary>
		public virtual string AttributeToolTip
		{
			get
			{
				if (!string.IsNullOrEmpty(this.CustomAttributeToolTip))
					return CustomAttributeToolTip;
				return GetAttributeToolTip(AttributeKey);
			}
		}
		public string CustomAttributeToolTip
		{
			get { return customAttributeToolTip; }
			set { customAttributeToolTip = value; }
		}
		public virtual bool IsHelpVisible { get { return true; } }
		public virtual int ChildrenCount { get { return 0; } }
		public int HelpImageIndex { get { return 1; } }
		/// <summary>
		/// Indents by 16 per level: a grandchild of a root row gets a left margin of 32.
		/// </summary>
		public Thickness AttributeThickness { get { return new Thickness(NestingLevel * 16, 0, 0, 0); } }

		protected CmdAttributeViewModel Parent { get { return parent; } }
		protected int NestingLevel { get { return Parent == null ? 0 : 1 + Parent.NestingLevel; } }
		
		public string AttributeKey { get { return attributeProperties.AttributeKey; } }

		public CmdEditorBuilderModel Model { get { return model; } }
		/// <summary>
		/// A GeneralAttributeProperties.IsAttributeEnabled model wrapper
		/// </summary>
		public bool IsAttributeEnabled
		{
			get { return attributeProperties.IsAttributeEnabled; }
			set
			{
				// The early return on an unchanged value keeps the model-change handler from
				// raising events and writing to the model on every model change.
				if (value == attributeProperties.IsAttributeEnabled) return;
				attributeProperties.IsAttributeEnabled = value;
				OnPropertyChanged("IsAttributeEnabled");
				OnPropertyChanged("IsEnabled");
				this.ChangeAttributeEnabledStatus();
				this.UpdateChildrenEnabledStates();
			}
		}

		public bool IsFocusable { get { return attributeValueViewModel != null; } }

		public bool IsEnabled
		{
			get
			{
				// Walks up through the parents, so disabling any ancestor makes every row below it
				// report disabled.
				return IsAttributeEnabled && attributeProperties.IsEnabled && (Parent == null ? true : Parent.IsEnabled);
			}
			set
			{
				// Unlike IsAttributeEnabled, this setter has no equality check: it always pushes
				// the state to the model and notifies.
				attributeProperties.IsEnabled = value;
				this.ChangeAttributeEnabledStatus();
				OnPropertyChanged("IsEnabled");
				this.UpdateChildrenEnabledStates();
			}
		}
		/// <summary>
		/// A GeneralAttributeProperties.IsOptional model wrapper
		/// </summary>
		public bool IsOptional
		{
			get { return attributeProperties.IsOptional; }
			set
			{
				attributeProperties.IsOptional = value;
				OnPropertyChanged("IsOptional");
			}
		}

		public string SharedGroupName { get { return attributeProperties.SharedGroupName; } }

		public virtual CmdAttributeValueViewModel AttributeValueViewModel { get { return attributeValueViewModel; } }
		public virtual IList<CmdAttributeViewModel> ChildrenAttributes { get { return null; } }


		/// <summary>
		/// Used at each model data change. It is called with Model.Parameters and its result
		/// becomes IsAttributeEnabled; when it is null, the row is enabled again.
		/// </summary>
		public AttributeDependebcyCheker GetAttributeDependencyCheker
		{
			get { return attributeDependebcyCheker; }
			set
			{
				attributeDependebcyCheker = value;
			}
		}

		public void RaisePropertyChanged(string propertyName) { OnPropertyChanged(propertyName); }

		public virtual void Add(CmdAttributeViewModel child) { }
		public virtual void Remove(CmdAttributeViewModel child) { }
		protected internal virtual void ChangeAttributeEnabledStatus()
		{
			if (Model != null)
				this.Model.SetAttributeEnabledStatus(AttributeKey, IsEnabled);
		}
		protected virtual void UpdateChildrenEnabledStates() { }

		/// <summary>
		/// Descriptions come from the provider for MainAttributeKey. If that set lacks
		/// attributeKey, the model's descriptions are used instead of it, not merged with it.
		/// Returns null when the chosen set has no entry.
		/// </summary>
		internal string GetAttributeToolTip(string attributeKey)
		{

			IDictionary<string, string> resultDescriptions =
				ServiceManager.GetService<ICommandLineService>().GetCommandLineProvider(attributeProperties.MainAttributeKey).GetOptionsDescription(attributeProperties.MainAttributeKey,
					CommandLineOutputFormatType.StartPageTopic);

			if (!resultDescriptions.ContainsKey(attributeKey))
				resultDescriptions = model.GetAttributeDescriptions();

			string result = null;
			resultDescriptions.TryGetValue(attributeKey, out result);
			return result;
		}

		void model_ModelDataChanged(object sender, EventArgs e)
		{
			IsAttributeEnabled = GetAttributeDependencyCheker != null ? GetAttributeDependencyCheker(Model.Parameters) : true;
		}
	}

	public class CmdCompositeAttributeViewModel : CmdAttributeViewModel
	{
		private ObservableCollection<CmdAttributeViewModel> childrenAttributes;
		public CmdCompositeAttributeViewModel(GeneralAttributeProperties attributeProperties, CmdEditorBuilderModel model, CmdAttributeViewModel parent, CmdAttributeValueViewModel AttributeValue)
			: base(attributeProperties, model, parent, AttributeValue)
		{
			this.childrenAttributes = new ObservableCollection<CmdAttributeViewModel>();
		}

		
		/// <summary>
		/// Counts every descendant: two children, one of which has three children of its own, gives
		/// 2 + 3 = 5.
		/// </summary>
		public override int ChildrenCount { get { if(childrenAttributes!=null)
			{ 
				var count = childrenAttributes.Count;

				foreach (var item in childrenAttributes)
				{ count += item.ChildrenCount; }

				return count;
			}
			return base.ChildrenCount;
		 } }

		public override IList<CmdAttributeViewModel> ChildrenAttributes { get { return childrenAttributes; } }
		public override void Add(CmdAttributeViewModel child) { childrenAttributes.Add(child); }
		public override void Remove(CmdAttributeViewModel child) { childrenAttributes.Remove(child); }

		/// <summary>
		/// Only direct children are notified; each child's IsEnabled getter reads this row through
		/// Parent.
		/// </summary>
		protected override void UpdateChildrenEnabledStates()
		{
			if (childrenAttributes != null)
			{
				foreach (var childrenAttribute in childrenAttributes)
					childrenAttribute.RaisePropertyChanged("IsEnabled");
			}
		}
		/// <summary>
		/// Recurses through all descendants, because their IsEnabled depends on this row's, and the
		/// model receives a status for each key.
		/// </summary>
		protected internal override void ChangeAttributeEnabledStatus()
		{
			base.ChangeAttributeEnabledStatus();
			foreach (var item in childrenAttributes)
			{ item.ChangeAttributeEnabledStatus(); }
		}
	}
}
