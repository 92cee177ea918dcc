/*
 * Describes one result column: its name, database type name, .NET type and numeric flag.
 */
using System;

namespace Obridor.MapSource.Editor
{
    public class FieldInfo
    {
        public string Name { get; set; }
        public string DataType { get; set; }
        public bool IsNumeric { get; set; }
        public Type Type { get; set; }
    }
}
