/*
 * Client connection to the PelcoService endpoint, built on BaseClientConnection. It connects only
 * when needed, passes each incoming message to the one registered handler, and can send a Stop
 * PelcoReq.
 */
using ZalsaNex;
using ObleBex;

namespace CameraControlManager
{
	class PS_Connection : BaseClientConnection
	{
		// Define a delegate type named MessageHandler.
		public delegate void MessageHandler(ref byte[] msg, ref MessageHeaderData mhd);

		//----- Member variable
		MessageHandler msghandler = null;
		#region Constructor
		public PS_Connection(string ip, int port) : base("PelcoService", ip, port)
		{
		}
		#endregion
		#region public methods
		public void SetMessageHandler(MessageHandler mh)
        {
			msghandler = mh;
        }
		public bool ConnectToPelcoService()
		{
			// A connection attempt is made only when not already connected, and the state is
			// checked again afterwards.
			bool ret = IsConnected2EndPoint();
			if (!ret)
			{
				if (Connect2EndPoint(ApplicationEndpoint.PelcoService))
					ret = IsConnected2EndPoint();
			}
			return ret;
		}
		#endregion
		#region Protected Methods
		public override void ProcessCapSureMsg(MessageHeaderData mhd, byte[] msg)
		{
			// Messages that arrive before a handler is set are dropped.
			if(msghandler != null)
				msghandler(ref msg, ref mhd);
		}
		public void SendStopPelcoReq()
        {
			PelcoReq m = new PelcoReq();
			// Source and destination are both PelcoService. The request is turned into XML bytes
			// before it is sent.
			m.Init(ApplicationEndpoint.PelcoService, ApplicationEndpoint.PelcoService, PelcoCommandEnm.Stop, 0, "");

			byte[] msg = m.GetXml();

			SendToRemote(msg);
		}
		#endregion
	}
}
