/*
 * Walks every folder below a fixed data root, copies each config.dat beside itself as
 * _prevconfig.dat, and moves e3_config.dat out of folders ending in "encounterconnection" into a
 * sydeNia folder under the root. Run drives the walk, and CopyFile and DeleteFile turn any
 * exception into a false result so one bad folder does not stop the rest. Outcomes go to the
 * console through log.
 */
using System;
using System.Linq;
using System.IO;

namespace BackupAllConfigFiles
{
    class Program
    {
        string ProgramData = @"C:\ProgramData\LANLEDEX GROUP LLC";
        static void Main(string[] args)
        {
            new Program().Run(args);
        }

        /// <summary>
        /// Returns true only when the file existed and was removed; a null path becomes "", which
        /// File.Exists rejects, so it returns false.
        /// </summary>
        bool DeleteFile(string path)
        {
            bool result = false;
            path = path == null ? "" : path.Trim();
            try
            {
                if (File.Exists(path))
                {
                    File.Delete(path);
                    result = true;
                }
            }
            catch
            {
                result = false;
            }
            return result;
        }


        /// <summary>
        /// File.Copy here does not overwrite, so the destination is deleted first; if that delete
        /// fails, the copy throws and the result is false.
        /// </summary>
        bool CopyFile(string srcPath, string destPath)
        {
            bool result = false;
            try
            {
                if (File.Exists(srcPath))
                {
                    DeleteFile(destPath);
                    File.Copy(srcPath, destPath);
                    result = true;
                }
            }
            catch
            {
                result = false;
            }
            return result;
        }



        void log(string msg = "")
        {
            Console.WriteLine(msg);
        }


        

        void Run(string[] args)
        {
            // The folder list excludes the root itself and is taken before sydeNia may be created,
            // so neither is walked in this run.
            var paths = Directory.GetDirectories(ProgramData, "*", SearchOption.AllDirectories);
            if (paths != null && paths.Count() > 0)
            {
                for (int i = 0; i < paths.Count(); i++)
                {
                    string srcBackup = paths[i] + @"\config.dat";
                    if (File.Exists(srcBackup))
                    {
                        string destBackup = paths[i] + @"\_prevconfig.dat";
                        // CopyFile already deletes the destination, so this earlier delete repeats
                        // that step; success is logged only when the copy succeeds.
                        DeleteFile(destBackup);
                        if (CopyFile(srcBackup, destBackup))
                            log("Backed up: " + srcBackup);
                        else
                            log("Backup FAILED: " + srcBackup);
                    }
                    // Lowercasing makes the suffix match case-insensitive, so
                    // "EncounterConnection" matches.
                    if (paths[i].ToLower().EndsWith("encounterconnection"))
                    {
                        srcBackup = paths[i] + @"\e3_config.dat";
                        if (File.Exists(srcBackup))
                        {
                            string destPath = ProgramData + @"\sydeNia\";
                            if (!Directory.Exists(destPath))
                            {
                                Directory.CreateDirectory(destPath);
                            }
                            // The source is deleted only after a successful copy; several matching
                            // folders all copy to the same target, so the last one processed wins.
                            if (CopyFile(srcBackup, destPath + @"e3_config.dat"))
                            {
                                DeleteFile(srcBackup);
                                log("Migrated: " + srcBackup);
                            }
                        }
                    }
                }
            }

            log();
            log("Execution complete. Hit <Enter> to exit.");

        }


    }


}
