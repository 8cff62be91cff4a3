/*
 * Holds two text values, trimming them on each read and returning an empty string for null.
 */
using System;

namespace VeldeVan
{
    public class DGApp
    {
        private string _app1;
        private string _app2;

        public string App1
        {
            // The field keeps the raw assigned value; only the getter trims.
            get { return _app1?.Trim() ?? ""; }
            set { _app1 = value; }
        }
        public string App2
        {
            get { return _app2?.Trim() ?? ""; }
            set { _app2 = value; }
        }

        public DGApp(string a1,string a2)
        {
            App1 = a1;
            App2 = a2;
        }

        public DGApp()
        {
            App1 = "";
            App2 = "";
        }
    }
}
