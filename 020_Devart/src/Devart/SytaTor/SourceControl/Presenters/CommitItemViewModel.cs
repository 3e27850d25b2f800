/*
 * Wraps one ComparisonObject as a row of the commit list, copying its name, schema and object type
 * and labelling the kind of change. Source is read first and Target is the fallback, so at least
 * one of them must be non-null or the constructor throws.
 */
namespace Devart.SytaTor.SourceControl.Presenters {
	using Devart.SytaTor.SourceControl;
	using System;

	internal class CommitItemViewModel : ISourceControlItemViewModel {
		public CommitItemViewModel(ComparisonObject comparisonObject) {
			ComparisonObject = comparisonObject;

			ObjectName = comparisonObject.Source != null ? comparisonObject.Source.Name : comparisonObject.Target.Name;
			Owner = comparisonObject.Source != null ? comparisonObject.Source.SchemaName : comparisonObject.Target.SchemaName;
			// Source alone gives Add and Target alone gives Remove. When both sides exist, the
			// check below replaces this with Modify.
			ChangeType = comparisonObject.Source == null ? SourceControlSR.ChangeTypeRemoveDisplayText : SourceControlSR.ChangeTypeAddDisplayText;
			Type = comparisonObject.Source != null ? comparisonObject.Source.ObjectType : comparisonObject.Target.ObjectType;
			if (comparisonObject.Source != null && comparisonObject.Target != null) {
				ChangeType = SourceControlSR.ChangeTypeModifyDisplayText;
			}
		}

		public bool Checked { get; set; }
		public string Type { get; private set; }
		public string ObjectName { get; private set; }
		public string ChangeType { get; private set; }
		public string LastChanged { get; private set; }
		public string Owner { get; private set; }
		public ComparisonObject ComparisonObject { get; private set; }

		/// <summary>
		/// Each string equals its property's name, so renaming a property means updating its string
		/// too.
		/// </summary>
		public static string CheckedProperty = "Checked";
		public static string TypeProperty = "Type";
		public static string ObjectNameProperty = "ObjectName";
		public static string ChangeTypeProperty = "ChangeType";
		public static string OwnerProperty = "Owner";
		public static string LastChangedProperty = "LastChanged";
	}
}
