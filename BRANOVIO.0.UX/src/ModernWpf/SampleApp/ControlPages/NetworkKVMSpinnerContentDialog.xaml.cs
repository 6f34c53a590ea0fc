/*
 * Shows a waiting dialog with a message, a cancel button and an optional countdown that closes it
 * by itself. ShowWaitDialog queues the text and ShowAsync on the dispatcher, then starts the
 * shared timer t if waitSec is non-zero. The timer's Tick, the cancel button and outside callers
 * all close through CloseDialog or CloseDialogNow. Both of these hide the dialog, reset
 * DDMHandler's show flag, detach the dialog from its parent and stop t. The grid width is rescaled
 * by UISetting.ResizedScale on size changes and when DDMHandler delivers a SHOW_WAITCALL_INFO job.
 */
using BRANOVIO._0_UX.DorreTia.Utility;
using BRANOVIO._0_UX.UI;
using DDMExtension.DDMHandler;
using ModernWpf.Controls;
using System;
using System.Collections.Generic;
using System.Security.Policy;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using MessageBox = ModernWpf.MessageBox;
using Timer = System.Windows.Forms.Timer;

namespace ModernWpf.SampleApp.ControlPages
{
    /// <summary>
    /// NetworkKVMSpinnerContentDialog.xaml 
    /// NetworkKVM Future for Multi-BMC
    /// </summary>
    public partial class NetworkKVMspinnerContentDialog : ContentDialog
    {
        /// <summary>
        /// Countdown timer shared by SetTimer and both close paths, which stop it.
        /// </summary>
        private System.Windows.Forms.Timer t = new System.Windows.Forms.Timer();
        private int Timeout = 10;

        /// <summary>
        /// 初始化 NetworkKVMSpinnerContentDialog 的新實例。
        /// </summary>
        public NetworkKVMspinnerContentDialog()
        {
            // InitializeComponent must run first so that NetworkKVMContentGrid exists before its
            // SizeChanged event is hooked.
            InitializeComponent();
            // 監聽 ContentGrid 的大小變更事件，避免 UI 出現不適當的拉伸或變形
            this.NetworkKVMContentGrid.SizeChanged += ContentGrid_SizeChanged;
            // 註冊 DDM 事件，接收外部指令
            DDMHandler.GetInstance().RecieveEvent += new DDMHandler.DDMRecvDataHandler(this.BasicRecieveEvent);
        }

        #region === Event Handlers & UI Helper Functions ===

        /// <summary>
        /// 當 ContentGrid 大小改變時觸發，避免 UI 文字排列不當導致顯示異常。
        /// </summary>
        private void ContentGrid_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // DMG 每次啟動會自動帶起 UI，但有時寬度會異常，需透過大小變化檢查修正
            if (0 <= Math.Abs(this.NetworkKVMContentGrid.Width - this.NetworkKVMContentGrid.ActualWidth) &&
                Math.Abs(this.NetworkKVMContentGrid.Width - this.NetworkKVMContentGrid.ActualWidth) < 1)
                return;

            // Reached when Width and ActualWidth differ by 1 or more, or when Width is unset
            // (NaN), because NaN fails the < 1 test. Example: ActualWidth 300 and ResizedScale 1.2
            // give Width 360. The SizeChanged this causes then compares 360 with 360 once layout
            // applies the new width, and returns.
            this.NetworkKVMContentGrid.Width = this.NetworkKVMContentGrid.ActualWidth * UISetting.ResizedScale;
        }

        /// <summary>
        /// 接收 IPC 指令，當收到特定訊息時調整 ContentGrid 的寬度。
        /// </summary>
        private void BasicRecieveEvent(global::DorreTia.Communication.CommunityDataStruct args)
        {
            // If Value is not a Dictionary<string, object>, lacks the Job key or holds another
            // type, the cast throws. The catch below logs that at ERROR instead of letting it
            // reach the sender.
            try
            {
                // 從 IPC 訊息中取得目標工作編號
                global::DorreTia.Communication.TargetJob idx = (global::DorreTia.Communication.TargetJob)((Dictionary<string, object>)args.Value)["Job"];

                // Only SHOW_WAITCALL_INFO acts; every other job falls through. It resizes without
                // the 1-pixel check used in ContentGrid_SizeChanged.
                switch (idx)
                {
                    case global::DorreTia.Communication.TargetJob.SHOW_WAITCALL_INFO: // 顯示等待資訊
                        // 僅在 ContentGrid 為可見狀態時進行調整
                        if (this.NetworkKVMContentGrid.IsVisible)
                            this.NetworkKVMContentGrid.Width = this.NetworkKVMContentGrid.ActualWidth * UISetting.ResizedScale;
                        break;
                }
            }
            catch (Exception ex)
            {
                global::DorreTia.Logger.LogLine(global::DorreTia.LogLevel.ERROR, $"{this.GetType().Name} BasicRecieveEvent exception, e = {ex.ToString()}");
            }
        }

        #endregion

        #region === Public Methods ===

        /// <summary>
        /// 設定此對話框的擁有者視窗。
        /// </summary>
        /// <param name="w">擁有者視窗實例</param>
        public void SetOwner(Window w)
        {
            this.Owner = w;
        }

