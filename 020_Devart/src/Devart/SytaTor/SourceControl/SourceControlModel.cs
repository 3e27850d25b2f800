/*
 * Shared state for source control: the link, options, three lists of comparison objects split by
 * kind of change, three dependency maps and a free-form property bag. The constructor creates
 * empty lists and an empty bag, while the dependency maps stay null until assigned. The lists
 * themselves can't be replaced from outside, only their contents changed.
 */
namespace Devart.SytaTor.SourceControl
{
    using System.Collections;
    using System.Collections.Generic;

    using global::System.Linq;

    internal class SourceControlModel
    {
        public SourceControlModel()
        {
            this.LocallyChangedObjects = new List<ComparisonObject>();
            this.RemotelyChangedObjects = new List<ComparisonObject>();
            this.ConflictedObjects = new List<ComparisonObject>();
            this.Properties = new Dictionary<string, object>();
        }

        public DatabaseToVersionControlLink Link { get; set; }

        public ISourceControlOptions Options { get; set; }

        public IList<ComparisonObject> LocallyChangedObjects { get; private set; }

        public IList<ComparisonObject> RemotelyChangedObjects { get; private set; }

        public IList<ComparisonObject> ConflictedObjects { get; private set; }

        public IDictionary<IDbObject, IList<DependencyInfo>> DatabaseDependencies { get; set; }

        public IDictionary<IDbObject, IList<DependencyInfo>> DatabaseFolderDependencies { get; set; }

        public IDictionary<IDbObject, IList<DependencyInfo>> SourceFolderDependencies { get; set; }

        public IDictionary<string, object> Properties { get; set; }
    }
}
