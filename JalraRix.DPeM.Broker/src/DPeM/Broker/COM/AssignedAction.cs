/*
 * Wraps a late-bound COM object and exposes its lower-case members as the typed properties of
 * IAssignedAction.
 */
namespace JalraRix.DPeM.Broker.COM
{
    internal class AssignedAction : IAssignedAction
    {
        private dynamic _comObject;
        public AssignedAction(dynamic comObject)
        {
            _comObject = comObject;
        }
        /// <summary>
        /// Each property reads the COM object on every access, with no caching, so a missing or
        /// mistyped member fails only at runtime.
        /// </summary>
        public string Id => _comObject.id;
        public int ButtonOrKeyId => _comObject.buttonOrKeyId;
        public string DataOnPress => _comObject.dataOnPress;
        public string DataOnRelease => _comObject.dataOnRelease;
        public string DisplayData => _comObject.displayData;
    }
}
