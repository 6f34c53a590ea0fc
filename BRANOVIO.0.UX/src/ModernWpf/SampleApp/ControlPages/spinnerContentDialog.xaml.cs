/*
 * Shows a waiting dialog, bound to ContentGrid and ShowText, with an optional timed close.
 * ShowWaitDialog queues the text and ShowAsync on the dispatcher and then may start the timer t.
 * The Tick, the cancel button and callers all close through CloseDialog or CloseDialogNow, which
 * hide the dialog, reset DDMHandler's show flag, detach it from its parent and stop t. CloseDialog
 * acts only while the dialog is visible. directContentGrid_SizeChanged lets callers force a resize
 * that also applies UISetting.ScaleFactor.
 */
using BRANOVIO._0_UX.DorreTia.Utility;
using BRANOVIO._0_UX.UI;
using DDMExtension.DDMHandler;
using ModernWpf.Controls;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using MessageBox = ModernWpf.MessageBox;
using Timer = System.Windows.Forms.Timer;

namespace ModernWpf.SampleApp.ControlPages
{
    /// <summary>
    /// spinnerContentDialog.xaml 
    /// DDM_Future for Multi-BMC
    /// </summary>
    public partial class spinnerContentDialog : ContentDialog
    {
        private System.Windows.Forms.Timer t = new System.Windows.Forms.Timer();
        private int Timeout = 10;

        /// <summary>
        /// Hooks SizeChanged after InitializeComponent and subscribes to DDMHandler, so DDM
        /// messages can rescale the grid from construction on.
        /// </summary>
        public spinnerContentDialog()
        {
            InitializeComponent();
            this.ContentGrid.SizeChanged += ContentGrid_SizeChanged;
            DDMHandler.GetInstance().RecieveEvent += new DDMHandler.DDMRecvDataHandler(this.BasicRecieveEvent);

        }

        // ContentDialog 尺寸調整
        // DMG start 會 call UI 有時會帶不起來
        // 有時 ContentDialog 會有狀況(變長)，由下方程式檢查寬度
        private void ContentGrid_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            
            // Returns when Width is within 1 pixel of ActualWidth; for example, 400 against 400.5
            // gives 0.5 and returns. An unset Width is NaN, fails the < 1 test and is replaced.
            if (0 <= Math.Abs(this.ContentGrid.Width - this.ContentGrid.ActualWidth) &&
                Math.Abs(this.ContentGrid.Width - this.ContentGrid.ActualWidth) < 1)
                return;
            this.ContentGrid.Width = this.ContentGrid.ActualWidth * UISetting.ResizedScale;           
        }

        /// <summary>
        /// On-demand form of the handler with the same 1-pixel check, but the new width also
        /// applies ScaleFactor. Example: ActualWidth 300, ResizedScale 1.2 and ScaleFactor 1.5 give
        /// 540.
        /// </summary>
        public void directContentGrid_SizeChanged()
        {

            if (0 <= Math.Abs(this.ContentGrid.Width - this.ContentGrid.ActualWidth) &&
                Math.Abs(this.ContentGrid.Width - this.ContentGrid.ActualWidth) < 1)
                return;
            this.ContentGrid.Width = this.ContentGrid.ActualWidth * UISetting.ResizedScale * UISetting.ScaleFactor;
        }

        private void BasicRecieveEvent(global::DorreTia.Communication.CommunityDataStruct args)
        {
            try
            {
                // A failed cast or a missing Job key throws and is logged at ERROR below. Only
                // SHOW_WAITCALL_INFO changes anything, and it resizes without the 1-pixel check.
                global::DorreTia.Communication.TargetJob idx = (global::DorreTia.Communication.TargetJob)((Dictionary<string, object>)args.Value)["Job"];
                switch (idx)
                {
                    case global::DorreTia.Communication.TargetJob.SHOW_WAITCALL_INFO: //顯示  DRB 取消按寛度小於 ContentDialog

                        if (this.ContentGrid.IsVisible) //直接 sender.Parent 連結為 Null
                            this.ContentGrid.Width = this.ContentGrid.ActualWidth * UISetting.ResizedScale;

                        break;
                }
            }
            catch (Exception e)
            {
                global::DorreTia.Logger.LogLine(global::DorreTia.LogLevel.ERROR, string.Format("{0} BasicRecieveEvent exception, e = {1}", this.GetType().Name, e.ToString()));
            }
        }
        public void SetOwner(Window w)
        {
            this.Owner = w;
        }

