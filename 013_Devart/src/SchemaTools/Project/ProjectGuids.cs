/*
 * Exposes one fixed project type identifier as a shared read-only Guid.
 */
using System;

namespace SchemaTools.Project {
    internal static class ProjectGuids {
        public static readonly Guid ProjectTypeId = new Guid("0A7C82A1-6407-4DDB-8F5C-CF70985BCB1E");
    }
}
