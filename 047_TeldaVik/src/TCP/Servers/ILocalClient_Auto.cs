/*
 * Declares the per-connection contract used when a listener auto-detects whether a client speaks
 * WebSocket or the raw message protocol: WebSocket handshake and frame state, the detected type,
 * and the bytes sniffed before detection.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Net.Sockets;
using System.Net.Security;
using System.Security.Principal;

using ZalsaNex;
using TeldaVik.Utilities;
using System.Collections.Concurrent;

namespace TeldaVik.TCP.Servers
{
    internal interface ILocalClient_Auto : ILocalClient
    {
        WSDataType DataType { get; set; }

        bool isValidClient { get; set; }
        bool isValidHandShakeData { get; set; }
        
        StringBuilder handShakeData { get; set; }

        IEnumerable<byte> frames { get; set; }

        byte frame_opcode { get; set; }

        AutoDetectedType DetectedType { get; set; }

        List<byte[]> SniffBuffer { get; set; }
        Int32 SniffBufferLength { get; set; }

        bool SendPong(byte[] pingdata);
    }
}
