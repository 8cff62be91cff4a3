using System;
using System.ServiceProcess;

namespace GM_WAVitalsService
{
  static class Program
  {
    /// <summary>
    /// Under the service host the service runs; from a console (or with "/console", as Mono
    /// reports no interactive session) it runs through RunAsApp.
    /// </summary>
    static void Main(string[] args)
    {
      if (Environment.UserInteractive || (args.Length > 0 && args[0] == "/console"))
      {
        new VitalsService().RunAsApp();
      }
      else
      {
        ServiceBase.Run(new VitalsService());
      }
    }
  }
}
