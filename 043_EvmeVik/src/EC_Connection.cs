/*
 * Wraps a client connection to a fixed local endpoint and hands each incoming message to one
 * handler set by the caller.
 */
using ZalsaNex;
using ObleBex;

namespace EvmeVik
{
  internal class EC_Connection : BaseClientConnection
  {
    public delegate void MessageHandler(ref byte[] msg, ref MessageHeaderData mhd);
    private MessageHandler msghandler;

    public EC_Connection() : base("EncounterConnection", "127.0.0.1", 9104)
    { }

    public void SetMessageHandler(MessageHandler mh)
    {
      msghandler = mh;
    }

    public bool ConnectToEncounterConnection()
    {
      // Connects only when not already connected, then re-checks, so the result is the link state
      // after the attempt.
      bool connected2EncounterConnection = IsConnected2EndPoint();
      if (!connected2EncounterConnection)
        if (Connect2EndPoint(ApplicationEndpoint.GMPEncounterConnection))
          connected2EncounterConnection = IsConnected2EndPoint();

      return connected2EncounterConnection;
    }

    #region BaseClientConnection Members

    public override void ProcessCapSureMsg(MessageHeaderData mhd, byte[] msg)
    {
      // Messages with a null header, or arriving before SetMessageHandler, are dropped.
      if (mhd != null)
        if (msghandler != null)
          msghandler(ref msg, ref mhd);
    }
    #endregion
  }
}
