namespace DraveVia
{
    /// <summary>
    /// A set of tasks that the solver hands to the application to run, one by one or in parallel.
    /// </summary>
    public interface IMultipleTasks
    {
        int NumberOfTasks { get; }

        DCM3.TaskOutcome RunSingleTask(int n);
    }
}
