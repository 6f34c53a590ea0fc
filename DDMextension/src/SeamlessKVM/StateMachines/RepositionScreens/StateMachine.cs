/*
 * Wraps a context with a started flag. Start enters Initial, Stop enters Final, and Handle passes
 * input to the current state only while the machine is started. All three share one lock, so
 * handling input never interleaves with starting or stopping.
 */
using DDMextension.SeamlessKVM.StateMachines.RepositionScreens.States;
using DdmCommon;

namespace DDMextension.SeamlessKVM.StateMachines.RepositionScreens
{
    public class StateMachine : IStateMachine
    {
        private IContext _context;
        private bool _isStarted;
        private object _lock;

        public StateMachine(IContext context)
        {
            _context = context;
            _isStarted = false;
            _lock = new object();
        }

        public void Start()
        {
            lock (_lock)
            {
                // A repeated Start or Stop is ignored, so Initial and Final are each entered only
                // once per start/stop cycle.
                if (_isStarted) return;

                _context.SetState(new Initial(_context), null);
                _isStarted = true;
            }
        }

        public void Stop()
        {
            lock (_lock)
            {
                if (!_isStarted) return;

                _context.SetState(new Final(_context), null);
                _isStarted = false;
            }
        }

        public void Handle(IStateMachInput input)
        {
            lock (_lock)
            {
                if (!_isStarted) return;

                _context.State.Handle(input);
            }
        }
    }
}
