using SellaLin.Configuration.Base;
using SellaLin.ServerTests;
using System;
using System.Collections.Generic;

namespace SellaLin.Configuration
{
    public class ConfigData_Main : ConfigData
    {
        public String checksum { get; set; }
        public int Timeout { get; set; }
        public bool UseProxy { get; set; }
        public String ProxyIP { get; set; }
        public int ProxyPort { get; set; }
        public Dictionary<int,IServerTest> ServerTests { get; set; }
        public List<Product> Products { get; set; }

        public ConfigData_Main()
        {
            Timeout = 5000;
            UseProxy = false;
            ProxyIP = "";
            ProxyPort = 0;

            ServerTests = new Dictionary<int, IServerTest>();

            // The default holds one product titled "All" with null Dependencies, which AddProducts
            // cannot iterate.
            Products = new List<Product>()
            {
                new Product("All")
            };
        }
    }


    /// <summary>
    /// Dependencies is left null by this constructor; only products read from the file get an empty
    /// list.
    /// </summary>
    public class Product
    {
        public String Title { get; set; }
        public List<int> Dependencies { get; set; }
        public Product(String title) 
        {
            Title = title;
        }
    }
}
