/*
 * Receives progress as a percentage with a step text, then a final status and a success flag.
 */
namespace qualelia.HD.Client.Interfaces
{
    public interface IHdProgressReporter
    {
        void ReportProgress(int percent, string step);

        void Completed(string status, bool success);
    }
}
