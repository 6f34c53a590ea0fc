/*
 * Provides a Button subclass that uses its own theme style as its default look.
 */
using System.Windows;
using System.Windows.Controls;

namespace SOLTARIX.UI.Plugin.PelriTo
{
    public class AddDeviceButton : Button
    {
        static AddDeviceButton()
        {
            // Without this override, the control would keep using the standard Button style.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(AddDeviceButton), new FrameworkPropertyMetadata(typeof(AddDeviceButton)));
        }
    }
}
