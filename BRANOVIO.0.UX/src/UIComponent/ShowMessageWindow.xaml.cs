/*
 * Yes/no message dialog centred on the screen. The constructor treats title and content as
 * language resource keys, resolves them through LanguageLibrary, and binds the result through a
 * MessageWindowProperty DataContext; an empty title hides the title area. The buttons set
 * DialogResult, which WPF allows only when the window was opened with ShowDialog.
 */
using ModernWpf.Controls;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace BRANOVIO._0_UX.UIComponent
{
    /// <summary>
    /// ShowMessageWindow.xaml 的互動邏輯
    /// </summary>
    public partial class ShowMessageWindow : Window
    {
        public ShowMessageWindow(string title, string content)
        {
            InitializeComponent();
            WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;

            if (string.IsNullOrEmpty(title))
            {
                windowProperty.Title = "";
                windowProperty.TitleVisibility = Visibility.Collapsed;
            }
            else
            {
                windowProperty.Title = global::DorreTia.Utility.LanguageLibrary.FindResourceString(title);
                windowProperty.TitleVisibility = Visibility.Visible;
            }
            // Null or empty content becomes an empty string without a lookup.
            windowProperty.Content = string.IsNullOrEmpty(content) ? "" : global::DorreTia.Utility.LanguageLibrary.FindResourceString(content);
            DataContext = windowProperty;
        }

        /// <summary>
        /// The field initializer runs before the constructor body, so the constructor can fill this
        /// object in.
        /// </summary>
        private MessageWindowProperty windowProperty = new MessageWindowProperty();
        /// <summary>
        /// Change-notifying view model for the dialog; each setter raises PropertyChanged only when
        /// the value actually changes.
        /// </summary>
        public class MessageWindowProperty : INotifyPropertyChanged
        {
            private string _Title;
            public string Title
            {
                get { return _Title; }

                set
                {
                    if (this._Title != value)
                    {
                        this._Title = value;
                        NotifyPropertyChanged("Title");
                    }
                }
            }

            private string _Content;
            public string Content
            {
                get { return _Content; }

                set
                {
                    if (this._Content != value)
                    {
                        this._Content = value;
                        NotifyPropertyChanged("Content");
                    }
                }
            }

            private Visibility _TitleVisibility;
            public Visibility TitleVisibility
            {
                get { return _TitleVisibility; }

                set
                {
                    if (this._TitleVisibility != value)
                    {
                        this._TitleVisibility = value;
                        NotifyPropertyChanged("TitleVisibility");
                    }
                }
            }


            public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
            public void NotifyPropertyChanged(String propName)
            {
                if (this.PropertyChanged != null)
                    this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propName));
            }
        }

        /// <summary>
        /// Scales the grid width by UISetting.ResizedScale once per real change. When the set Width
        /// already matches ActualWidth within one unit the handler stops, which ends the loop that
        /// its own assignment starts. Example: ActualWidth 400 with ResizedScale 0.8 sets Width to
        /// 320, and once layout applies it, the next SizeChanged sees 320 against 320 and returns.
        /// An unset (NaN) Width never passes the check, so the first call always scales.
        /// </summary>
        private void ContentGrid_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            double differenceRatio = Math.Abs(this.ContentGrid.Width - this.ContentGrid.ActualWidth);
            if (0 <= differenceRatio && differenceRatio < 1.0)
                return;

            this.ContentGrid.Width = (this.ContentGrid.ActualWidth * BRANOVIO._0_UX.UI.UISetting.ResizedScale);
        }

        private void btnYes_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult on a window opened with ShowDialog makes ShowDialog return this
            // value.
            this.DialogResult = true;
            Close();
        }

        private void btnNo_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            Close();
        }
    }
}
