/*
 * Derives a workspace identifier from the APP_POOL_ID environment variable and logs how long the
 * lookup took.
 */
using System;
using log4net;

namespace Obridor.Shared.Core
{
    public class WorkspaceUtils
    {

        private static readonly ILog timerLog = LogManager.GetLogger("WorkspaceUtilsTimer");

        public WorkspaceUtils()
        {
        }

        public static string WorkspaceName
        {
            get
            {
                HighResolutionTimer hrt = new HighResolutionTimer();
                hrt.Start();

                string sWorkspaceID = string.Empty;
                string sPoolName = Environment.GetEnvironmentVariable("APP_POOL_ID");
                // APP_POOL_ID must be set, because a null value throws here. Example: "ws42" gives
                // "42"; a pool name without the prefix gives an empty string.
                if (sPoolName.StartsWith("ws", StringComparison.CurrentCultureIgnoreCase))
                {
                    sWorkspaceID = sPoolName.Replace("ws", "");
                }

                timerLog.Debug(string.Format("Time to read workspace name ({1}) from application pool: {0} ", hrt.ToString(), sWorkspaceID));
                
                hrt.Stop();

                return sWorkspaceID;
            }
        }
    }
}
