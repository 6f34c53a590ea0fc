using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using DorreTia;
using DorreTia.Communication;
using DorreTia.Utility;
using MISC = BRANOVIO._0_UX.DorreTia.Utility.MISC;

namespace BRANOVIO._0_UX.UI.UIComponent
{
    /// <summary>
    /// One region (tile) of the video swap panel (VideoSwapContent). Tile index i shows the input
    /// that inputPxP[i] holds. A click reports the tile's focus to the panel; dragging a tile onto
    /// another one asks the panel to swap the two regions' inputs. edges (left, top, right, bottom)
    /// mark the sides that meet another tile, where a gap is left between them.
    /// </summary>
    public abstract class VideoSwapContentTile : UserControl
    {
        private const string DragFormat = "VideoSwapContentTile";
        private const double EdgeGap = 2;
        private const double BaseFontSize = 14;

        public delegate object onDelegateHandler(MessageObject mo);
        public event onDelegateHandler onDelegate;

        public int index { get; set; }

        private bool[] _edges = new bool[4];

        public bool[] edges
        {
            get => _edges;
            set
            {
                _edges = value ?? new bool[4];
                Margin = new Thickness(_edges[0] ? EdgeGap : 0, _edges[1] ? EdgeGap : 0, _edges[2] ? EdgeGap : 0, _edges[3] ? EdgeGap : 0);
            }
        }

        protected readonly PIPPBPStructure ps;
        protected readonly int[] inputPxP;
        private readonly Border _border;
        private readonly TextBlock _name;

        protected VideoSwapContentTile(PIPPBPStructure ps, int index, int[] inputPxP, bool[] edges)
        {
            this.ps = ps;
            this.index = index;
            this.inputPxP = inputPxP;
            this.edges = edges;
            _name = new TextBlock
            {
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center,
                TextWrapping = TextWrapping.Wrap,
                FontSize = BaseFontSize,
            };
            _border = new Border
            {
                BorderThickness = new Thickness(2),
                BorderBrush = Brushes.Transparent,
                Background = SystemColors.ControlDarkBrush,
                Child = _name,
            };
            Content = _border;
            Focusable = true;
            AllowDrop = true;
            Loaded += Tile_Loaded;
            MouseLeftButtonDown += Tile_MouseLeftButtonDown;
            Drop += Tile_Drop;
        }

        /// <summary>The index and the panel's size are known once the tile is placed.</summary>
        private void Tile_Loaded(object sender, RoutedEventArgs e)
        {
            _name.Text = InputName();
            AutomationProperties.SetName(this, _name.Text);
            if (ViewParams() is VideoSwapContentViewParams vp)
            {
                _name.FontSize = BaseFontSize * vp.ScaleFactorHeight;
                OnViewParams(vp);
            }
        }

        /// <summary>The PIP sub tile sizes itself from the panel's size here.</summary>
        protected virtual void OnViewParams(VideoSwapContentViewParams vp)
        {
        }

        /// <summary>The model's name of the input this tile shows, or its number when the model has none.</summary>
        private string InputName()
        {
            if (inputPxP == null || index < 0 || index >= inputPxP.Length)
                return "";
            int inputId = inputPxP[index];
            string name = "";
            try
            {
                name = MISC.GetInputNameDefaultByInputID(inputId);
            }
            catch (Exception ex)
            {
                Logger.LogLine(LogLevel.Debug, GetType().Name + " input name of " + inputId + ": " + ex.Message);
            }
            if (string.IsNullOrEmpty(name))
                InputSelectStructure.InputSelectNameDefault.TryGetValue(inputId, out name);
            return string.IsNullOrEmpty(name) ? inputId.ToString() : name;
        }

        protected VideoSwapContentViewParams ViewParams() =>
            Send(new MessageObject { job = TargetJob.getVideoSwapContentViewParams, obj = this }) as VideoSwapContentViewParams;

        private object Send(MessageObject mo) => onDelegate?.Invoke(mo);

        /// <summary>Shows the tile as focused and tells the panel, which clears the other tiles.</summary>
        private void Tile_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Focus();
            _border.BorderBrush = SystemColors.HighlightBrush;
            Send(new MessageObject { job = TargetJob.getCurrentFocusInputIndex, param1 = index, obj = this });
            DragDrop.DoDragDrop(this, new DataObject(DragFormat, this), DragDropEffects.Move);
        }

        /// <summary>A tile of the same panel dropped here: the panel swaps the two inputs.</summary>
        private void Tile_Drop(object sender, DragEventArgs e)
        {
            if (e.Data.GetData(DragFormat) is VideoSwapContentTile source && source != this && source.Parent == Parent)
            {
                e.Handled = true;
                Send(new MessageObject { job = TargetJob.onPxPInputChange, param1 = source.index, param2 = index, obj = this });
            }
        }

        /// <summary>Called by the panel when another tile took the focus.</summary>
        public void Grid_LostFocus()
        {
            _border.BorderBrush = Brushes.Transparent;
        }
    }

    /// <summary>A region of a side-by-side (PBP) layout.</summary>
    public class VideoSwapContentGridItem : VideoSwapContentTile
    {
        public VideoSwapContentGridItem(PIPPBPStructure ps, int index, int[] inputPxP, bool[] edges) : base(ps, index, inputPxP, edges)
        {
        }
    }

    /// <summary>The main picture of a PIP layout (input 0), filling the panel.</summary>
    public class VideoSwapContentGridItemPIPMain : VideoSwapContentTile
    {
        public VideoSwapContentGridItemPIPMain(PIPPBPStructure ps, int[] inputPxP) : base(ps, 0, inputPxP, null)
        {
        }
    }

    /// <summary>
    /// The inset picture of a PIP layout (input 1), a third of the panel's width and height, in
    /// the corner that the panel aligns it to.
    /// </summary>
    public class VideoSwapContentGridItemPIPSub : VideoSwapContentTile
    {
        public VideoSwapContentGridItemPIPSub(PIPPBPStructure ps, int[] inputPxP) : base(ps, 1, inputPxP, null)
        {
            Panel.SetZIndex(this, 1);
        }

        protected override void OnViewParams(VideoSwapContentViewParams vp)
        {
            Width = vp.Width / 3;
            Height = vp.Height / 3;
        }
    }

    /// <summary>The half-panel region of a three-window layout.</summary>
    public class VideoSwapContentGridItemPBP3Half : VideoSwapContentTile
    {
        public VideoSwapContentGridItemPBP3Half(PIPPBPStructure ps, int index, int[] inputPxP) : base(ps, index, inputPxP, null)
        {
        }
    }

    /// <summary>One of the two quarter-panel regions of a three-window layout.</summary>
    public class VideoSwapContentGridItemPBP3Split : VideoSwapContentTile
    {
        public VideoSwapContentGridItemPBP3Split(PIPPBPStructure ps, int index, int[] inputPxP) : base(ps, index, inputPxP, null)
        {
        }
    }
}
