namespace Obridor.Shared.MapSource
{
    #region Languages Definition

    /// <summary>
    /// Display and Config name for a Language.<br />
    /// Display names are in the RELEASE XML config folder in the Languages folder:<br />
    ///  - Display name is the 'Name' property, eg "English (UK)"<br />
    ///  - Config name is the basename of the .XML file - eg 'en-GB'
    /// </summary>

    public struct LanguageDefinition
    {
        /// <summary>
        /// Shown to users, for example "English (UK)".
        /// </summary>
        public string DisplayName;
        /// <summary>
        /// Base name of the language XML file, for example "en-GB".
        /// </summary>
        public string ConfigName;
    }
    #endregion
}
