/*
 * Code-behind for a user control that only loads its XAML layout; it defines no behaviour, state
 * or event handlers of its own.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Effects;
using SeamlessKVM.Common;
using DorreTia;
using DorreTia.Utility;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;
using Windows.UI.Popups;
using System.Net.Sockets;
using SeamlessKVM;

namespace BRANOVIO._0_UX.UI.UIComponent.NetworkKVM
{
    #region (Disable)SeamlessKVM FunctionalUserControl

    /// <summary>
    /// expKVMUCNetworkDisable.xaml 的互動邏輯
    /// </summary>
    public partial class expKVMUCNetworkDisable : UserControl
    {
        #region Constructors, Destructor
        /// <summary>
        /// Builds the visual tree from XAML and initialises nothing else.
        /// </summary>
        public expKVMUCNetworkDisable()
        {
            InitializeComponent();
        }
        #endregion
    }
    #endregion
}
