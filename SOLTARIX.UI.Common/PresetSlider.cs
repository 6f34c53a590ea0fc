using System.Windows.Controls;

namespace SOLTARIX.UI.Common;

/// <summary>
/// A slider whose drag, once completed, is reported with whether the value was taken.
/// </summary>
public class PresetSlider : Slider
{
    public new event EventHandler<bool> DragCompleted;

    protected override void OnThumbDragCompleted(System.Windows.Controls.Primitives.DragCompletedEventArgs e)
    {
        base.OnThumbDragCompleted(e);
        DragCompleted?.Invoke(this, !e.Canceled);
    }
}
