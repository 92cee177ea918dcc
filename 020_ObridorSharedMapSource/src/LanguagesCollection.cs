/*
 * Stores language definitions in an untyped inner list and adds typed access by position or by a
 * name that may match either the display name or the config name.
 */
namespace Obridor.Shared.MapSource
{
    public class LanguagesCollection : System.Collections.CollectionBase
    {
        public void Add(LanguageDefinition ld)
        {
            this.InnerList.Add(ld);
        }

        public LanguageDefinition this[int index]
        {
            get
            {
                return (LanguageDefinition)this.InnerList[index];
            }
            set
            {
                this.InnerList[index] = value;
            }
        }

        public LanguageDefinition this[string lang]
        {
            get
            {
                // The default value is returned when nothing matches, and the first match wins, so
                // later entries with the same name are never returned.
                LanguageDefinition lret = default(LanguageDefinition);
                foreach (LanguageDefinition l in this.InnerList)
                {
                    if (Obridor.Shared.Core.StringUtils.IsEqual(l.DisplayName, lang) || Obridor.Shared.Core.StringUtils.IsEqual(l.ConfigName, lang))
                    {
                        lret = l;
                        break;
                    }
                }

                return lret;
            }
        }
    }
}
