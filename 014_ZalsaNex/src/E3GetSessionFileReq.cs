/*
 * Represents a request for one file, named by a folder name and a file name, that can travel as
 * JSON, XML or a transport byte stream. Both names start as empty strings, and Init sets them
 * together with the endpoints and a NoStatus status. In XML the folder name goes under X_PATH and
 * the file name under X_FULLNAME, next to the command id and status. JSON carries only the two
 * names, as FolderName and FileName. XML that names another command, or fails to parse, sets Fail
 * with unknown endpoints.
 */
using System;
using System.Xml.Linq;

namespace ZalsaNex
{
	[Serializable]
	public class E3GetSessionFileReq : BaseMessage<E3GetSessionFileReq>
	{
		public string _folderName = "";
		public string _fileName = "";
		public E3GetSessionFileReq() : base()
		{
			CommandId = CapSureRemoteCmd.E3GetSessionFileReqCmd;

			SourceEndpoint = ApplicationEndpoint.Unknown;
			DestinationEndpoint = ApplicationEndpoint.Unknown;

			_folderName = "";
			_fileName = "";
		}

		public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, string foldername, string filename)
		{
			SourceEndpoint = sourceEndpoint;
			DestinationEndpoint = destinationEndpoint;
			_folderName = foldername;
			_fileName = filename;

			StatusResultId = CapSureRemoteCmdResult.NoStatus;
		}
	
		public override byte[] GetTransportByteStream()
		{
			return GetByteStream(this);
		}

		public string GetJSON()
		{
			// For folder "logs" and file "a.txt" this gives
			// {"FolderName":"logs","FileName":"a.txt"}, with both values placed between quotes as
			// given.
			return "{\"FolderName\":\"" + _folderName + "\",\"FileName\":\"" + _fileName + "\"}";
		}
		
		public override bool InitFromJSON(object json_o)
		{
			base.InitFromJSON(json_o);
			bool retBool = false;
			try
			{
				// The folder name is assigned before the file name is read, so if the second
				// lookup or cast throws, the method returns false with the folder name already
				// changed.
				_folderName = (string)((dynamic)json_o).FolderName;
				_fileName = (string)((dynamic)json_o).FileName;
				retBool = true;
			}
			catch (Exception)
			{
			}
			return (retBool);
		}
		
		public override byte[] GetXml()
		{
			byte[] xmlAsByteArray = null;
			System.Xml.XmlDocument xmlDocument = null;

			System.Xml.XmlNode xmlNode = null;

			try
			{
				CreateInitialXml(ref xmlDocument, ref xmlNode);

				AddXmlElementLevel2(ref xmlDocument, ref xmlNode, X_COMMAND_ID, CommandId2Str());
				AddXmlElementLevel2(ref xmlDocument, ref xmlNode, X_STATUS, StatusResultId2Str());

				// Add Xml Data
				AddXmlElementLevel2(ref xmlDocument, ref xmlNode, X_PATH, _folderName);
				AddXmlElementLevel2(ref xmlDocument, ref xmlNode, X_FULLNAME, _fileName);

				xmlAsByteArray = XmlDocument2ByteArray(xmlDocument);
			}
			catch
			{
				// A failure in any XML step gives the caller null, not an exception.
				xmlAsByteArray = null;
			}
			return xmlAsByteArray;
		}

		protected override void InitfromXmlInternal(XElement abstracts, CapSureRemoteCmd cmd)
		{
			try
			{
				// Command Id
				CommandId = cmd;
				if (CommandId == CapSureRemoteCmd.E3GetSessionFileReqCmd)
				{
					int status = GetXmlValueInt(abstracts, X_STATUS);
					StatusResultId = (CapSureRemoteCmdResult)status;

					// Xml Data
					_folderName = GetXmlValueString(abstracts, X_PATH);
					_fileName = GetXmlValueString(abstracts, X_FULLNAME);
				}
				else
				{
					Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
				}

			}
			catch
			{
				Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
			}
		}
	}
}
