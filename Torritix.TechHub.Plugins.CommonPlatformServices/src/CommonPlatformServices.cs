using System;
using System.Collections.Generic;
using System.Linq;

using Torritix.Client.Framework.Common.Annotations;
using Torritix.Client.Framework.Interfaces;
using Torritix.TechHub.Common.Attributes;
using Torritix.TechHub.Plugins.CommonPlatformServices.Interfaces;

namespace Torritix.TechHub.Plugins.CommonPlatformServices
{
	/// <summary>
	/// The common platform services plugin: BIOS attributes over WMI (<see cref="BiosConfigAPI"/>).
	/// No pre-boot BIOS IQ source, ESP telemetry reader or EC MMIO caller is implemented in the
	/// first commit's back end, so those answer empty, null and not supported.
	/// </summary>
	[DtpPlugin("{e61d6670-ae2c-4219-b2e8-d7aca45a8efe}", "Common Platform Services", "Exposes platform data: BIOS attributes, BIOS IQ sources.")]
	[PublishedInterface(typeof(ICommonPlatformServices))]
	public class CommonPlatformServices : BaseAgentPlugin, ICommonPlatformServices
	{
		private readonly IBiosConfigAPI _biosConfig;

		public CommonPlatformServices(IAgent agent) : base(agent, "CommonPlatSvc")
		{
			_biosConfig = OperatingSystem.IsWindows() ? new BiosConfigAPI() : null;
		}

		public IEspBiosTelemetry EspBiosTelemetry => null;

		public List<T> EnumerateAttributes<T>() where T : IBiosAttribute
		{
			if (_biosConfig is null)
			{
				throw new PlatformNotSupportedException("BIOS attributes are read over WMI, on Windows only.");
			}
			return _biosConfig.GetAllBiosAttributes().OfType<T>().ToList();
		}

		public List<IPrebootBiosIqSource> EnumeratePrebootBiosIqSources() => new();

		public byte[] GetMmioBiosIqEvents(byte typeId, byte dataId)
		{
			throw new NotSupportedException($"No EC MMIO caller for BIOS IQ type 0x{typeId:X2}, data 0x{dataId:X2}.");
		}
	}
}
