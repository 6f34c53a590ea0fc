namespace BRANOVIO._0_UX.UI.UIComponent
{
    /// <summary>
    /// The video swap panel's size and the scale its tiles draw at; the tiles read it from the
    /// panel (TargetJob.getVideoSwapContentViewParams).
    /// </summary>
    public class VideoSwapContentViewParams
    {
        public double Width { get; private set; }
        public double Height { get; private set; }
        public double ScaleFactorWidth { get; private set; } = 1.0;
        public double ScaleFactorHeight { get; private set; } = 1.0;

        public void SetWidthHeight(double width, double height)
        {
            Width = width;
            Height = height;
        }

        public void setSpecialScaleFactor(double sfWidth, double sfHeight)
        {
            ScaleFactorWidth = sfWidth;
            ScaleFactorHeight = sfHeight;
        }
    }
}
