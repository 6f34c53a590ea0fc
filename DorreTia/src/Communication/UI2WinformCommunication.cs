using DDMExtension.DDMHandler;

namespace DorreTia.Communication
{
    /// <summary>
    /// The UI's (071) channel to the display manager's background window (048), which runs in the
    /// same process: a request goes to the background's handlers (DDMHandler.SendRequest2DLL) and
    /// their answer comes back. ClassApp2AppCommunication is the other direction.
    /// </summary>
    public class UI2WinformCommunication
    {
        private static readonly UI2WinformCommunication INSTANCE = new UI2WinformCommunication();

        public static UI2WinformCommunication GetInstance() => INSTANCE;

        /// <summary>
        /// Dictionary.Add throws on a duplicate key, so each key may be packaged only once per
        /// SendData.
        /// </summary>
        public void DataPackage(string key, object val, ref CommunityDataStruct SendData)
        {
            if (SendData.Value == null) SendData.Value = new Dictionary<string, object>();
            SendData.Value.Add(key, val);
        }

        /// <summary>
        /// Failures are logged and answered with an empty response.
        /// </summary>
        public CommunityDataStruct Send(CommunityDataStruct SendData)
        {
            try
            {
                return DDMHandler.GetInstance().SendRequest2DLL(SendData);
            }
            catch (Exception ex)
            {
                Logger.LogLine(LogLevel.Warning, "[UI2WinformCommunication] Send failed, " + ex.Message);
                return new CommunityDataStruct();
            }
        }
    }
}
