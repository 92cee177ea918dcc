namespace Obridor.Workflow.Jobs
{
    /// <summary>
    /// One task in a job's task list; Copy transfers both fields by value.
    /// </summary>
    public class TaskEntry
    {
        public string Name { get; set; } = string.Empty;

        /// <summary>
        /// Copied together with Name, so a copied entry keeps its dependency flag.
        /// </summary>
        public bool isDependent { get; set; } = false;

        /// <summary>
        /// Copies task to current task entry
        /// </summary>
        /// <param name="te">Task Entry</param>
        public void Copy(TaskEntry te)
        {
            this.Name = te.Name;
            this.isDependent = te.isDependent;
        }

    }
}
