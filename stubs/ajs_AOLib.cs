// Stand-in for ajs_AOLib, the COM interop library of the job scheduler engine's automation objects.
// The engine commands other machines and can't be had here, so these classes hold no queues and
// run no jobs: each command they receive is appended to ajs_AOLib.log in the temp folder.
// The interfaces are declared the interop way ([ComImport] with [CoClass]) so that callers may
// write either new JobInScheduler() or new JobInSchedulerClass().
using System;
using System.Collections;
using System.IO;
using System.Runtime.InteropServices;

namespace ajs_AOLib
{
    public enum g_enumIADRight { EIR_EDIT = 3, EIR_RUN = 4 }

    internal static class CommandLog
    {
        internal static void Write(string command, object argument)
        {
            File.AppendAllText(Path.Combine(Path.GetTempPath(), "ajs_AOLib.log"), string.Format("{0:yyyy-MM-dd HH:mm:ss} {1} {2}{3}", DateTime.Now, command, argument, Environment.NewLine));
        }
    }

    [ComImport, Guid("7D1B6A40-1C2E-4F3A-9B61-0A5E2C7D4B01"), CoClass(typeof(JobInSchedulerClass))]
    public interface JobInScheduler
    {
        void HoldJob(int pcKey);
        void HoldJobs(string jobName);
        void ReleaseJob(int pcKey, int mode);
        void ReleaseJobs(string jobName, int mode);
        void RerunJob(int pcKey);
        void RunJobNowIgnoreAnyDeps(int pcKey);
        void RunJobNowHonorDeps(int pcKey);
        void CancelJob(int pcKey);
        void DeleteJob(int pcKey);
    }

    public class JobInSchedulerClass : JobInScheduler
    {
        public void HoldJob(int pcKey) { CommandLog.Write("HoldJob", pcKey); }
        public void HoldJobs(string jobName) { CommandLog.Write("HoldJobs", jobName); }
        public void ReleaseJob(int pcKey, int mode) { CommandLog.Write("ReleaseJob", pcKey); }
        public void ReleaseJobs(string jobName, int mode) { CommandLog.Write("ReleaseJobs", jobName); }
        public void RerunJob(int pcKey) { CommandLog.Write("RerunJob", pcKey); }
        public void RunJobNowIgnoreAnyDeps(int pcKey) { CommandLog.Write("RunJobNowIgnoreAnyDeps", pcKey); }
        public void RunJobNowHonorDeps(int pcKey) { CommandLog.Write("RunJobNowHonorDeps", pcKey); }
        public void CancelJob(int pcKey) { CommandLog.Write("CancelJob", pcKey); }
        public void DeleteJob(int pcKey) { CommandLog.Write("DeleteJob", pcKey); }
    }

    [ComImport, Guid("7D1B6A40-1C2E-4F3A-9B61-0A5E2C7D4B02"), CoClass(typeof(SubmitJobClass))]
    public interface SubmitJob
    {
        string Queue { set; }
        DateTime RunJobAt { set; }
        int EveryMinute { set; }
        DateTime RunJobUntil { set; }
        int HeldMode { set; }
        void SubmitJob(string jobName);
    }

    public class SubmitJobClass : SubmitJob
    {
        private string queue;
        private DateTime? runJobAt, runJobUntil;
        private int everyMinute, heldMode;

        public string Queue { set { queue = value; } }
        public DateTime RunJobAt { set { runJobAt = value; } }
        public int EveryMinute { set { everyMinute = value; } }
        public DateTime RunJobUntil { set { runJobUntil = value; } }
        public int HeldMode { set { heldMode = value; } }

        public void SubmitJob(string jobName)
        {
            CommandLog.Write("SubmitJob", string.Format("{0} queue={1} at={2} every={3} until={4} held={5}", jobName, queue, runJobAt, everyMinute, runJobUntil, heldMode));
        }
    }

    [ComImport, Guid("7D1B6A40-1C2E-4F3A-9B61-0A5E2C7D4B03")]
    public interface QueueEntry
    {
        string Name { get; }
    }

    [ComImport, Guid("7D1B6A40-1C2E-4F3A-9B61-0A5E2C7D4B04"), CoClass(typeof(QueueEntryCollectionClass))]
    public interface QueueEntryCollection : IEnumerable
    {
        int Count { get; }
    }

    public class QueueEntryCollectionClass : QueueEntryCollection
    {
        public int Count { get { return 0; } }

        public IEnumerator GetEnumerator()
        {
            return new QueueEntry[0].GetEnumerator();
        }
    }

    [ComImport, Guid("7D1B6A40-1C2E-4F3A-9B61-0A5E2C7D4B05"), CoClass(typeof(SystemClass))]
    public interface System
    {
        object GetQueueEntry(string queueEngine);
    }

    public class SystemClass : System
    {
        public object GetQueueEntry(string queueEngine)
        {
            CommandLog.Write("GetQueueEntry", queueEngine);
            return new QueueEntryCollectionClass();
        }
    }
}
