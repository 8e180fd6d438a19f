/*
 * Supplies a worker's work. It answers whether work exists, performs it and is told of idleness,
 * each call receiving the Worker.
 */
namespace gs.worker
{
    public interface WorkerDelegate
    {
        bool hasWork(Worker worker);
        void doWork(Worker worker);
        void idle(Worker worker);
        event WorkerDelegateEvent Dispatch;
    }


    /// <summary>
    /// Dispatch handlers receive the sender and a string argument.
    /// </summary>
    public delegate void WorkerDelegateEvent(object sender, string args);
}
