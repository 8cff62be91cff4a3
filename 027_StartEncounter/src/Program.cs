/*
 * Opens the local eNcounter 3 page through Process.Start, using the online or offline address
 * depending on a network check, but only if the page file exists on disk; otherwise it shows a
 * message box.
 */
using System.Windows.Forms;
using System.Diagnostics;
using System.Net.NetworkInformation;


namespace StartEncounter
{
    class Program
    {
        private const string URLE4 = "https://signin-portal.example/signin";
        private const string URLE3Online = "https://localhost/index.html";
        private const string URLE3Offline = "https://localhost/index.html?offline";

        static void Main(string[] args)
        {
            // Both branches test the same local file, so the connected and disconnected starts
            // differ only in the query string.
            if (CheckForInternetConnection())
            {
                    if (System.IO.File.Exists("C:\\Abyss Web Server\\htdocs\\index.html"))
                    {
                        Process.Start(URLE3Online);
                    }
                    else
                    {
                        MessageBox.Show("eNcounter 3 not found");
                    }
            }
            else
            { 
                if (System.IO.File.Exists("C:\\Abyss Web Server\\htdocs\\index.html"))
                { 
                    Process.Start(URLE3Offline);
                }
                else
                {
                    MessageBox.Show("Internet not available and eNcounter 3 not found");
                }
            }
        }

        /// <summary>
        /// The result depends only on NetworkInterface.GetIsNetworkAvailable and no remote host is
        /// contacted, so a network without internet access still returns true.
        /// </summary>
        public static bool CheckForInternetConnection()
        {
            if (NetworkInterface.GetIsNetworkAvailable())
            {
                try
                {
                    return (true);
                }
                catch
                {
                    return (false);
                }
            }

            return false;
        }
    }
}
