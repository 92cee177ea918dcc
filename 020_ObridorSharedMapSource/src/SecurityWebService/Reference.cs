namespace Obridor.Shared.MapSource.SecurityWebService
{
    using System.ComponentModel;
    using System.Web.Services;
    using System.Web.Services.Protocols;

    /// <summary>
    /// SOAP client of the Security web service (Security.asmx): asks whether the user named by the
    /// credentials can assume roles, or is an administrator of a group.
    /// </summary>
    [WebServiceBinding(Name = "SecurityWebServicesSoap", Namespace = "http://tempuri.org/")]
    public partial class SecurityWebServices : SoapHttpClientProtocol
    {
        /// <summary>
        /// The SOAPAction and the namespaces must match the service's description. With wrapped
        /// literal style the arguments go as child elements of a UserHasRole element.
        /// </summary>
        [SoapDocumentMethod("http://tempuri.org/UserHasRole", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public bool UserHasRole(object[] roles, string cred)
        {
            // The parameter order in this array is the order of the request elements. The one bool
            // result comes back at index 0.
            object[] results = this.Invoke("UserHasRole", new object[] { roles, cred });
            return (bool)results[0];
        }

        /// <summary>
        /// The arguments go as cred, then group, in the same order as the parameters.
        /// </summary>
        [SoapDocumentMethod("http://tempuri.org/IsAdministrator", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public bool IsAdministrator(string cred, string group)
        {
            object[] results = this.Invoke("IsAdministrator", new object[] { cred, group });
            return (bool)results[0];
        }
    }

    public partial class IsAdministratorCompletedEventArgs : AsyncCompletedEventArgs
    {
        private object[] results;

        internal IsAdministratorCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState)
            : base(exception, cancelled, userState)
        {
            this.results = results;
        }

        /// <summary>
        /// When the async call failed or was cancelled, this throws before the results are read,
        /// since they may not hold a result then.
        /// </summary>
        public bool Result
        {
            get
            {
                this.RaiseExceptionIfNecessary();
                return (bool)this.results[0];
            }
        }
    }

    public partial class UserHasRoleCompletedEventArgs : AsyncCompletedEventArgs
    {
        private object[] results;

        internal UserHasRoleCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState)
            : base(exception, cancelled, userState)
        {
            this.results = results;
        }

        /// <summary>
        /// When the call failed or was cancelled, this throws before the results are read.
        /// </summary>
        public bool Result
        {
            get
            {
                this.RaiseExceptionIfNecessary();
                return (bool)this.results[0];
            }
        }
    }
}
