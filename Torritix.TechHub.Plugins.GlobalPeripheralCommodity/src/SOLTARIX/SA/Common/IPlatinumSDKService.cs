using System.Threading.Tasks;
using Torritix.Client.Framework.Common;

namespace SOLTARIX.SA.Common
{
    /// <summary>
    /// Contract only; callers await the bool to learn whether the update succeeded.
    /// </summary>
    public interface IPlatinumSDKService : IFrameworkPlugin
    {
        /// <summary>
        /// @brief Update Event Value
        /// </summary>
        Task<bool> UpdateEventValue(string Event, string EventValue);
    }
}
