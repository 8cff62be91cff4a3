using ZalsaNex;

namespace CVLWatchDog
{
    /// <summary>
    /// One watched program: its endpoint, executable (File, in folder Path, from the registry),
    /// how to start it, and whether its link to the aggregate (the hub) is checked.
    /// </summary>
    class WDProcess
    {
        public ApplicationEndpoint Endpoint { get; private set; }
        public string File { get; private set; }
        public string Path { get; private set; }
        public bool IsHidden { get; private set; }
        public string Arguments { get; private set; }
        public bool CheckAggConnection { get; private set; }

        public WDProcess(ApplicationEndpoint ep, string file, string path, bool isHidden, string args, bool checkAggConnection)
        {
            Endpoint = ep;
            File = file;
            Path = path;
            IsHidden = isHidden;
            Arguments = args;
            CheckAggConnection = checkAggConnection;
        }
    }
}
