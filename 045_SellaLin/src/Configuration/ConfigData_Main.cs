/*
 * Holds the main settings with their defaults. A new instance is what ReadConfigFile fills from
 * the file, and also what it returns when the file is missing or unreadable.
 */
using SellaLin.Configuration.Base;
using SellaLin.ServerTests;
using System;
using System.Collections.Generic;

namespace SellaLin.Configuration
{
    public class ConfigData_Main : ConfigData
    {
        /// <summary>
        /// Set by ReadConfigFile from the raw file bytes; WriteConfigFile does not write it.
        /// </summary>
        public String checksum { get; set; }
        public int Timeout { get; set; }
        public bool UseProxy { get; set; }
        public String ProxyIP { get; set; }
        public int ProxyPort { get; set; }
        /// <summary>
        /// Keyed by test id, which is also the ID written for each test in the file.
        /// </summary>
        public Dictionary<int,IServerTest> ServerTests { get; set; }
        public List<Product> Products { get; set; }

        public ConfigData_Main()
        {
            Timeout = 5000;
            UseProxy = false;
            ProxyIP = "";
            ProxyPort = 0;

            ServerTests = new Dictionary<int, IServerTest>();

            // The default holds one product titled "All" with no dependencies.
            Products = new List<Product>()
            {
                new Product("All")
            };
        }
    }


    /// <summary>
    /// A new product starts with an empty Dependencies list.
    /// </summary>
    public class Product
    {
        public String Title { get; set; }
        public List<int> Dependencies { get; set; }
        public Product(String title) 
        {
            Title = title;
            Dependencies = new List<int>();
        }
    }
}
