/*
 * Serves as an abstract base for database provider factories: subclasses supply the name and the
 * editor, object editor and language service identifiers, while CreateObject turns a requested
 * type name into an object. The factory's Guid is the concrete subclass's type GUID, and it is
 * used both as the key of the service container that resolves the destination presenter and as the
 * provider type stamped on the created control.
 */
using System;
using Devart.Shell;
using System.ComponentModel.Design;
using Devart.Shell.Common;

namespace Devart.SytaTor
{
    public abstract class DatabaseProviderObjectFactory : IDatabaseProviderObjectFactory, IFactory
    {
        public abstract string Name { get; }
        #region factories

        public abstract Guid EditorFactoryId { get; }

        public abstract Guid ObjectEditorFactoryId { get; }

        public abstract Guid LanguageServiceId { get; }
        #endregion

        #region IFactory
        /// <summary>
        /// GetType() returns the runtime subclass, so each concrete factory reports its own GUID
        /// rather than that of this abstract class.
        /// </summary>
        public Guid Guid { get { return GetType().GUID; } }
        public IProductInfo ProductInfo
        {
            get { return productInfo; }
            set { productInfo = value; }
        }

        /// <summary>
        /// Unrecognised names throw NotSupportedException, so an override can handle its own names
        /// and fall back to base for the rest.
        /// </summary>
        public virtual object CreateObject(string objectType)
        {
            switch (objectType)
            {
                case "ProductInfo":
                    return ProductInfo;

                case "TableDestinationControl":
                case "TableDestinationControlBase":
                    return Instantiate(() =>
                    {
                        var control = new Controls.TableDestinationControl(false)
                        {
                            DestinationPresenter = ServiceManager.GetContainer(Guid).Resolve<UI.Interfaces.ITableDestinationPresenter>()
                        };
                        // Marks the control with this factory's Guid as its provider type.
                        control.SetProperty(DestinationProperty.ProviderType, Guid);
                        return control;
                    });

                default:
                    throw new NotSupportedException(string.Format(SR.DatabaseProviderObjectFactory_NotSupported, objectType));
            }
        }

        protected delegate object ObjectCreator();

        /// <summary>
        /// Runs the creator at once and returns its result unchanged.
        /// </summary>
        protected static object Instantiate(ObjectCreator creator)
        {
            return creator();
        }
        #endregion

        private IProductInfo productInfo;
    }
}
