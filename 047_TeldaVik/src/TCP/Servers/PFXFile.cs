namespace TeldaVik.TCP.Servers
{
    /// <summary>
    /// Certificate file (PKCS#12) and its password for a TLS server.
    /// </summary>
    public class PFXFile
    {
        public string FilePath { get; }
        public string Password { get; }

        public PFXFile(string filePath, string password)
        {
            FilePath = filePath;
            Password = password;
        }
    }
}
