/*
 * Shares one plink process among users identified by integer ids. The first added id starts the
 * process, and removing the last id stops it.
 */
using Devart.SytaTor;
using System.Collections.Generic;

namespace Devart.SytaTor.Provider
{
    internal class PlinkTunnel
    {
        private PlinkProcess process;

        private HashSet<int> users = new HashSet<int>();

        public PlinkTunnel(IPlinkArgument argument)
        {
            process = new PlinkProcess(argument);
        }

        public bool IsUnused
        {
            get
            {
                return users.Count == 0;
            }
        }

        public void AddUser(int id)
        {
            // Ids are kept in a set, so adding the same id twice counts once. EnsureStarted also
            // restarts a process that has exited.
            users.Add(id);
            EnsureStarted();
        }

        public void RemoveUser(int id)
        {
            users.Remove(id);
            if (IsUnused)
            {
                process.Stop();
            }
        }

        private void EnsureStarted()
        {
            if (!process.IsRunning)
            {
                process.Start();
            }
        }
    }
}
