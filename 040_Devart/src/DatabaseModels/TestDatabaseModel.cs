/*
 * Extends the SQL Server database model with two Version values, primary and secondary, kept in
 * the base model's property bag instead of in fields of its own. Each getter and setter pair reads
 * and writes the same byte key.
 */
namespace DatabaseModels
{
    using System;
    using System.Runtime.CompilerServices;
    using Devart.SytaTor;
    using Devart.SytaTor.DbObjectModels;
    using Devart.SytaTor.DbObjectModels.SqlServer;

    internal class TestDatabaseModel : SqlDatabaseModel
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public TestDatabaseModel(ObjectModelName name, ILocation location) : base(name, location: location)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Version GetPrimaryVersion()
        {
            // Key 0xfe is shared only with SetPrimaryVersion, and the secondary pair uses 0xff, so
            // changing one key without its partner splits the pair.
            return base.Properties.GetProperty<Version>((byte) 0xfe);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetPrimaryVersion(Version value)
        {
            base.Properties.SetProperty<Version>((byte) 0xfe, value);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Version GetSecondaryVersion()
        {
            return base.Properties.GetProperty<Version>((byte) 0xff);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetSecondaryVersion(Version value)
        {
            base.Properties.SetProperty<Version>((byte) 0xff, value);
        }
    }
}
