using System;
using Torritix.TechHub.Sdk.Exceptions;

namespace Torritix.TechHub.Plugins.CommonPlatformServices.Exceptions;

/// <summary>A retrieval method found nothing, or its caller was missing.</summary>
public class RetrievalMethodNullResultException : DtpException
{
	public RetrievalMethodNullResultException(string message) : base(message) { }

	public RetrievalMethodNullResultException(string message, Exception innerException) : base(message, innerException) { }
}
