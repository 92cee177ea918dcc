namespace Obridor.Workflow.ConnectionTypes
{
    /// <summary>
    /// Whether a connection type can only be read from, or also written to.
    /// </summary>
    public enum CONNECTION_DIRECTION
    {
        CON_INPUT,
        CON_INPUTOUTPUT
    }
}
