namespace Torritix.TechHub.Common.Peripheral { 
    /// <summary>
    /// Flat description of a peripheral, filled from IDevice by PeripheralListFormatter.
    /// </summary>
    public class Device
    {
        #region Public Properties...
        /// <summary>
        ///     Peripheral Name
        /// </summary>
        public string? DeviceName { get; set; }

		/// <summary>
		///     Device ID
		/// </summary>
		public string? DeviceId { get; set; }

		/// <summary>
		///     Model number
		/// </summary>
		public string? ModelNumber { get; set; }
        #endregion Public Properties...
    }
}
