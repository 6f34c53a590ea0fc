using System;
using System.Collections.Generic;

namespace FirmwareUpdater
{
    /// <summary>
    /// 結果資料
    /// </summary>
    public struct Result
    {
        /// <summary>
        /// 固件版本號
        /// </summary>
        public string RMVersion { get; }
        /// <summary>
        /// 錯誤代碼
        /// </summary>
        public int ErrorCode { get; set; }
        /// <summary>
        /// 寫保護配置
        /// </summary>
        public bool WriteProtection { get; set; }
        /// <summary>
        /// ISP訊息紀錄
        /// </summary>
        public List<string> ISPMessage { get; set; }

        /// <summary>
        /// The list reference is stored as given, so copies of this struct share one message list.
        /// A default Result, made without this constructor, has a null RMVersion and a null
        /// ISPMessage.
        /// </summary>
        public Result(string version, int errorCode, bool writeProtection, List<string> ispMessage)
        {
            // RMVersion has no setter, so this constructor is the only place it can be assigned.
            this.RMVersion = version;
            this.ErrorCode = errorCode;
            this.WriteProtection = writeProtection;
            this.ISPMessage = ispMessage;
        }
    }

    /// <summary>
    /// 固件升級
    /// </summary>
    public interface IFirmwareUpdaterDll
    {
        /// <summary>
        /// 固件更新
        /// </summary>
        /// <param name="model">機種名稱</param>
        /// <param name="serviceTag">ServiceTag</param>
        /// <param name="upgPath">Upg檔路徑</param>
        /// <param name="callback">操作結果callback</param>
        /// <param name="debug">debug輸出開關</param>
        void StartISP(string model, string serviceTag, string upgPath, Action<Result, int, int> callback, bool debug);
    }
}
