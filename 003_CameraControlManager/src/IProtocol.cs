/*
 * Text transport: connect with address and credentials, send string commands, and receive incoming
 * text through one registered callback.
 */
using System;

namespace CameraControlManager
{
	internal interface IProtocol
	{
		bool  IsConnected { get;  }
		
		void SetReadAction(Action<string> act);
		void Connect(string ip, int port, string username, string password);
		void Disconnect();
		void SendCommand(string cmd);
	}
}
