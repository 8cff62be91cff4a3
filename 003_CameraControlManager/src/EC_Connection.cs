/*
 * Connects to a local message endpoint through the base client connection class and forwards each
 * incoming message to one handler set by the owner. ConnectToEncounterConnection connects only
 * when not already connected and reports the resulting state.
 */
using ZalsaNex;
using ObleBex;

namespace CameraControlManager
{
	internal class EC_Connection : BaseClientConnection
	{
		//----------------------------------------------------------------
		// PUBLIC DELEGATE DEFINITION
		//----------------------------------------------------------------
		public delegate void MessageHandler( ref byte[] msg, ref MessageHeaderData mhd );

		//----------------------------------------------------------------
		// PRIVATE DATA MEMBERS
		//----------------------------------------------------------------
		private MessageHandler msghandler = null;



		//-----------------------------------------------------------------------------------------
		//		BASE FUNCTION OVERRIDES
		//-----------------------------------------------------------------------------------------
		/// <summary>
		/// Processes CapSure messages from EC.
		/// </summary>
		/// <param name="mhd">Information about the CapSure message.</param>
		/// <param name="msg">CapSure message payload.</param>
		public override void ProcessCapSureMsg( MessageHeaderData mhd, byte[] msg )
		{
			// Messages that arrive before SetMessageHandler is called are dropped. The handler
			// gets ref access to the payload and header.
			if( msghandler != null )
			{
				msghandler( ref msg, ref mhd );
			}
		}

		public EC_Connection () : base( "EncounterConnection", "127.0.0.1", 9104 )
		{

		}

		//----------------------------------------------------------------
		//  PUBLIC METHODS
		//----------------------------------------------------------------
		public void SetMessageHandler( MessageHandler mh )
		{
			// Replaces any earlier handler; passing null stops forwarding.
			msghandler = mh;
		}


		/// <summary>
		/// Returns true if already connected, or if the connect call succeeds and the base then
		/// reports a connection; otherwise returns false.
		/// </summary>
		public bool ConnectToEncounterConnection()
		{
			bool isCON = IsConnected2EndPoint();
			if (! isCON) {
				if (Connect2EndPoint (ApplicationEndpoint.EncounterConnection)) {
					isCON = IsConnected2EndPoint ();
				}
			}

			return isCON;
		}
	}
}
