/*
 * Uses the second entry of the default owner list as the owner for schemas, and fills an empty
 * schema name part before the base resolves the rest.
 */
using System;
using Devart.SytaTor;
using Devart.SytaTor.DbObjectModels;

namespace Devart.SytaTor.ScriptSupport.SqlServer
{
    internal class SqlSelectQueryAnalyzer : SelectQueryAnalyzer
    {
        public SqlSelectQueryAnalyzer(Shell.IIocContainer container)
            : base(container)
        {
        }

        protected override string GetDefaultOwner(DbObjectType type)
        {
            if (type == DbObjectType.Schema)
                return defaultOwners[1];
            return base.GetDefaultOwner(type);
        }

        protected override void ResolveDefaultNames(string[] names, ref int index, ref int offset)
        {
            // Moves offset forward and index back one slot. If there are more names than the old
            // offset and that slot is empty, it becomes the default schema owner.
            if (names.Length > offset++ && String.IsNullOrEmpty(names[--index]))
                names[index] = GetDefaultOwner(DbObjectType.Schema);
            base.ResolveDefaultNames(names, ref index, ref offset);
        }
    }
}
