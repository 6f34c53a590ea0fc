using System.Windows;
using System.Windows.Controls;
using DorreTia.Utility;

namespace BRANOVIO._0_UX.UI.UIComponent
{
    /// <summary>
    /// One row of the menu launcher's configuration page: a box with the names of the functions
    /// the monitor supports, showing the row's function, and a delete button. Both carry the row's
    /// number in Tag; the button is shown on the rows that may be removed (bDefaultFunction).
    /// </summary>
    public class MenuLauncherConfigGrid : Grid
    {
        public ComboBox cbFunctionItem { get; } = new ComboBox { Margin = new Thickness(4), MinWidth = 240 };
        public Button btnDelete { get; } = new Button { Margin = new Thickness(4), Content = "\u2715" };

        private int _gridID;

        public MenuLauncherConfigGrid()
        {
            ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            SetColumn(btnDelete, 1);
            Children.Add(cbFunctionItem);
            Children.Add(btnDelete);
        }

        /// <summary>
        /// Fills the row: the names of the supported functions (totalFuncs' resource names, UP
        /// series models showing brightness and contrast as luminance), with the function func
        /// selected.
        /// </summary>
        public void setInput(string modelName, int index, string[] totalFuncs, List<int> supportFuncs, int func, bool bDefaultFunction)
        {
            _gridID = index;
            cbFunctionItem.Tag = index;
            btnDelete.Tag = index;
            btnDelete.Visibility = bDefaultFunction ? Visibility.Visible : Visibility.Hidden;
            cbFunctionItem.Items.Clear();
            foreach (int f in supportFuncs)
            {
                if (f < 0 || f >= totalFuncs.Length)
                    continue;
                string name = FuncName(modelName, totalFuncs[f]);
                cbFunctionItem.Items.Add(name);
                if (f == func)
                    cbFunctionItem.SelectedItem = name;
            }
        }

        /// <summary>
        /// The text a function is shown under; UP series models show brightness and contrast
        /// under the luminance label.
        /// </summary>
        internal static string FuncName(string modelName, string funcName)
        {
            if (MonitorCategoryTable.IsUPSeries(modelName) && funcName == "lbBrightnessAndContrast")
                funcName = "lbLuminance";
            return LanguageLibrary.FindResourceString(funcName);
        }

        public int getGridID() => _gridID;

        public string getFuncItem() => cbFunctionItem.SelectedItem?.ToString();

        public void SetFuncItem(string localStr) => cbFunctionItem.SelectedItem = localStr;
    }
}
