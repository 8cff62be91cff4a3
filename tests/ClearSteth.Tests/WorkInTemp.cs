namespace ClearSteth.Tests
{
    static class WorkInTemp
    {
        // The logger writes to "C:\ProgramData\...", a name in the working folder under Mono: work in a temp folder.
        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Init() => TestSupport.WorkInTemp("clearsteth_run");
    }
}
