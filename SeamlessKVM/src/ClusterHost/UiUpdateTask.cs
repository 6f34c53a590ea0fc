using App.Kvm;
using Timer = System.Timers.Timer;

namespace ClusterHost
{
    /// <summary>
    /// Folds UI refresh requests together: requests registered within one interval lead to a single
    /// RefreshUi on the controller.
    /// </summary>
    internal class UiUpdateTask
    {
        private static UiUpdateTask _instance;
        private readonly IAppController _core;
        private readonly Timer _timer;
        private int _pending;

        private UiUpdateTask(IAppController core, double intervalMs)
        {
            _core = core;
            _timer = new Timer(intervalMs) { AutoReset = true };
            _timer.Elapsed += (_, _) =>
            {
                if (Interlocked.Exchange(ref _pending, 0) == 1) _core.RefreshUi();
            };
        }

        public static UiUpdateTask GetInstance() => _instance;

        public static void CreateInstance(IAppController core, double intervalMs)
        {
            _instance ??= new UiUpdateTask(core, intervalMs);
        }

        public void RegisterTask() => Interlocked.Exchange(ref _pending, 1);

        public void Start() => _timer.Start();

        public void Stop()
        {
            _timer.Stop();
            Interlocked.Exchange(ref _pending, 0);
        }
    }
}
