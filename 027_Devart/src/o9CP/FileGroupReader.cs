namespace o9CP
{
    using Devart.SytaTor;
    using Devart.SytaTor.DbObjectModels;
    using Devart.SytaTor.DbObjectModels.ObjectReferences;
    using Devart.SytaTor.DbObjectModels.SqlServer;
    using System;
    using System.Data;

    /// <summary>
    /// File group reader
    /// </summary>
    internal class FileGroupReader : l9eq
    {
        /// <summary>
        /// ctor
        /// </summary>
        public FileGroupReader()
            :base("FileGroup")
        { }

        /// <summary>
        /// Get query
        /// </summary>
        /// <param name="connType">Connection type</param>
        public override string GetQuery(string connType)
        {
            // This check comes first, so it throws even on servers where either query would
            // otherwise apply.
            if (this.y9NC())
                throw new NotSupportedException();
            // The legacy query reads sysfilegroups and derives is_default from status bit 0x10,
            // for example status 0x18 gives 1; type is always 'FG' there.
            if (!this.R9NO())
                return   
@"SELECT
  groupname AS name,
  'FG' AS type,
   CAST(status & 0x10 as BIT) is_default
FROM
  sysfilegroups WITH (NOLOCK)";
            return @"SELECT
  name, type, is_default
FROM
  sys.filegroups WITH (NOLOCK)";
        }

        /// <summary>
        /// Read data row
        /// </summary>
        /// <param name="reader">data reader</param>
        public override void Read(IDataReader reader)
        {
            // is_default must be readable as a boolean, so the legacy query casts it to BIT.
            this.Read(new SqlDbFileGroupModel(new ObjectModelName(this.Context.NameConverter), this.w9Ss())
            {
                IsDefault = reader.GetBoolean(reader.GetOrdinal("is_default")),
                FileGroupType = this.ParseFileGroupType(reader.GetString(reader.GetOrdinal("type"))),
            }, reader);
        }

        /// <summary>
        /// Convert a data space type code to a file group type
        /// </summary>
        /// <param name="type">data space type code</param>
        private SqlDbFileGroupType ParseFileGroupType(string type)
        {
            switch (type)
            {
                case "FD":
                    return SqlDbFileGroupType.FileStreamDataFileGroup;
                case "FG":
                    return SqlDbFileGroupType.FileGroup;
            }
            // Every code other than FD or FG, including null handling upstream, maps to
            // FileDataFileGroup.
            return SqlDbFileGroupType.FileDataFileGroup;
        }
    }
}
