using System;
using System.Runtime.CompilerServices;
using Devart.SytaTor.Controls;
using Devart.Shell;
using Devart.Shell.Utils;

namespace Devart.SytaTor
{
  /// <summary>
  /// Implements a base abstract class from which all database providers inherit. The DatabaseProviderObjectFactory class defines common methods that encapsulate the finding, opening, and working with database servers.
  /// </summary>
  public abstract class DatabaseProviderObjectFactory : IDatabaseProviderObjectFactory, IFactory
  {
    
    /// <summary>
    /// Returns the database provider name.
    /// </summary>
    /// <value>
    /// Contains a string value with the database provider's friendly name..
    /// </value>
    public abstract string Name { get; }

    /// <summary>
    /// Returns the GUID of the SQL editor factory.
    /// </summary>
    /// <value>
    /// Contains a GUID value that specifies the SQL editor factory.
    /// </value>
    public abstract Guid EditorFactoryId { get; }

    /// <summary>
    /// Returns the GUID of the SQL editor.
    /// </summary>
    /// <value>
    /// Contains a GUID value that specifies the SQL editor.
    /// </value>
    public abstract Guid LanguageServiceId { get; }

    /// <summary>
    /// Returns the module's GUID.
    /// </summary>
    /// <value>
    /// Contains a GUID value that specifies the module's GUID.
    /// </value>
    public Guid Guid
    {
      // This is the GUID of the runtime subclass, not of this base class, so each provider reports
      // its own identifier.
      [MethodImpl(MethodImplOptions.NoInlining)]get {	return GetType().GUID; }
    }

    /// <summary>
    /// Stays null until assigned. "ProductInfo" requests return whatever is stored here.
    /// </summary>
    private IProductInfo productInfo;

    /// <summary>
    /// Specifies the provider's product.
    /// </summary>
    /// <value>
    /// Specifies the database provider's product. Returns the IProductInfo object.
    /// </value>
    public IProductInfo ProductInfo
    {
      [MethodImpl(MethodImplOptions.NoInlining)]get { return productInfo; }
      [MethodImpl(MethodImplOptions.NoInlining)]set { productInfo = value; }
    }

    /// <summary>
    /// Creates a factory's object.
    /// </summary>
    /// <param name="objectType">
    /// Specifies a type of the requested object. Allows requesting objects of the following types:<list>
    /// <item>ProductInfo - requests the DatabaseProviderInfo object.</item>
    /// <item>TableDestinationControlBase (or TableDestinationControl) - requests a control compatible with the TableDestinationControlBase interface.</item>
    /// </list>
    /// </param>
    /// <returns>
    /// Returns an instance of the object requested in <i>objectType</i>.
    /// </returns>
    [MethodImpl(MethodImplOptions.NoInlining)]public virtual object CreateObject(string objectType)
    {
      // Subclasses override this to add object types and can call the base version for the types
      // listed below.
      switch (objectType)
      {
        case "ProductInfo": return ProductInfo;
        // Both names give the same result, a new control on every call.
        case "TableDestinationControl":
        case "TableDestinationControlBase": return Instantiate(delegate()
            {
              TableDestinationControl tableDestinationControl = new TableDestinationControl();
              // The control is tagged with the subclass's GUID so that it is tied to the provider
              // that created it.
              tableDestinationControl.SetProperty(DestinationProperty.ProviderGuid, Guid);
              return tableDestinationControl;
            });
      }
      // Any unlisted name, including null, ends here.
      throw new NotSupportedException(string.Format(SR.DatabaseProviderObjectFactory_NotSupported, objectType));
    }

    /// <summary>
    /// Creation is routed through a delegate so subclasses can build objects in the same way.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]protected static object Instantiate(ObjectCreator creator)
    {
      return creator();
    }

    /// <summary>
    /// Initializes a new instance of the DatabaseProviderObjectFactory class.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]protected DatabaseProviderObjectFactory()
    {
    }

    protected delegate object ObjectCreator();
  }
}
