/*
 * Property attribute that carries a set of view flags and an optional display name. It overrides
 * the localization hook so the category text comes from that name, which lets grouping and access
 * control on properties be read from one attribute.
 */
using System.ComponentModel;

namespace Obridor.Workflow.Studio
{    
    //Setting string,access control on properties with attributes
    [System.AttributeUsage(System.AttributeTargets.Property)]
    public class PropertyViewFormatAttribute : CategoryAttribute
    {
        private string m_Name;
        private PropertyViewAttributeEnum.PropertyViewAttributes m_AttributeFlags;

        public string Name { get { return m_Name; } }
        public PropertyViewAttributeEnum.PropertyViewAttributes AttributeFlags { get { return m_AttributeFlags; } }

        public PropertyViewFormatAttribute( PropertyViewAttributeEnum.PropertyViewAttributes flags )
        {
            m_AttributeFlags = flags;
        }

        public PropertyViewFormatAttribute( PropertyViewAttributeEnum.PropertyViewAttributes flags, string name  )
        {
            m_AttributeFlags = flags; m_Name = name;
        }

        /// <summary>
        /// Ignores the incoming value and returns Name, so the category shown is the name given to
        /// the constructor. With the flags-only constructor, Name stays null.
        /// </summary>
        protected override string GetLocalizedString(string value)
        {
            return m_Name;
        }
    } 
}
