/*
 * Lists the three types this assembly exposes to the shell: its IoC registration, the security
 * manager module and an internals export type.
 */
using System;
using System.Collections.Generic;
using Devart.Shell.Integration.Interfaces;

namespace Devart.SytaTor.SecurityManager.MySql
{
    public class ExportModule : IExportModule
    {
        public IEnumerable<Type> GetExports()
        {
            return new[] { typeof(IocModuleRegistration), typeof(MySqlSecurityManagerModule), typeof(MySqlSecurityManagerInternals.MySqlSecurityExport) };
        }
    }
}
