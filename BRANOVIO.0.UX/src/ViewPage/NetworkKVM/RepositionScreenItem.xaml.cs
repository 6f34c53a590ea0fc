/*
 * Draws one client tile and lets tiles be dragged onto each other to swap the two clients' display
 * positions. SetClientNameID stores the client id, which this tile uses both as a drag source and
 * as a drop target. A drop carrying data from another tile asks the SKvmControl singleton to swap
 * the two ids. The gear button opens the Windows display settings control panel.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Security.AccessControl;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using DDMextension.SeamlessKVM;
using DorreTia.UISetting;
using DorreTia.Utility;
using SeamlessKVM;
using SeamlessKVM.Common;
using System.IO;
using System.Windows.Threading;
using DorreTia.Communication;
using BRANOVIO._0_UX.UI.UIComponent.NetworkKVM;
using ModernWpf.Controls;
using DorreTia;

namespace BRANOVIO._0_UX.ViewPage.NetworkKVM;
/// <summary>
/// RepositionScreenItem.xaml 的互動邏輯
/// </summary>
public partial class RepositionScreenItem : Border
{
    /// <summary>
    /// Empty until SetClientNameID runs, so a drag or drop before then uses an empty id.
    /// </summary>
    string _clientId = string.Empty;

    public RepositionScreenItem()
    {
        InitializeComponent();
    }

    private void RepositionItem_MouseEnter(object sender, MouseEventArgs e)
    {
    }

    private void RepositionItem_MouseLeave(object sender, MouseEventArgs e)
    {
    }

    public void SetClientNameID(SKvmStatusForUi.Client client)
    {
        _clientId = client.Id;
        TitleTextBlock.Text = client.Name;
        TitleTextBlock.Visibility = Visibility.Visible;
        // Online clients show the position number, and offline ones show the disconnect image
        // instead.
        DisconnectImage.Visibility = client.IsOnline ? Visibility.Collapsed : Visibility.Visible;
        // Positions are zero-based, so position 0 is labelled 1.
        ItemID.Text = (client.MultipleDisplaysPosition + 1).ToString();
        ItemID.Visibility = client.IsOnline ? Visibility.Visible : Visibility.Collapsed;
    }

    protected override void OnMouseDown(MouseButtonEventArgs e)
    {
        // Package the data.
        var data = new NetworkKvmDragData();
        data.DragSource = NetworkKvmDragData.Source.MultipleDisplaysItem;
        data.ClientId = _clientId;

        // Inititate the drag-and-drop operation.
        DataFormat format = DataFormats.GetDataFormat(typeof(NetworkKvmDragData).FullName);
        // The payload is stored under the type's full name, which is the same key the drag and
        // drop handlers check for.
        IDataObject dataObject = new DataObject();
        dataObject.SetData(format.Name, data, false);

        // The data object is built on every mouse press, but a drag starts only with the left
        // button; DoDragDrop blocks until the drop completes or is cancelled.
        if (e.LeftButton == MouseButtonState.Pressed)
            DragDrop.DoDragDrop(this, dataObject, DragDropEffects.Move);
    }

    protected override void OnPreviewDragOver(DragEventArgs e)
    {
        var format = typeof(NetworkKvmDragData).FullName;
        // Marking the event handled with no effect rejects other data early, so only this payload
        // type can be dropped here.
        if (!e.Data.GetDataPresent(format))
        {
            e.Effects = DragDropEffects.None;
            e.Handled = true;
        }
    }

    protected override void OnPreviewDragEnter(DragEventArgs e)
    {
        var format = typeof(NetworkKvmDragData).FullName;
        if (!e.Data.GetDataPresent(format))
        {
            e.Effects = DragDropEffects.None;
            e.Handled = true;
        }
    }

    protected override void OnDragEnter(DragEventArgs e)
    {
        // The red border marks the tile under the drag; it goes back to white on leave and on
        // drop.
        BorderBrush = new SolidColorBrush(Colors.Red);
    }

    protected override void OnDragLeave(DragEventArgs e)
    {
        BorderBrush = new SolidColorBrush(Colors.White);
    }

    protected override void OnDrop(DragEventArgs e)
    {
        BorderBrush = new SolidColorBrush(Colors.White);

        var format = typeof(NetworkKvmDragData).FullName;
        if (!e.Data.GetDataPresent(format))
            return;

        var data = e.Data.GetData(format) as NetworkKvmDragData;

        // Only drags that started on a tile cause a swap; payloads of this type from other sources
        // are ignored.
        if (data != null && data.DragSource == NetworkKvmDragData.Source.MultipleDisplaysItem)
        {
            // Swap the positions of the two clients.
            SKvmControl.GetInstance().Swap(_clientId, data.ClientId);
        }
    }

    private void imgSettingGear_Click(object sender, RoutedEventArgs e)
    {
        using (Process p = new Process())
        {
            // Runs rundll32 from the system directory with desk.cpl, which opens the display
            // settings panel.
            string _file = FortifyUtils.BrokenAccess.Validator.PathFilter(System.IO.Path.Combine(Environment.SystemDirectory, "rundll32.exe"));
            p.StartInfo.FileName = _file;
            p.StartInfo.Arguments = "shell32.dll,Control_RunDLL desk.cpl";
            MISCLibrary.RunProcess(p, true, false);
        }
    }
}
