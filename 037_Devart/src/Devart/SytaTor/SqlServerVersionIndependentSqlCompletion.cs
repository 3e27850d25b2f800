/*
 * Adds a SQL Server default schema to the default-owner map of an editor environment, passing all
 * other queries to the wrapped descriptor. The window host helper installs the wrapper only when
 * the environment implements the extended descriptor interface.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Linq;
using Devart.Common;
using Devart.Data.SqlServer;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.LanguageService;
using Devart.Shell;
using Devart.Shell.Common;
using Devart.Shell.Common.OptionGroup;
using Devart.Shell.UI;

namespace Devart.SytaTor
{
    /// <summary>
    /// A decorator: every member but GetDefaultOwners forwards to infoProvider unchanged.
    /// </summary>
    public class SqlServerEnvironmentDescriptor : IZalbeLiaEnvironmentDescriptorEx
    {
        protected IZalbeLiaEnvironmentDescriptorEx infoProvider;


        /// <summary>
        /// Not checked for null, so a null provider fails with NullReferenceException on the first
        /// member access.
        /// </summary>
        public SqlServerEnvironmentDescriptor(IZalbeLiaEnvironmentDescriptorEx infoProvider)
        {
            this.infoProvider = infoProvider;
        }

        public IDataConnectionSupport ConnectionSupport
        {
            get { return infoProvider.ConnectionSupport; }
        }

        public System.Guid FactoryId
        {
            get { return infoProvider.FactoryId; }
        }

        public string ActiveScope
        {
            get { return infoProvider.ActiveScope; }
        }

        public IList<string> LegalScopes
        {
            get { return infoProvider.LegalScopes; }
        }

        /// <summary>
        /// A schema already in the wrapped map is returned unchanged. Otherwise a copy gets one:
        /// from the open connection's "DefaultSchema" for the map's database, or "dbo" when there
        /// is no connection or it is closed; with no database
        /// named either, an empty one.
        /// </summary>
        public IDefaultNameMap GetDefaultOwners(Point position)
        {
            IDefaultNameMap tmp = infoProvider.GetDefaultOwners(position);

            // Only null triggers the fill, so an empty schema name already in the map is kept.
            if (tmp.GetCurrentOwner(DeclarationType.Schema) == null)
            {
                DefaultNameMap withSchema = new DefaultNameMap(tmp.GetCurrentOwners());
                // The database argument is read from the original map before the empty-string fill
                // below, so it can be null here.
                withSchema[DeclarationType.Schema] = infoProvider.ConnectionSupport != null && infoProvider.ConnectionSupport.IsOpen
                    ? infoProvider.ConnectionSupport.ServerInformation.GetProperty("DefaultSchema", new object[] { tmp.GetCurrentOwner(DeclarationType.Database) }).ToString()
                    : "dbo";
                if (withSchema.GetCurrentOwner(DeclarationType.Database) == null)
                    withSchema[DeclarationType.Database] = string.Empty; // none named: the script's own objects stand under an unnamed one
                tmp = withSchema;
            }

            return tmp;
        }

        /// <summary>
        /// Script state comes straight from the wrapped descriptor, without schema adjustment.
        /// </summary>
        public ISqlScriptState GetScriptState(Point position)
        {
            return infoProvider.GetScriptState(position);
        }
    }

    /// <summary>
    /// Editor window host that swaps in SqlServerEnvironmentDescriptor during environment
    /// adaptation.
    /// </summary>
    internal class SqlServerWindowHostHelper : ZalbeLiaWindowHostHelper
    {
        public SqlServerWindowHostHelper(IIocContainer container, ICodeEditor editor,
            IZalbeLiaEnvironmentDescriptor environment, Control nativeEditor)
            : base(container, editor, environment, nativeEditor)
        {
        }

        /// <summary>
        /// The wrapper requires the extended interface. Any other descriptor goes to the base
        /// adaptation and gets no default-schema filling.
        /// </summary>
        protected override IZalbeLiaEnvironmentDescriptor AdaptEnvironment(IZalbeLiaEnvironmentDescriptor environment)
        {
            if (environment is IZalbeLiaEnvironmentDescriptorEx)
            {
                return new SqlServerEnvironmentDescriptor((IZalbeLiaEnvironmentDescriptorEx)environment);
            }
            else
            {
                return base.AdaptEnvironment(environment);
            }
        }
    }
}
