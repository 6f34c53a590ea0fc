/*
 * Copies an assigned action's values out of a late-bound COM object into a COM-visible object. The
 * constructor wraps the object in a proxy, reads each value from it once and stores it in
 * properties that only this class can set, except ProgrammableKeyId, which the constructor leaves
 * at zero.
 */
namespace JalraRix.DPeM.Broker
{
    using JalraRix.DPeM.Broker.COM;

    using System;
    using System.Runtime.InteropServices;

    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [Guid(Config.ClassGuid.AssignedAction)]
    internal class AssignedAction : IAssignedAction
    {
        // Dynamic is slower compared to COM Object interaction, with DLR  the Object is casted to an internal IDispatch Interface
        public AssignedAction(object comObject)
        {
            // The dynamic cast makes the wrapper bind the COM object's members at run time, and
            // every value below is read through the resulting proxy.
            var assignedAction = COMProxy<COM.IAssignedAction>.CreateProxy(new COM.AssignedAction((dynamic)comObject));

            // The COM object's Id is stored under the name BaseGuid.
            BaseGuid = assignedAction.Id;
            ButtonOrKeyId = assignedAction.ButtonOrKeyId;
            DataOnPress = assignedAction.DataOnPress;
            DataOnRelease = assignedAction.DataOnRelease;
            DisplayData = assignedAction.DisplayData;
        }

        public int ProgrammableKeyId { get; set; }
        public int ButtonOrKeyId { get; private set; }

        public string BaseGuid { get; private set; } = string.Empty;
        public string DisplayData { get; private set; } = string.Empty;
        public string DataOnPress { get; private set; } = string.Empty;
        public string DataOnRelease { get; private set; } = string.Empty;
    }
}
