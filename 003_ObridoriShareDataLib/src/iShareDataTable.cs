using System.Data;
using Obridor.Shared.Core;

namespace Obridor.iShareData.Lib
{
    /// <summary>
    /// Plain holder whose public fields all start null.
    /// </summary>
    public class iShareDataTable
    {
        public BaseFieldDefinition QueryField;
        public BaseFieldsCollection ResultFields;
        public BaseFieldsCollection UniqueFields;
        public DataTable RawTableContent;
    }
}
