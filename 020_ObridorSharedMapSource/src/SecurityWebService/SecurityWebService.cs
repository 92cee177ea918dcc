namespace Obridor.Shared.MapSource.SecurityWebService
{
    using System.Web.Services;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.3761.0")]
    public delegate void IsAdministratorCompletedEventHandler(object sender, IsAdministratorCompletedEventArgs e);
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.3761.0")]
    public delegate void UserHasRoleCompletedEventHandler(object sender, UserHasRoleCompletedEventArgs e);
}
