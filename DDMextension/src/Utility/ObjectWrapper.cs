using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Interop;


namespace DDMextension.Utility
{
    /// <summary>
    /// Wraps System.Windows.Media.CompositionTarget
    /// </summary>
    public class CompositionTargetWrapper : ICompositionTargetWrapper
    {
        private readonly System.Windows.Media.CompositionTarget _compositionTarget;

        public CompositionTargetWrapper(System.Windows.Media.CompositionTarget compositionTarget)
        {
            _compositionTarget = compositionTarget ?? throw new ArgumentNullException(nameof(compositionTarget));
        }

        /// <summary>
        /// Maps device-independent units to device pixels. At 150% scaling, M11 and M22 are 1.5.
        /// </summary>
        public Matrix TransformToDevice => _compositionTarget.TransformToDevice;
    }

    /// <summary>
    /// Wraps System.Windows.PresentationSource
    /// </summary>
    public class PresentationSourceWrapper : IPresentationSourceWrapper
    {
        private readonly PresentationSource _presentationSource;

        public PresentationSourceWrapper(PresentationSource presentationSource)
        {
            _presentationSource = presentationSource ?? throw new ArgumentNullException(nameof(presentationSource));
        }

        /// <summary>
        /// A new wrapper on every access. It returns null when the source has no
        /// composition target.
        /// </summary>
        public ICompositionTargetWrapper CompositionTarget => _presentationSource.CompositionTarget != null ? new CompositionTargetWrapper(_presentationSource.CompositionTarget) : null;
    }

    /// <summary>
    ///  the implementation of the service that obtains System wrappers
    /// </summary>
    public class PresentationSourceService : IPresentationSourceService
    {
        public IPresentationSourceWrapper GetPresentationSource(Visual visual)
        {
            // Get PresentationSource
            PresentationSource presentationSource = PresentationSource.FromVisual(visual);
            // Null when the visual is not connected to a presentation source, so callers must
            // check before use.
            return presentationSource != null ? new PresentationSourceWrapper(presentationSource) : null;
        }
    }
}
