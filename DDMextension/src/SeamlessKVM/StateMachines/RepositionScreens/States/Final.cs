/*
 * Terminal state entered by Stop; it inherits the empty Entry, Exit and Handle.
 */
using DdmCommon;

namespace DDMextension.SeamlessKVM.StateMachines.RepositionScreens.States
{
    public class Final : State
    {
        public Final(IContext context) : base(context) { }
    }
}
