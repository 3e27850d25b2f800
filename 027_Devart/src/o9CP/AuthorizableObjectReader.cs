namespace o9CP
{
    using Devart.SytaTor;
    using Devart.SytaTor.DbObjectModels;
    using Devart.SytaTor.DbObjectModels.SqlServer;
    using System.Data;
    using System.Linq;

    /// <summary>
    /// A base reader for objects that have an owner
    /// </summary>
    internal abstract class AuthorizableObjectReader : l9eq
    {
        /// <summary>
        /// ctor
        /// </summary>
        /// <param name="tag">reader tag</param>
        public AuthorizableObjectReader(string tag)
            : base(tag)
        { }

        /// <summary>
        /// Read properties from data reader
        /// </summary>
        /// <param name="model">model to fill</param>
        /// <param name="reader">data reader</param>
        protected override void Read(IDbObjectModel model, IDataReader reader)
        {
            // The base reader fills the common properties first; the owner is resolved only when
            // the check passes, since the owner column is expected only then.
            base.Read(model, reader);
            if (this.R9NO())
            {
                ((ISqlAuthorizableModel)model).Owner = this.G9SX(reader.GetString(reader.GetOrdinal("owner")),
                    DbObjectType.User | DbObjectType.DatabaseRole | DbObjectType.ApplicationRole, null);
            }
        }
    }
}
