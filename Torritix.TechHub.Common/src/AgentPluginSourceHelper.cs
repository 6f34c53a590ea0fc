using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Torritix.Client.Framework.Common.PluginSource;
using Torritix.Client.Framework.Interfaces;
using Torritix.TechHub.Sdk.Common.Utilities.Logging;

namespace Torritix.TechHub.Common;

/// <summary>
/// This plugin source helper looks into a directory using a wildcard in order to discover assemblies that implement
/// an Aeros plugin interface on the local filesystem.
/// The expected usage will either be a directory and "*.dll" (defaults to IAgentPlugin), or a directory/filename that implements
/// the requested plugin interface.
/// </summary>
public class AgentPluginSourceHelper: PluginSource<IAgentPlugin>
{
	/// <summary>
	/// Store and remember the filesystem lookup wildcard. This could be considered "the location"
	/// of the assemblies that will be used to load.
	/// </summary>
	private readonly string _wildcard;

	/// <summary>
	/// Creates an instance of a plugin source that implements IAgentPlugin
	/// </summary>
	/// <param name="log">Logging instance.</param>
	/// <param name="wildcard">A path (including wildcard) to assemblies that implement IAgentPlugin.</param>
	public AgentPluginSourceHelper(IDtpLog log, string wildcard)
		: base(log.DcfLog, typeof(IAgentPlugin))
	{
		// The wildcard is rejected early because GetAssemblies splits it into a directory part and
		// a file pattern.
		if (string.IsNullOrEmpty(wildcard))
		{
			throw new ArgumentException("Invalid plugin wildcard", nameof(wildcard));
		}

		this._wildcard = wildcard;
	}

	/// <summary>
	/// Loop through and retrieve all the DLL's that match the pattern in the wildcard and cache
	/// that list of assemblies.
	/// </summary>
	/// <returns>Returns an array of FileInfo's of Assemblies that implement the IAgentPlugin interface.</returns>
	protected override IEnumerable<FileInfo> GetAssemblies()
	{
		// The working directory is logged because a relative wildcard resolves against it.
		this.Log?.Debug(
			$"{nameof(GetAssemblies)} for {(typeof(IAgentPlugin)).Name}: {Directory.GetCurrentDirectory()}");

		try
		{
			string dllLocation = Path.GetDirectoryName(this._wildcard);
			if (string.IsNullOrEmpty(dllLocation))
			{
				dllLocation = Directory.GetCurrentDirectory();
			}

			DirectoryInfo di = new DirectoryInfo(dllLocation);
			// Only the top directory is searched. The pattern follows DirectoryInfo.GetFiles
			// matching rules.
			List<FileInfo> result = new List<FileInfo>(di.GetFiles(Path.GetFileName(this._wildcard)));
			this.Log?.Debug($"{nameof(this.GetAssemblies)} found {result.Count} entries for {(typeof(IAgentPlugin)).Name}");
			return result;
		}
		catch (Exception e)
		{
			// If anything goes wrong, return no plugins found.
			string message = "Exception parsing wildcard " + this._wildcard;
			// The message goes out at error level, while the exception itself is logged only at
			// debug level.
			this.Log?.Error(message);
			this.Log?.Debug(e, message);
			return Enumerable.Empty<FileInfo>() ;
		}
	} // GetAssemblies() Method
} // AgentPluginSourceHelper Class
