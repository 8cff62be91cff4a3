using RenviVex;

namespace CameraControlManager
{
	/// <summary>
	/// Logging front of this program (the same idea as 016 TURNServer's LogWrapper): each line goes
	/// to the RenviVex logger.
	/// </summary>
	internal class LogWrapper
	{
		static LogWrapper _instance;

		LogWrapper ()
		{
		}

		public static LogWrapper Instance
		{
			get
			{
				if (_instance == null)
					_instance = new LogWrapper ();
				return _instance;
			}
		}

		public void Log (LogMsgSource src, string msg)
		{
			Logger.Instance.log (src, msg);
		}
	}
}
