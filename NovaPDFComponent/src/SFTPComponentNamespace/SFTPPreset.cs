/*
 * Holds the SFTP upload values that SFTPComponent edits and sets their starting values in Default.
 */
using WAFramework;

namespace NovaPDFComponent.SFTPComponentNamespace
{
    /// <summary>
    /// Uploads the saved PDF (or SourceFile) to an SFTP server. Password (the base's) and SourcePassword
    /// are kept encrypted; the algorithm lists are comma-separated SSH names, empty for the defaults.
    /// </summary>
    public class SFTPPreset : Preset
    {
        public SFTPPreset()
        {
        }

        public SFTPPreset(SFTPPreset other)
            : base(other)
        {
        }

        public bool UseOriginalSourceFile { get; set; }
        public string SourceFile { get; set; }
        public string SourceUsername { get; set; }
        public string SourcePassword { get; set; }
        public string Server { get; set; }
        public int Port { get; set; }
        public string Username { get; set; }
        public string KeyFile { get; set; }
        public string DestinationFolder { get; set; }
        public bool KeepFileName { get; set; }
        public string DestinationFile { get; set; }
        public int Timeout { get; set; }
        public int ServerNotReadyRetries { get; set; }
        public int UploadSpeed { get; set; }
        public string Authentications { get; set; }
        public string Ciphers { get; set; }
        public string MACs { get; set; }
        public string Compressions { get; set; }

        /// <summary>
        /// Calls base.Default first, then sets every property declared here. The passwords become
        /// StoredPassword.Write of an empty string rather than a bare empty string.
        /// </summary>
        public override void Default()
        {
            base.Default();
            UseOriginalSourceFile = KeepFileName = true;
            SourceFile = SourceUsername = Server = Username = KeyFile = string.Empty;
            // The base Preset's Password is the destination password that SFTPComponent reads
            // under the "Password" key.
            SourcePassword = Password = StoredPassword.Write(string.Empty);
            DestinationFolder = DestinationFile = Authentications = Ciphers = MACs = Compressions = string.Empty;
            // 22 is the standard SSH port and lies inside ServerPortAtom's 1..65535 range.
            Port = 22;
            // 30 lies inside TimeoutAtom's 1..3600 range; the retries and upload speed below start
            // at 0, the lower end of their atoms' ranges.
            Timeout = 30;
            ServerNotReadyRetries = 0;
            UploadSpeed = 0;
        }
    }
}
