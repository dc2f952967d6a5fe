/*
 * A single-instance guard built on a named mutex in the session-local namespace. The constructor
 * opens the mutex if it exists; otherwise it creates the mutex with full control granted to
 * everyone and takes ownership. existingClient records whether another holder was there first, and
 * releaseMutex releases the mutex only when this instance owns it.
 */
using System;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Threading;

namespace Ops
{
    public class SingleClient
    {
        private Mutex mutex = null;
        public bool existingClient;
        public string Name;

        public SingleClient(string name)
        {            
            existingClient = false;
            try
            {
                try
                {
                    mutex = Mutex.OpenExisting(@"Local\" + name, MutexRights.FullControl);
                }
                catch (Exception)
                {
                }
            }
            catch (WaitHandleCannotBeOpenedException)
            {
            }

            if (mutex == null)
            {
                SecurityIdentifier sid = new SecurityIdentifier(WellKnownSidType.WorldSid, null);
                MutexSecurity mutexSecutiry = new MutexSecurity();
                MutexAccessRule mutexAccessRule = new MutexAccessRule(sid, MutexRights.FullControl, AccessControlType.Allow);
                mutexSecutiry.AddAccessRule(mutexAccessRule);
                bool createdNew = false;

                // If another process creates the name between the failed open and this call,
                // createdNew is false. The instance then counts as an existing client without
                // owning the mutex.
                mutex = new Mutex(false, @"Local\" + name, out createdNew, mutexSecutiry);
                Name = name;
                if (createdNew) mutex.WaitOne();
                existingClient = !createdNew;
            }
            else existingClient = true;
        }

        public void releaseMutex()
        {
            try
            {
                if (mutex != null)
                {
                    if (!existingClient) mutex.ReleaseMutex();
                    mutex.Dispose();
                    mutex.Close();
                    mutex = null;
                    existingClient = false;
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
