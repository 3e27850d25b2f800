/*
 * Runs the SSMS connection import through an Isolated wrapper and returns the sorted list of
 * server instance names.
 */
using System.Collections.Generic;

namespace Devart.SytaTor.SqlServer
{
    public static class SsmsServersGetter
    {
        public static List<string> GetServers()
        {
            using (var isolatedGetter = new Isolated<SsmsConnectionsGetter>())
            {
                return isolatedGetter.Instance.Import();
            }
        }

    }
}
