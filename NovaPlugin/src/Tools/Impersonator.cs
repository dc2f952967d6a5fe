/*
 * Logs on with the given credentials and impersonates that user on the current thread until
 * Dispose. The constructor gets a logon token, wraps it in a WindowsIdentity and starts
 * impersonating. Dispose undoes this and then releases the identity and the token, in that order.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Security.Principal;

namespace NovaPlugin.Tools
{
    /// <summary>
    /// Runs the code inside its using block with the credentials of another user (the user of a
    /// network share); Dispose returns to the caller's own identity.
    /// </summary>
    public class Impersonator : IDisposable
    {
        /// <summary>
        /// With this logon type, the new credentials apply only to outbound network connections,
        /// and local access keeps the caller's identity. Windows supports it only with the WINNT50
        /// provider.
        /// </summary>
        private const int LOGON32_LOGON_NEW_CREDENTIALS = 9;
        private const int LOGON32_PROVIDER_WINNT50 = 3;

        private IntPtr token = IntPtr.Zero;
        private WindowsIdentity identity;
        private WindowsImpersonationContext context;

        public Impersonator(string userName, string domain, string password)
        {
            // SetLastError on the import makes GetLastWin32Error return LogonUser's own error
            // code. On failure the constructor throws before any identity or context exists.
            if (!LogonUser(userName, domain, password, LOGON32_LOGON_NEW_CREDENTIALS, LOGON32_PROVIDER_WINNT50, out token))
                throw new Win32Exception(Marshal.GetLastWin32Error());

            identity = new WindowsIdentity(token);
            context = identity.Impersonate();
        }

        public void Dispose()
        {
            // Undo runs first, so the thread is back on its own identity before the identity and
            // token behind the impersonation are released. A second Dispose does nothing, because
            // each field is reset after release.
            if (context != null)
            {
                context.Undo();
                context = null;
            }
            if (identity != null)
            {
                identity.Dispose();
                identity = null;
            }
            if (token != IntPtr.Zero)
            {
                CloseHandle(token);
                token = IntPtr.Zero;
            }
        }

        [DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        private static extern bool LogonUser(string lpszUsername, string lpszDomain, string lpszPassword, int dwLogonType, int dwLogonProvider, out IntPtr phToken);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool CloseHandle(IntPtr hObject);
    }
}
