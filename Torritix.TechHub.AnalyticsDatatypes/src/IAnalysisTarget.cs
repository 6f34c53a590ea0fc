/*
 * Contract for anything that exposes one result as an untyped object.
 */
namespace Torritix.TechHub.AnalyticsDatatypes;

public interface IAnalysisTarget
{
    public object Output { get; }
}
