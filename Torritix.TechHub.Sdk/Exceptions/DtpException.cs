namespace Torritix.TechHub.Sdk.Exceptions;

/// <summary>
/// The base of the exceptions the agent and its plugins throw.
/// </summary>
public class DtpException : Exception
{
    public DtpException() { }

    public DtpException(string message) : base(message) { }

    public DtpException(string message, Exception innerException) : base(message, innerException) { }
}

/// <summary>
/// A plugin was asked for work before it, or a plugin it needs, was ready.
/// </summary>
public class PluginNotReadyException : DtpException
{
    public PluginNotReadyException(string message) : base(message) { }

    public PluginNotReadyException(string message, Exception innerException) : base(message, innerException) { }
}

/// <summary>
/// A plugin that this one depends on could not be had.
/// </summary>
public class UnavailablePluginDependencyException : DtpException
{
    public UnavailablePluginDependencyException(string message) : base(message) { }

    public UnavailablePluginDependencyException(string message, Exception innerException) : base(message, innerException) { }
}
