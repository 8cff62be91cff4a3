/*
 * Enumerations for auto-detected connection kinds and for text, binary or raw data.
 */
using ZalsaNex;
using System.IO.Compression;
using System.Security.Cryptography;

namespace TeldaVik.TCP.Servers
{
    public enum AutoDetectedType { Unknown, CRM, WebSocket}
    public enum WSDataType : int { Text = 0, Binary = 1, Raw = 2 }   

}
