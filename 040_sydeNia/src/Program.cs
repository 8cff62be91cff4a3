using RenviVex;
using sydeNia.Aggregates;
using sydeNia.Configuration;
using System;
using System.Runtime.CompilerServices;
using System.Threading;

[assembly: InternalsVisibleTo("Hub.Tests")]

namespace sydeNia
{
    /// <summary>
    /// Console start of the hub: reads config_main.dat, creates the configured aggregate and runs it.
    /// </summary>
    class Program
    {
        const string PROJECT_NAME = "sydeNia";

        static void Main(string[] args)
        {
            Logger.Instance.SetProjectName(PROJECT_NAME);

            ConfigData_Main configDataMain = (ConfigData_Main)new ConfigManager_Main(PROJECT_NAME).ReadConfigFile();

            Aggregate aggregate = Aggregate.Factory.Create(configDataMain.AggType);
            aggregate.Initialize(Logger.Instance.log, configDataMain);
            aggregate.Start();

            Console.WriteLine("sydeNia (" + configDataMain.AggType + ") listening on " + configDataMain.ListeningIP + ":" + configDataMain.ListeningPort);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
