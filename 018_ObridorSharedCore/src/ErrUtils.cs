/*
 * Provides two logging helpers: one reports the name of the calling method, and LogError writes a
 * whole exception chain to a log4net logger at one chosen level. LogError collects the outer
 * exception, then each inner exception in turn, then the title. It reverses that list, so the log
 * shows the title first, then the innermost exception, and finally the outer one.
 */
using System;
using System.Windows.Forms;
using System.Diagnostics;
using Microsoft.Win32;
using log4net;

namespace Obridor.Shared.Core
{
	/// <summary>
	/// Summary description for ErrUtils.
	/// </summary>
	public class ErrUtils
	{
        /// <summary>
        /// Logger type
        /// </summary>
        public enum LoggerTypeEnum
        {
            Info = 0,
            Debug = 1,
            Warn = 2,
            Error = 3,
            Fatal = 4
        }
      
		/// <summary>
		/// Constructor
		/// </summary>
		public ErrUtils()
		{
		}

        public static string getCurrentMethodName()
        {
            try
            {
                // Frame 1 is the caller of getCurrentMethodName, so the result names the method
                // that called it, in the form "Type.Method"; any exception while reading the frame
                // yields an empty string.
                StackFrame callStack = new StackFrame(1, true);                
                return callStack.GetMethod().ReflectedType.Name + "." + callStack.GetMethod().Name;
            }
            catch
            {
                return string.Empty;
            }
        }
        
        /// <summary>
        /// Write a message stacktrace into log file and trace
        /// </summary>
        /// <param name="logger">Logger object</param>
        /// <param name="title">Initial error message</param>
        /// <param name="type">Logger type : Info,Debug,Warn,Error,Fatal</param>
        /// <param name="ex">Exception stacktrace</param>  
        public static void LogError( log4net.ILog logger, string title, LoggerTypeEnum type, Exception ex )
        {
            // Each entry has the form ":: message :: stack trace", with CRLF line breaks in the
            // trace turned into "|" so that one trace fits on one log line.
            System.Collections.Generic.List<string> msgStack = new System.Collections.Generic.List<string>();

            //Write main exception
            msgStack.Add(string.Format(":: {0} :: {1}",ex.Message,ex.StackTrace.Replace("\r\n","|")));

            while(ex.InnerException != null)
            {
                ex = ex.InnerException;
                msgStack.Add(string.Format(":: {0} :: {1}",ex.Message,ex.StackTrace.Replace("\r\n","|")));
            }

            //Add main description
            msgStack.Add(title);

            //Invert order
            msgStack.Reverse();

            //Log message
            foreach (string msg in msgStack)
            {
                // All entries use the same level; a type value outside the five named members logs
                // nothing, because the switch has no default branch.
                switch (type)
                {
                    case LoggerTypeEnum.Info:
                        logger.Info(msg);
                        break;
                    case LoggerTypeEnum.Debug:
                        logger.Debug(msg);
                        break;
                    case LoggerTypeEnum.Warn:
                        logger.Warn(msg);
                        break;
                    case LoggerTypeEnum.Error:
                        logger.Error(msg);
                        break;
                    case LoggerTypeEnum.Fatal:
                        logger.Fatal(msg);
                        break;
                }
            }


        }
	}
}
