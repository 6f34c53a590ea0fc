/*
 * Shared helper for the network KVM wizard pages that forwards a language-refresh job to a handler
 * supplied by the page. Pages call OnBaseLoaded and OnBaseUnloaded from their own load and unload
 * events, so the status subscription is added and removed in pairs. While subscribed, each status
 * update that finds the KVM online raises the job again.
 */
using SeamlessKVM;
using System.Windows;

namespace BRANOVIO._0_UX.ViewPage.NetworkKVM
{
    public class NetworkKvmWizardBase
    {
        public delegate object onDelegateHandler(global::DorreTia.Communication.MessageObject mo);
        public event onDelegateHandler OnDelegate; 
        private readonly SKvmControl _skvmControl = SKvmControl.GetInstance();

        public NetworkKvmWizardBase(onDelegateHandler dh)
        {
            OnDelegate += dh;
        }

        public void OnBaseLoaded(object sender, RoutedEventArgs e)
        {
            _skvmControl.StatusUpdated += SKvm_StatusUpdated;
            // Also sends the job immediately when the KVM is already running and online, so the
            // page does not wait for the next status update.
            if (_skvmControl.IsRunning() && _skvmControl.IsOnline())
                DoDelegate(global::DorreTia.Communication.TargetJob.ReLanguage, 0, 0, this);
        }

        public void OnBaseUnloaded(object sender, RoutedEventArgs e)
        {
            _skvmControl.StatusUpdated -= SKvm_StatusUpdated;
        }

        private void SKvm_StatusUpdated(object sender, SeamlessKVM.Common.SKvmStatusForUi status)
        {
            if (_skvmControl.IsOnline() == false) return;            
            DoDelegate(global::DorreTia.Communication.TargetJob.ReLanguage, 0, 0, this);
        }

        /// <summary>
        /// Packs the job and parameters into a message and returns the handler's result. If several
        /// handlers are attached, the last one's result is returned.
        /// </summary>
        protected object DoDelegate(global::DorreTia.Communication.TargetJob job, int param1, int param2, object obj)
        {
            var mo = new global::DorreTia.Communication.MessageObject();
            mo.job = job;
            mo.param1 = param1;
            mo.param2 = param2;
            mo.obj = obj;

            return this.OnDelegate(mo);
        }        
    }
}
