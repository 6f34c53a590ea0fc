namespace Torritix.Client.Framework.Common.Exceptions;

/// <summary>
/// A path that a link redirects elsewhere was refused.
/// </summary>
public class RedirectionDetectionException : Exception
{
    public RedirectionDetectionException(string message)
        : base(message)
    {
    }
}
