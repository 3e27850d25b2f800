using System;

namespace Devart.SytaTor.Controls
{
  /// <summary>
  /// Where a copy or export writes to: its kind of storage, whether it is valid and busy, whether it can take a copy,
  /// and the changes of its properties.
  /// </summary>
  public interface IDestination
  {
    StorageTypes Type { get; }

    bool IsValid { get; }

    bool CanCopy { get; }

    bool IsBusy { get; }

    object GetProperty(DestinationProperty property);

    void SetProperty(DestinationProperty property, object value);

    bool NeedChangeProvider(IMetadataProvider provider);

    bool ContentEquals(IDestination destination);

    void SetupContent(IDestination destination);

    event EventHandler<Devart.Shell.PropertyChangedEventArgs<DestinationProperty>> PropertyChanged;
  }
}
