using BRANOVIO._0_UX.ViewPage;
using DorreTia.Communication;
using DorreTia.Utility;

namespace BRANOVIO._0_UX
{
    /// <summary>
    /// The UI side of the network access question: asks the user once whether the display
    /// manager may use the network, stores the answer (yes through NetworkAccessHandler; a dialog
    /// closed without yes counts as no), and tells
    /// the other side when access is refused.
    /// </summary>
    public class NetworkAccessHandlerUX
    {
        private static readonly NetworkAccessHandlerUX _instance = new NetworkAccessHandlerUX();

        public static NetworkAccessHandlerUX GetInstance() => _instance;

        public async Task<MyResult> popupNetworkAccessinit()
        {
            var dialog = new NetworkKVMShowMsgDialog();
            MyResult res = await dialog.ShowNetworkDataAccess("NetworkAccessTitle", "NetworkAccessContent");
            if (res == MyResult.Yes)
                NetworkAccessHandler.SetNetworkEnable();
            else
                DDMUserSettings.setNetworkDataAccess(DDMUserSettings.NetworkDataAccessState.No);
            return res;
        }

        /// <summary>Tells the other side that network access is refused, as SetNetworkEnable tells it of yes.</summary>
        public void DisableNetworkAccess()
        {
            CommunityDataStruct resultSend = new CommunityDataStruct();
            resultSend.AddVal("Job", TargetJob.ChangeNetwokAccess);
            resultSend.AddVal("MyResult", NetworkAccessHandler.MyResult.No);
            ClassApp2AppCommunication.GetInstance().Send(resultSend);
        }
    }
}
