/*
 * Chains three interfaces: a service returns the presentation source for a WPF Visual, that source
 * exposes a composition target, and the target exposes its TransformToDevice matrix.
 */
using DDMextension.Utility;
using System.Windows;
using System.Windows.Media;

namespace DDMextension.Utility
{
    //-------------------------------------
    // Wrapper Interface of component 
    //-------------------------------------

    public interface ICompositionTargetWrapper
    {
        Matrix TransformToDevice { get; }
    }

    public interface IPresentationSourceWrapper
    {
        ICompositionTargetWrapper CompositionTarget { get; }
    }

    public interface IPresentationSourceService
    {
        IPresentationSourceWrapper GetPresentationSource(Visual visual);
    }
}
