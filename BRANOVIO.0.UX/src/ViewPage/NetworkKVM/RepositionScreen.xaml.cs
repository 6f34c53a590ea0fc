/*
 * Shows the network KVM clients as up to four tiles, one per display position, and lets the user
 * close the window or send an identify request. While the page is loaded, it listens to the
 * SKvmControl singleton's StatusUpdated event, and each status is redrawn on the UI thread by
 * SetFullWindowLayout. That method reads the primary source on a background task, then restyles
 * the tiles on the dispatcher. Unloading detaches the handler, so Loaded and Unloaded must stay
 * paired.
 */
using DorreTia;
using BRANOVIO._0_UX.ViewPage.NetworkKVM;
using DDMextension.SeamlessKVM;
using DDMextension.Utility;
using DorreTia.Monitor;
using DorreTia.UISetting;
using SeamlessKVM;
using SeamlessKVM.Common;
using SeamlessKVM.Utils;
using ModernWpf.Controls;
using System;
using System.CodeDom;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.IO.Pipes;
using System.Runtime.InteropServices.JavaScript;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Forms;
using System.Windows.Media;
using System.Windows.Threading;
using DorreTia.Communication;
using DorreTia.Utility;
using DalroVan;
using Application = System.Windows.Application;

namespace BRANOVIO._0_UX.ViewPage.NetworkKVM;

/// <summary>
/// RepositionScreen.xaml 的互動邏輯
/// </summary>
public partial class RepositionScreen : Page
{
    /// <summary>
    /// Indexed by a client's MultipleDisplaysPosition, so the order Item1 to Item4 set in the
    /// constructor decides which tile shows which position.
    /// </summary>
    RepositionScreenItem[] _Repositionitems;

    BrushConverter bc = new BrushConverter();
    SKvmControl _skvmControl;

    public RepositionScreen()
    {
        InitializeComponent();
        _Repositionitems = new[] { Item1, Item2, Item3, Item4 };
        _skvmControl = SKvmControl.GetInstance();
    }

    private void Page_Loaded(System.Object sender, System.Windows.RoutedEventArgs e)
    {
        // The handler is attached before UpdateUI is called, so a status raised by that call
        // already reaches this page.
        _skvmControl.StatusUpdated += SKvm_StatusUpdated;
        _skvmControl.UpdateUI();

        // Queued at SystemIdle priority, so the full UI form is hidden only after pending
        // dispatcher work, such as this page's layout and rendering, has run.
        System.Windows.Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.SystemIdle, new Action(() =>
        {
            FormHandler.GetInstance().FullUIForm.Hide();
        }));
    }

    private void Page_Unloaded(System.Object sender, System.Windows.RoutedEventArgs e)
    {
        // Without this, the singleton would keep a reference to the page and go on redrawing it
        // after it is gone.
        _skvmControl.StatusUpdated -= SKvm_StatusUpdated;
    }

    private void SKvm_StatusUpdated(object sender, SKvmStatusForUi status)
    {
        // The tiles can only be touched on the dispatcher thread, so the redraw is queued there.
        Application.Current.Dispatcher.BeginInvoke(new Action(() =>
        {
            SetFullWindowLayout(status.Clients);
        }), DispatcherPriority.Normal);
    }

    public void SetFullWindowLayout(List<SKvmStatusForUi.Client> clients)
    {
        //2024/4/10 Add Work around for reposition falied.
        new Task(() =>
        {
            // PrimarySource is read on the task's thread; the captured value is then used on the
            // UI thread to pick which tile is styled as the main source.
            int MainSource = DDMSKvmSystemManager.GetInstance().PrimarySource;

            Application.Current.Dispatcher.BeginInvoke(() =>
            {
                // Every tile is hidden first, so positions that no client reports in this update
                // stay hidden.
                foreach (var item in _Repositionitems)
                {
                    item.Visibility = Visibility.Hidden;
                }

                foreach (var client in clients)
                {
                    // Each client has its own try block, so an exception for one client is logged
                    // and the remaining clients are still drawn.
                    try
                    {
                        int item_idx = client.MultipleDisplaysPosition;
                        // Clients whose position fails the validity check get no tile.
                        if (!CommonUtils.IsValidPosition(item_idx))
                            continue;

                        var item = _Repositionitems[item_idx];
                        item.SetClientNameID(client);

                        // The primary source's tile is 288x162 and the others are 160x90; both are
                        // 16:9, and the main tile is 1.8 times larger in each direction.
                        if (MainSource == client.MonitorSource)
                        {
                            _Repositionitems[item_idx].Width = 288;
                            _Repositionitems[item_idx].Height = 162;
                            _Repositionitems[item_idx].Background = (Brush)bc.ConvertFrom("#078FFF");
                            _Repositionitems[item_idx].ItemID.Foreground = Brushes.White;
                            _Repositionitems[item_idx].TitleTextBlock.Foreground = Brushes.White;
                            Logger.LogLine(LogLevel.Debug, "[Reposition Client] MainSource = " + MainSource);
                        }
                        else
                        {
                            _Repositionitems[item_idx].Width = 160;
                            _Repositionitems[item_idx].Height = 90;
                            _Repositionitems[item_idx].Background = Brushes.White;
                            _Repositionitems[item_idx].ItemID.Foreground = Brushes.Black;
                            _Repositionitems[item_idx].TitleTextBlock.Foreground = (Brush)bc.ConvertFrom("#666666");		//#666666
                            Logger.LogLine(LogLevel.Debug, "[Reposition Client] Not MainSource");
                        }

                        item.Visibility = Visibility.Visible;

                        // Show gear only for the local device
                        if (client.IsLocal)
                        {
                            _Repositionitems[item_idx].imgSettingGearBottom.Visibility = Visibility.Visible;
                        }
                        else
                        {
                            _Repositionitems[item_idx].imgSettingGearBottom.Visibility = Visibility.Hidden;
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.LogLine("[NetworkKVM] Failed to SetFullWindowLayout exception=" + ex.Message);
                    }
                }
            });
        }).Start();
    }

    private void btn_RepositionScreen_Close_Click(object sender, RoutedEventArgs e)
    {
        Window win = Window.GetWindow(this);
        // Closes the whole window that hosts this page, not just the page.
        win.Close();
    }

    private void btn_RepositionScreen_Identify_Click(object sender, RoutedEventArgs e)
    {
        _skvmControl.SendIdentify();
    }
}
