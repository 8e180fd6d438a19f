/*
 * Describes a worker whose work is handled by a WorkerDelegate. It reports idle, running, waiting
 * or stopped status and can be notified, resumed with an optional delay defaulting to 0, restarted
 * or stopped.
 */
namespace gs.worker
{
    public interface Worker
    {
        WorkerDelegate Delegate { get; set; }
        bool Idle { get; }
        bool Running { get; }
        bool Waiting { get; }
        bool Stopped { get; }
        void notify(bool immediate);
        void resume(int delay = 0);
        void restart();
        void stop();
    }

}
