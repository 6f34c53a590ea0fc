namespace ClusterHost
{
    /// <summary>
    /// The screen edges of one cluster layout: whether a cursor position reaches an edge that leads
    /// to another client, and where it lands there.
    /// </summary>
    internal interface IBoundary
    {
        bool IsInBoundary(int x, int y);
        CrossingResult GetCrossing(int x, int y);
    }
}
