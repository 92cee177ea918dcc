using System.Threading.Tasks;

namespace Obridor.Workflow.Tasks
{
    /// <summary>
    /// Individual Workflow Task Name definition
    /// </summary>
    public class AdditionalTask
    {
        /// <summary>
        /// Never null by default, so CheckExists can compare names without a null check.
        /// </summary>
        public string Name { get; set; } = string.Empty;
    }
}
