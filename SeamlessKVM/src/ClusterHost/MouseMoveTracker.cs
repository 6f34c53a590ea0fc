using System.Timers;
using App.Kvm;

namespace ClusterHost
{
    /// <summary>
    /// Groups a burst of moves: logging starts on the first delta and stops after one 300 ms tick
    /// with no new input, logging the summed deltas and the count.
    /// </summary>
    class MouseMoveTracker
    {
        int _totalDx = 0;
        int _totalDy = 0;
        int _count = 0;
        bool _changed = false;
        System.Timers.Timer _timer = new System.Timers.Timer(300);
        readonly object _lock = new object();

        public MouseMoveTracker()
        {
            _timer.AutoReset = true;
            _timer.Elapsed += _timer_Elapsed;
        }

        public void AddMove(int dx, int dy)
        {
            lock (_lock)
            {
                // A zero count means no burst is open, so this delta starts a new one and its
                // timer.
                if (_count == 0)
                    StartTracking();
                _count++;
                _totalDx += dx;
                _totalDy += dy;
                _changed = true;
            }
        }

        void StartTracking()
        {
            var cursor = NativeMouse.GetCursorPosition();
            SKvmLogger.Verbose($"Mouse move start x={cursor.x} y={cursor.y}");
            _timer.Start();
        }

        private void _timer_Elapsed(object? sender, ElapsedEventArgs e)
        {
            lock (_lock)
            {
                // Input arrived since the last tick, so the burst stays open for one more
                // interval.
                if (_changed)
                {
                    _changed = false;
                    return;
                }
                StopTracking();
            }
        }

        void StopTracking()
        {
            _timer.Stop();
            SKvmLogger.Verbose($"Mouse move stop dx={_totalDx} dy={_totalDy} count={_count}");
            _count = 0;
            _totalDx = _totalDy = 0;
        }
    }
}
