/*
 * Holds a client's credentials and proxy settings as a plain data object. Each property reads and
 * writes its own private field with no validation or shared state, so values can be set in any
 * order. Every property carries a Testable attribute whose Type string labels its kind of value.
 */
using System;
using System.Windows.Forms;
using log4net;

namespace Obridor.Shared.Config
{
public class SecurityDefinition
{
    /// <summary>
    /// Defaults to false, so a new instance reports no new proxy until the setter is called.
    /// </summary>
    private bool _isNewProxy = false;
    [Testable(Type = "Boolean")]
    public bool IsNewProxy
    {
        get { return _isNewProxy; }
        set { _isNewProxy = value; }
    }

	#pragma warning disable IDE1006
	/// <summary>
	/// Starts as an empty string rather than null, like every string field here, so a reader gets
	/// empty text until a value is assigned.
	/// </summary>
	private string _sClientKey = string.Empty;
	#pragma warning restore IDE1006

    [Testable(Type = "String")]
    public string ClientKey
    {
        get { return _sClientKey; }
        set { _sClientKey = value; }
    }

	#pragma warning disable IDE1006
	private string _sClientUserName = string.Empty;
	#pragma warning restore IDE1006
	
	[Testable(Type = "String")]
    public string ClientUserName
    {
        get { return _sClientUserName; }
        set { _sClientUserName = value; }
    }

	#pragma warning disable IDE1006
	/// <summary>
	/// Kept and returned exactly as assigned; the setter does not transform or check it.
	/// </summary>
	private string _sClientPassword = string.Empty;
	#pragma warning restore IDE1006
	
	[Testable(Type = "String")]
    public string ClientPassword
    {
        get { return _sClientPassword; }
        set { _sClientPassword = value; }
    }
	
	#pragma warning disable IDE1006
	private string _sProxyUser = string.Empty;
	#pragma warning restore IDE1006
	
	[Testable(Type = "String")]
    public string ProxyUser
    {
        get { return _sProxyUser; }
        set { _sProxyUser = value; }
    }
	
	#pragma warning disable IDE1006
	private string _sProxyPassword = string.Empty;
	#pragma warning restore IDE1006
	
	[Testable(Type = "String")]
    public string ProxyPassword
    {
        get { return _sProxyPassword; }
        set { _sProxyPassword = value; }
    }
	
	#pragma warning disable IDE1006
	private string _sProxyDomain = string.Empty;
	#pragma warning restore IDE1006
	
	[Testable(Type = "String")]
    public string ProxyDomain
    {
        get { return _sProxyDomain; }
        set { _sProxyDomain = value; }
    }
	
	#pragma warning disable IDE1006
	private string _sProxyURL = string.Empty;
	#pragma warning restore IDE1006
	
	/// <summary>
	/// The attribute labels this as "URL", but the property itself stores any string unchanged.
	/// </summary>
	[Testable(Type = "URL")]
	public string ProxyURL
	{
        get { return _sProxyURL; }
        set { _sProxyURL = value; }
	}
}

}
