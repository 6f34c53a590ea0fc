/*
 * Navigation window built from XAML on top of NavigationWindowBase, which adds a NarratorContent
 * string dependency property and a handler for a "Close" task.
 */
using DorreTia.Communication;
using DDMextension.Utility;
using System;
using System.Windows;
using System.Windows.Controls;

namespace BRANOVIO._0_UX.UIComponent
{
    /// <summary>
    /// NavigationWindowTmp.xaml 的互動邏輯
    /// </summary>
    public partial class NavigationWindowTmp : NavigationWindowBase
    {
        IMonitorLocationUtils _IMonitorLocationUtils;
        /// <summary>
        /// Registered with an empty-string default, so NarratorContent reads "" until it is set.
        /// </summary>
        public static readonly DependencyProperty NarratorContentProperty = DependencyProperty.Register("NarratorContent",
                                                                                                typeof(String),
                                                                                                typeof(NavigationWindowTmp),
                                                                                                new UIPropertyMetadata(""));
        public NavigationWindowTmp(IMonitorLocationUtils monitorLocationUtils, bool overlap_ = true)
            : base(monitorLocationUtils, overlap_)
        {
            this.overlap = overlap_;
            InitializeComponent();
        }

        /// <summary>
        /// This method hides the base method rather than overriding it, so the MainMenu.onDelegate
        /// subscription made in the base constructor still calls the base version; this "Close"
        /// handling runs only when the method is called through a NavigationWindowTmp reference.
        /// </summary>
        public new void onChhildTask(string sTask)
        {
            switch (sTask)
            {
                case "Close":
                    Close();
                    break;
                default:
                    break;
            }

        }

        public string NarratorContent
        {
            get { return (String)GetValue(NarratorContentProperty); }
            set { SetValue(NarratorContentProperty, value); }
        }
    }
}
