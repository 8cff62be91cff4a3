using System;

namespace ZalsaNex
{
    ///<summary>
    ///Enum to define Audio Connection Type
    ///</summary>
    public enum AudioConnectionType
    {
        /// <summary>
        /// Members count up from 0, so the order fixes the int value used in conversion; only
        /// append new members or rename Unused5.
        /// </summary>
        P2P = 0,  //Peer to Peer
        UDP,
        TCP,
        P2P_NOSTUN,// Peer to Peer but without stun support.  Only valid for clients with public IPs.
        NotSelected,
        Unused5,  //reserved to keep counting of int correct for conversion to ints
        GMTurn,
    }

    public delegate void AsyncConnectedEventHandler(object sender, AsyncConnectionResult cr);

    ///<summary>
    ///Enum to define Async Connection return values
    ///<para>Fail: specified address failed to connect, or bad password</para>
    ///<para>Success: password good</para>
    ///</summary>
    public enum AsyncConnectionResult
    {
        /// <summary>
        /// Canceled is 0, so an unset AsyncConnectionResult reads as Canceled, not as Fail.
        /// </summary>
        Canceled,
        Success, // successfully connected and logged in.
        Fail, // connection or login failed.
    };
}
