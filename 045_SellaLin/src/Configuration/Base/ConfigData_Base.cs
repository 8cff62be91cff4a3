/*
 * Declares the contract that configuration data carries a checksum string.
 */
using Newtonsoft.Json;
using System.Security.Cryptography;

namespace SellaLin.Configuration.Base
{
    public interface ConfigData
    {
        string checksum { get; set; }
    }
}
