/*
 * Code-behind for a right-hand panel that arranges three step cards either side by side or in a
 * vertical stack. The view model's SmallSizeWindow flag picks the arrangement on load and on each
 * size change. Each layout method changes the grid only when the grid is not already in that
 * arrangement.
 */
using SOLTARIX.UI.Common;
using SOLTARIX.UI.Plugin.ViewModels;
using SOLTARIX.UI.Resources.Helper;
using System.Windows;
using System.Windows.Controls;

namespace SOLTARIX.UI.Module.AddEarbuds_Dongle
{
	public partial class AddEarbuds_DongleRightView : UserControl
    {
		public string CaptionTitle { get; set; } = string.Empty;
        private readonly AddDeviceViewModel _vm;
		public AddEarbuds_DongleRightView(AddDeviceViewModel vm)
		{
			InitializeComponent();
			_vm = vm;
            breakPoints = SoltarixCommonHelper.GetBreakPoints();
            this.CaptionTitle = LangHelper.Instance["AddDevice.KnM.14"];            
		}

		readonly int breakPoints = 1050;
		
        /// <summary>
        /// Both parameters have defaults so UserControl_Loaded can call this with no arguments and
        /// apply the right layout before any resize.
        /// </summary>
        private void UserControl_SizeChanged(object? sender = null, RoutedEventArgs? e = null)
        {
            if (_vm.SmallSizeWindow)
                ChangeToVerticalLayout();
            else
                ChangeToHorizontalLayout();
        }

        private void AdjustBorderHeight()
        {
        }
        
        private void ChangeToVerticalLayout()
        {
            // An Auto height on row 0 means the vertical layout is already in place, so repeated
            // size events return early.
            if (stepsGrid.RowDefinitions[0].Height == GridLength.Auto)
            {
                return;
            }
            stepsGrid.RowDefinitions[0].Height = GridLength.Auto;
            stepsGrid.ColumnDefinitions[1].Width = GridLength.Auto;
            stepsGrid.ColumnDefinitions[2].Width = GridLength.Auto;

            // Cards 2 and 3 move into column 0, rows 1 and 2, below stepsBorder1, which neither
            // layout moves.
            Grid.SetColumn(stepsBorder2, 0);
            Grid.SetRow(stepsBorder2, 1);

            Grid.SetColumn(stepsBorder3, 0);
            Grid.SetRow(stepsBorder3, 2);

            stepsBorder1.Margin = new Thickness(0, 0, 0, 8);
            stepsBorder2.Margin = new Thickness(0, 0, 0, 8);
            stepsBorder3.Margin = new Thickness(0);
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            this.UserControl_SizeChanged();
        }

        private void ChangeToHorizontalLayout()
        {
            // A Star height on row 0 means the horizontal layout is already in place.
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

            // Facing edges each get 4, so neighbouring cards sit 8 apart. For example, card 1's
            // right 4 plus card 2's left 4 gives 8, the same as the bottom gap in the vertical
            // stack.
            stepsBorder1.Margin = new Thickness(0, 0, 4, 0);
            stepsBorder2.Margin = new Thickness(4, 0, 4, 0);
            stepsBorder3.Margin = new Thickness(4, 0, 0, 0);
        }
	}
}