        /// <summary>
        /// ShowText().Text 唯一對話框顯示訊息  
        /// waitSec 等待秒數，即秒數到關閉對話框
        /// 預設值為不等待，且只能手動關閉
        /// 例如: spinnerContentDialog s = new spinnerContentDialog();
        /// s.ShowWaitDialog("Loading");    //顯示等待訊息
        /// s.CloseDialogNow();             //訊息顯示結束即關閉
        /// </summary>  
        public async void ShowWaitDialog(string ShowInfo, int waitSec = 0, Window w = null)
        {

            try
            {
                global::DorreTia.Logger.LogLine(global::DorreTia.LogLevel.TRACE, $"spinnerContentDialog ShowDialog");
#pragma warning disable CS4014 // 因為此呼叫不會被等候，因此會在呼叫完成之前繼續執行目前的方法
                // The await returns after the delegate has run on the dispatcher, so SetTimer
                // starts only after ShowAsync has been called. The task from ShowAsync is
                // discarded.
                await Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new Action(
                 delegate
                 {
                     MISC.ClosePreviousPopup(null);
                     this.ShowText.Text = ShowInfo;
                     if (w != null)
                     {
                         this.Owner = w;
                     }
                     DDMHandler.setContentDialogShow(true);
                     global::DorreTia.Logger.LogLine(global::DorreTia.LogLevel.TRACE, $"[spinnerContentDialog.ShowWaitDialog] ShowAsync");
                     this.ShowAsync();
                 }));
#pragma warning restore CS4014 // 因為此呼叫不會被等候，因此會在呼叫完成之前繼續執行目前的方法

                if (waitSec != 0)
                {
                    // waitSec 3 gives a 3000 ms interval. A negative value is rejected by the
                    // Interval setter, and the exception is logged at TRACE below.
                    SetTimer(waitSec);   //waitting Timeout->CloseDialog

                }
            }
            catch (Exception e)
            {
                global::DorreTia.Logger.LogLine(global::DorreTia.LogLevel.TRACE, "[spinnerContentDialog.ShowWaitDialog]" + e.ToString());
            }
        }


        public async void CloseDialog()
        {
#pragma warning disable CS4014 // 因為此呼叫不會被等候，因此會在呼叫完成之前繼續執行目前的方法                              

            // The delegate is synchronous, so the awaited operation ends only after the whole
            // close sequence. The two Thread.Sleep calls hold the dispatcher thread for about 200
            // ms in total.
            await Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new Action(
                   delegate
                   {

                       // While the dialog is not visible nothing runs, so ticks or clicks after it
                       // is hidden do nothing and t is not stopped.
                       if (this.IsVisible)
                       {
                           System.Threading.Thread.Sleep(100);
                           this.Hide();
                           DDMHandler.setContentDialogShow(false);

                           // Clearing the parent's ContentProperty detaches the dialog from its
                           // host; this is skipped when there is no parent.
                           System.Windows.DependencyObject parent = this.Parent;
                           if (parent != null) parent.SetValue(ContentPresenter.ContentProperty, null);

                           // 忙碌中訊息 透過計時器關閉
                           t.Stop();
                           System.Threading.Thread.Sleep(100);
                       }

                   }));


#pragma warning restore CS4014 // 因為此呼叫不會被等候，因此會在呼叫完成之前繼續執行目前的方法

        }

        /// <summary>
        /// Runs unconditionally and synchronously, touching the dialog and its parent directly, so
        /// it must be called on the dialog's thread.
        /// </summary>
        public void CloseDialogNow()
        {
            this.Hide();
            DDMHandler.setContentDialogShow(false);
            System.Windows.DependencyObject parent = this.Parent;
            if (parent != null) parent.SetValue(ContentPresenter.ContentProperty, null);
            // 忙碌中訊息 透過計時器關閉
            t.Stop();
        }
        #region  Timer/關閉對話框

        private void SetTimer(int waitSec)
        {
            // 等待訊息 透過計時器關閉
            this.t.Interval = waitSec * 1000;  //設定每數幾毫秒引發執行“倒數事件”  
            // Tick repeats every Interval until Stop. The first Tick calls CloseDialog, which
            // stops t only while the dialog is visible.
            this.t.Tick += new System.EventHandler(this.timer_Tick);
            this.t.Start();
        }

        //Timer 的 Tick 事件
        private void timer_Tick(object sender, EventArgs e)
        {
            CloseDialog();
        }
        #endregion

        #region  不處理按Enter
        private void ContentDialog_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Handling Enter in the preview phase keeps it from reaching the dialog, so Enter
            // cannot close it.
            if (e.Key == Key.Enter)
            {
                e.Handled = true;//不會跳出
            }
        }
        #endregion

        #region  Cancel 按鈕
        // 取消按鈕
        private void btnCancel_SpinnerDialog_Click(object sender, RoutedEventArgs e)
        {
            // Cancel goes through CloseDialog, so once the dialog is hidden a click has no effect.
            CloseDialog();
        }
        #endregion
    }





}
