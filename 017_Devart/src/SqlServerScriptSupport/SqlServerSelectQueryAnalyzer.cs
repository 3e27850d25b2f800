/*
 * Adapts the base select-query analyzer so an empty name slot is filled with a default schema
 * owner before the base resolution runs.
 */
namespace SqlServerScriptSupport
{
    using Devart.SytaTor;
    using Devart.SytaTor.ScriptSupport;
    using Devart.Shell;

    internal class SqlServerSelectQueryAnalyzer : SelectQueryAnalyzer
    {
        public SqlServerSelectQueryAnalyzer(IIocContainer container) : base(container)
        {
        }

        protected override string GetDefaultOwner(DbObjectType objectType)
        {
            if (objectType == DbObjectType.Schema)
            {
                // Schemas use the second entry of the base's defaultOwners; other object types
                // keep the base rule.
                return defaultOwners[1];
            }
            return base.GetDefaultOwner(objectType);
        }

        protected override void ResolveDefaultNames(string[] names, ref int index, ref int count)
        {
            var length = names.Length;

            var previousCount = count;
            // For example, length 3 and count 2 gives count 3; since 3 > 2, index steps back one
            // and an empty name there gets the schema owner.
            count = previousCount + 1;
            if (length > previousCount)
            {
                index = index - 1;
                if (string.IsNullOrEmpty(names[index]))
                {
                    names[index] = GetDefaultOwner(DbObjectType.Schema);
                }
            }

            base.ResolveDefaultNames(names, ref index, ref count);
        }
    }
}
