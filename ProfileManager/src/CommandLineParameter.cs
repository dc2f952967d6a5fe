/*
 * Plain value struct that holds each command-line setting as a raw string; every field stays null
 * until it is assigned.
 */
namespace ProfileManager
{
    public struct CommandLineParameter
    {
        public string OemID;
        public string Port;
        public string Mode;
        public string SaveGUID;
        public string NewGUID;
        public string FormName;
        public string FilePath;
        public string PrinterName;
        public string WindowHandle;
        public string ActiveProfile;
    }
}
