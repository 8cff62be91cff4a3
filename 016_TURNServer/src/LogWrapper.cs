/*
 * Sends each log message to the RenviVex logger and also prints it to the console, through one
 * shared instance created on first use.
 */
using System;


namespace TURNServer
{   
   internal class LogWrapper
   {
      static LogWrapper  _instance;

      /// <summary>
      /// Private, so instances come only from Instance.
      /// </summary>
      LogWrapper()
      {
      }

      public static LogWrapper Instance
      {
         get 
         {
            if( _instance == null)
               _instance = new LogWrapper();
            return _instance;
         }
      }

      public void log(RenviVex.LogMsgSource src , string msg)
      {
         RenviVex.Logger.Instance.log(src, msg);
         Console.WriteLine( msg );
      }
   }
}
