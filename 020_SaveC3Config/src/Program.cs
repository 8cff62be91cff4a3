/*
 * Makes a backup of a config file kept under the machine-wide application data folder by copying
 * it to a second file in the same folder.
 */
using System;
using System.IO;

namespace SaveC3Config
{
    class Program
    {
        static void Main(string[] args)
        {
            string commonAppData = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            string configPath = Path.Combine(commonAppData, @"LanleDex Group LLC\sydeNia\e3_config.dat");
            string backupPath = Path.Combine(commonAppData, @"LanleDex Group LLC\sydeNia\e3_config_prev.dat");

            try
            {
                if (File.Exists(configPath))
                {
                    // Passing true overwrites any earlier backup, and the empty catch swallows any
                    // failed copy, so the program exits quietly either way.
                    File.Copy(configPath, backupPath, true);
                }
            }
            catch
            {
                // Ignore exceptions
            }
        }
    }
}
