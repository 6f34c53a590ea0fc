/*
 * Holds two independent debouncers that share a lock on the instance. Debounce runs an action
 * once, after calls have stopped for the interval. DebounceImmediate runs the action at once on
 * the first call, then ignores further calls until a full interval passes with none. Each keeps a
 * one-shot timer in its field, and every call restarts that timer.
 */
using System.Timers;

namespace App.Kvm;

internal class Debouncer
{
    private System.Timers.Timer _debounceTimer;
    private System.Timers.Timer _debounceImmediateTimer;


    /// <summary>
    /// Only the action and interval from the call that creates the timer are used; later calls made
    /// while it is pending just push the deadline back.
    /// </summary>
    public void Debounce(double interval, System.Action action)
    {
        lock (this)
        {
            if (_debounceTimer == null)
            {
                _debounceTimer = new System.Timers.Timer(interval);
                _debounceTimer.AutoReset = false;
                _debounceTimer.Elapsed += delegate (object o, ElapsedEventArgs args)
                {
                    lock (this)
                    {
                        // Clears the field only if it still holds this timer, so a newer pending
                        // timer is not dropped.
                        if (ReferenceEquals(_debounceTimer, o))
                        {
                            _debounceTimer = null;
                        }
                    }
                    ((System.Timers.Timer)o).Stop();
                    ((System.Timers.Timer)o).Close();
                    action?.Invoke();
                };
            }

            // Stop followed by Start restarts the full interval from now.
            _debounceTimer?.Stop();
            _debounceTimer?.Start();
        }
    }

    public void DebounceImmediate(double interval, System.Action action)
    {
        lock (this)
        {
            if (_debounceImmediateTimer == null)
            {
                _debounceImmediateTimer = new System.Timers.Timer(interval);
                _debounceImmediateTimer.AutoReset = false;
                this._debounceImmediateTimer.Elapsed += delegate (object o, ElapsedEventArgs args)
                {
                    _debounceImmediateTimer?.Stop();
                    _debounceImmediateTimer?.Close();
                    _debounceImmediateTimer = null;
                };
                // Runs inside the lock on the first call, before the timer starts.
                action?.Invoke();
            }

            _debounceImmediateTimer?.Stop();
            _debounceImmediateTimer?.Start();
        }
    }



}
