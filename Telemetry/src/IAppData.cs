using System;

namespace Telemetry
{
    /// <summary>
    /// What ControlsManagement asks the program it records: the OEM, the profile service's
    /// address, the names and version for the telemetry paths, and the extra path parts of the
    /// control that changed.
    /// </summary>
    public interface IAppData
    {
        string GetOemID();
        string GetRemoteAddress();
        string GetPredefinedSelectedValue();
        void SetEmptyPredefinedSelectedValue();
        string GetAppName();
        string GetProductName();
        Version GetAppVersion();
        string GetAdditionalInfo();
        string GetSecondAdditionalInfo();
        bool IsUserInteraction();
    }
}
