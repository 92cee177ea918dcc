using System;

namespace Obridor.Languages.Studio
{
    /// <summary>
    /// Carries the name of the language to remove, which is fixed at construction.
    /// </summary>
    public class RemoveLanguageEventArgs : EventArgs
    {
        public RemoveLanguageEventArgs(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }
}
