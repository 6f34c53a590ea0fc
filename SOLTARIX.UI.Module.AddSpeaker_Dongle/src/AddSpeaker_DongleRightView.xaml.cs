/*
 * Arranges three step panels and switches them between a stacked layout and a side-by-side layout.
 * On load and on every size change, the view model's SmallSizeWindow decides which layout applies.
 * When it is true, the second and third panels move to column 0 on rows 1 and 2. When it is false,
 * they move to columns 1 and 2 of row 0, and those columns share width equally. Each layout method
 * first inspects row 0's height and returns early if its layout is already in place, so repeated
 * size events do no extra work.
 */
using SOLTARIX.UI.Common;
using SOLTARIX.UI.Plugin.ViewModels;
using SOLTARIX.UI.Resources.Helper;
using System.Windows;
using System.Windows.Controls;

namespace SOLTARIX.UI.Module.AddSpeaker_Dongle
{
    public partial class AddSpeaker_DongleRightView : UserControl
    {
        private readonly AddDeviceViewModel _vm;

        public string CaptionTitle { get; set; } = string.Empty;

        private readonly int breakPoints = 1050;
        public AddSpeaker_DongleRightView(AddDeviceViewModel vm)
        {
            InitializeComponent();
            _vm = vm;
            breakPoints = SoltarixCommonHelper.GetBreakPoints();
            // Looked up once at construction and never re-read here, so the caption keeps this
            // value unless CaptionTitle is set again.
            CaptionTitle = LangHelper.Instance["AddDevice.KnM.14"];
        }

        /// <summary>
        /// The default null arguments let UserControl_Loaded call this method directly without a
        /// real event.
        /// </summary>
        private void UserControl_SizeChanged(object sender = null, SizeChangedEventArgs e = null)
        {
            if (_vm.SmallSizeWindow)
            {
                ChangeToVerticalLayout();
            }
            else
            {
                ChangeToHorizontalLayout();
            }
        }

        private void ChangeToVerticalLayout()
        {
            // An Auto height on row 0 marks the stacked layout as already applied.
            if (stepsGrid.RowDefinitions[0].Height == GridLength.Auto)
            {
                return;
            }
            // Auto sizing lets each row fit its panel and collapses columns 1 and 2 once they are
            // empty.
            stepsGrid.RowDefinitions[0].Height = GridLength.Auto;
            stepsGrid.ColumnDefinitions[1].Width = GridLength.Auto;
            stepsGrid.ColumnDefinitions[2].Width = GridLength.Auto;

            Grid.SetColumn(stepsBorder2, 0);
            Grid.SetRow(stepsBorder2, 1);
            Grid.SetColumn(stepsBorder3, 0);
            Grid.SetRow(stepsBorder3, 2);

            // An 8 px bottom margin separates the stacked panels, and the last panel gets no
            // trailing gap.
            stepsBorder1.Margin = new Thickness(0, 0, 0, 8);
            stepsBorder2.Margin = new Thickness(0, 0, 0, 8);
            stepsBorder3.Margin = new Thickness(0);
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Applies the layout that matches the current SmallSizeWindow value as soon as the
            // control loads.
            UserControl_SizeChanged(null, null);
        }

        private void ChangeToHorizontalLayout()
        {
            // A star height on row 0 marks the side-by-side layout as already applied.
            if (stepsGrid.RowDefinitions[0].Height.GridUnitType == GridUnitType.Star)
            {
                return;
            }

            stepsGrid.RowDefinitions[0].Height = new GridLength(1, GridUnitType.Star);
            stepsGrid.ColumnDefinitions[1].Width = new GridLength(1, GridUnitType.Star);
            stepsGrid.ColumnDefinitions[2].Width = new GridLength(1, GridUnitType.Star);

            Grid.SetRow(stepsBorder2, 0);
            Grid.SetColumn(stepsBorder2, 1);
            Grid.SetRow(stepsBorder3, 0);
            Grid.SetColumn(stepsBorder3, 2);

            // The inner margins of 4 + 4 give an 8 px gap between neighbouring panels, matching
            // the 8 px spacing of the stacked layout.
            stepsBorder1.Margin = new Thickness(0, 0, 4, 0);
            stepsBorder2.Margin = new Thickness(4, 0, 4, 0);
            stepsBorder3.Margin = new Thickness(4, 0, 0, 0);
        }
    }
}
