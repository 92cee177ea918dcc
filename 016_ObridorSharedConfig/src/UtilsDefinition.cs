/*
 * Groups utility settings. The heartbeat email definition is created eagerly, so a fresh instance
 * never returns null unless null is assigned.
 */
using System;

namespace Obridor.Shared.Config
{
    public class UtilsDefinition
    {
        private EmailDefinition _heartBeatEmail = new EmailDefinition();

        [Testable(Type = "EmailObject")]
        public EmailDefinition HeartBeatEmail {
	        get { return _heartBeatEmail;}
	        set { _heartBeatEmail = value;}
        }

    }
}
