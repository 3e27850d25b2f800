/*
 * Defines a provider that reads the SQL object at a position. It returns either the object's text,
 * chosen by ObjectProviderTextType and defaulting to None, or its model, optionally narrowed by a
 * BitSet, along with connection and database context.
 */
using System.Threading.Tasks;
using Devart.Shell.Common;

namespace Devart.SytaTor.ZalbeLia
{

    public enum ObjectProviderTextType
    {
        None,
        Alter,
        Ddl,
        AlterFromExec
    }

    public interface ISqlObjectProvider
    {
        System.Guid ProviderId { get; }

        IDataConnectionSupport ConnectionSupport { get; }

        string DatabaseName { get; }

        Task<string> GetObjectTextByPos(ObjectProviderTextType textType = ObjectProviderTextType.None);

        Task<IDbObjectModel> GetObjectModelByPos(BitSet type);

        Task<IDbObjectModel> GetObjectModelByPos();
    }
}
