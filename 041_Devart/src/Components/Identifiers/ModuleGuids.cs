/*
 * Holds three fixed module Guid identifiers, parsed once when the class is first used.
 */
using System;
namespace Components.Identifiers {
    static class ModuleGuids {
        public static readonly System.Guid ModuleIdTextEditor = new Guid("{A400785A-ABFC-4E69-AC95-047527AEF76A}");
        /// <summary>
        /// Lowercase hex digits here parse to the same Guid as uppercase.
        /// </summary>
        public static readonly System.Guid PrimaryModuleId = new Guid("{304B2744-D8B8-45a7-AAD6-D77D64DC8934}");
        public static readonly System.Guid SecondaryModuleId = new Guid("{5BB66C15-B1AC-472b-A260-E9A338FC5AE6}");
    }
}