        /// <summary>
        /// 顯示等待中對話框，並可選擇自動關閉時間。
        /// </summary>
        /// <param name="ShowInfo">呈現於對話框上的訊息文字</param>
        /// <param name="waitSec">等待秒數（0 表示永久顯示）</param>
        /// <param name="w">此對話框所屬視窗</param>
        public async void ShowWaitDialog(string ShowInfo, int waitSec = 0, Window w = null)
        {
            try
            {
                global::DorreTia.Logger.LogLine(global::DorreTia.LogLevel.TRACE, $"spinnerContentDialog ShowDialog");
#pragma warning disable CS4014 // 因為此呼叫不會被等候，因此會在呼叫完成之前繼續執行目前的方法
                // Awaiting the Background-priority operation returns only after the delegate has
                // run, so SetTimer starts after ShowAsync has been called. The task returned by
                // ShowAsync is discarded.
                await Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new Action(
                delegate
                {
                    MISC.ClosePreviousPopup(null);
                    this.NetworkKVMShowText.Text = ShowInfo;
                    if (w != null)
                    {
                        this.Owner = w;
                    }
                    DDMHandler.setContentDialogShow(true);
                    global::DorreTia.Logger.LogLine(global::DorreTia.LogLevel.TRACE, "[spinnerContentDialog.ShowWaitDialog] ShowAsync");
                    this.ShowAsync(); // 顯示對話框
                }));

#pragma warning restore CS4014 // 因為此呼叫不會被等候，因此會在呼叫完成之前繼續執行目前的方法

                // 如果有設定等待時間，則設定倒數自動關閉
                if (waitSec != 0)
                {
                    // The interval is waitSec * 1000 ms, so 5 gives 5000. A negative waitSec makes
                    // the Timer's Interval setter throw, and the catch below logs the exception.
                    SetTimer(waitSec);
                }
            }
            catch (Exception ex)
            {
                global::DorreTia.Logger.LogLine(global::DorreTia.LogLevel.TRACE, "[spinnerContentDialog.ShowWaitDialog]" + ex.ToString());
            }
        }

        /// <summary>
        /// 非同步關閉對話框。
        /// </summary>
        public async void CloseDialog()
        {
#pragma warning disable CS4014 // 因為此呼叫不會被等候，因此會在呼叫完成之前繼續執行目前的方法
            // The delegate is async, so it runs as an async void Action. The awaited BeginInvoke
            // completes at the first Task.Delay, and hiding, detaching and stopping t follow about
            // 100 ms later without the caller waiting.
            await Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new Action(
                async delegate
                {
                    await Task.Delay(100);
                    this.Hide();
                    DDMHandler.setContentDialogShow(false);

                    // Clearing the parent's ContentProperty detaches the dialog from the element
                    // hosting it; with no parent this step is skipped.
                    System.Windows.DependencyObject parent = this.Parent;
                    if (parent != null) parent.SetValue(ContentPresenter.ContentProperty, null);

                    // 忙碌中訊息 透過計時器關閉
                    t.Stop();

                    await Task.Delay(100);
                }));

#pragma warning restore CS4014 // 因為此呼叫不會被等候，因此會在呼叫完成之前繼續執行目前的方法
        }

        /// <summary>
        /// 立即關閉對話框。
        /// </summary>
        public void CloseDialogNow()
        {
            // Performs the same steps as CloseDialog, but synchronously and without delay, so it
            // must be called on the thread that owns the dialog.
            this.Hide();
            DDMHandler.setContentDialogShow(false);
            System.Windows.DependencyObject parent = this.Parent;
            if (parent != null) parent.SetValue(ContentPresenter.ContentProperty, null);
            // 忙碌中訊息 透過計時器關閉
            t.Stop();
        }
        #endregion
        #region === Timer-related Methods ===

        /// <summary>
        /// 設定計時器，當時間到達指定秒數時自動觸發倒數事件處理程序。
        /// 適用於倒數顯示等需求。
        /// </summary>
        /// <param name="waitSec">倒數時間（秒）</param>
        private void SetTimer(int waitSec)
        {
            // 設定倒數事件處理程序，當倒數結束後自動關閉 ContentDialog
            this.t.Interval = waitSec * 1000;  //設定每數幾毫秒引發執行“倒數事件”  
            // Tick repeats every Interval until Stop. The first Tick calls CloseDialog, which
            // stops t.
            this.t.Tick += new System.EventHandler(this.timer_Tick);
            this.t.Start();
        }

        /// <summary>
        /// Timer 的 Tick 事件處理程序
        /// 計時到達後自動關閉對話框
        /// </summary>
        private void timer_Tick(object sender, EventArgs e)
        {
            CloseDialog();
        }

        #endregion

        #region === Keyboard Event Handling ===

        /// <summary>
        /// 處理鍵盤事件，當按下 Enter 鍵時關閉預設的 ContentDialog 行為。
        /// 可避免用戶誤按 Enter 導致對話框直接關閉。
        /// </summary>
        /// <param name="sender">觸發事件的物件</param>
        /// <param name="e">鍵盤事件相關資訊</param>
        private void ContentDialog_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                // Handling Enter in the tunnelling preview phase keeps it from reaching the
                // dialog, so Enter cannot close it. Other keys pass through.
                e.Handled = true;//不會跳出
            }
        }
        #endregion

        #region === Button Click Event ===

        /// <summary>
        /// 取消按鈕點擊事件，當使用者按下取消按鈕時呼叫。
        /// 會關閉目前的 ContentDialog。
        /// </summary>
        /// <param name="sender">觸發事件的物件</param>
        /// <param name="e">事件相關資訊</param>
        private void btnCancel_NetworkKVMSpinnerDialog_Click(object sender, RoutedEventArgs e)
        {
            // Cancel uses the dispatched CloseDialog, so the dialog disappears about 100 ms after
            // the click.
            CloseDialog();
        }
        #endregion
    }
}
