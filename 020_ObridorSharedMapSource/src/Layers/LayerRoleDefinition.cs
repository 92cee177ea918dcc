using System.Runtime.CompilerServices;

namespace Obridor.Shared.MapSource.Layers
{
    /// <summary>
    /// Simple class to allow defining which roles have access to a particular layer.
    ///  Also defines whether that role has Read / Edit access.
    ///  More than one role can be defined.
    /// </summary>
    public class LayerRoleDefinition
    {
        /// <summary>
        /// Role and Edit are fixed once built; a layer holding several roles needs one instance per
        /// role.
        /// </summary>
        public LayerRoleDefinition(string role, bool edit)
        {
            Role = role;
            Edit = edit;
        }

        /// <summary>
        /// Returns only the role name, so lists and debug output show the role without its Edit
        /// flag.
        /// </summary>
        public override string ToString()
        {
            return Role;
        }

        public string Role { get; private set; }
        public bool Edit { get; private set; }
    }
}
