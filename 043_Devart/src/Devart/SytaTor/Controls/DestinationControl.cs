/*
 * Abstract base for destination editor controls: it declares the IDestination and
 * bindable-property members that each subclass must supply, and it owns the
 * BindablePropertyChanged event.
 */
using System;
using Devart.Shell.Controls;


namespace Devart.SytaTor.Controls
{
	public abstract class DestinationControl : ScalableControl, IDestination, IBindablePropertyProvider<DestinationProperty>
	{
		#region constructor

		protected DestinationControl()
		{
		}

		#endregion constructor

		#region IDestination Members

		/// <summary>
		/// Every member here is implemented by the subclass; DestinationDatabaseControl, for
		/// example, forwards most of them to its presenter.
		/// </summary>
		public abstract bool IsValid { get; }
		public abstract bool CanCopy { get; }
		public abstract bool IsBusy { get; }
		public abstract Devart.SytaTor.StorageTypes Type { get; }
		public abstract void CopyFrom(IDestination destination);
		public abstract bool Equals(IDestination destination);
		public abstract bool NeedChangeProvider(Devart.SytaTor.IMetadataProvider provider);

		#endregion IDestination Members

		#region BindableProperty Members

		public abstract object GetProperty(DestinationProperty propertyId);
		public abstract void SetProperty(DestinationProperty propertyId, object value);
		public abstract bool IsPropertySupported(DestinationProperty propertyId);
		public abstract void UpdateProperty(DestinationProperty property);

		public event EventHandler<PropertyChangedEventArgs<DestinationProperty>> BindablePropertyChanged;

		/// <summary>
		/// Subclasses raise the event through this helper because a field-like event can be invoked
		/// only inside the class that declares it; with no subscribers, nothing happens.
		/// </summary>
		protected void RaiseBindablePropertyChanged(DestinationProperty property)
		{
			if (BindablePropertyChanged != null)
			{
				BindablePropertyChanged(this, new PropertyChangedEventArgs<DestinationProperty>(property));
			}
		}

		#endregion BindableProperty Members
	}
}
