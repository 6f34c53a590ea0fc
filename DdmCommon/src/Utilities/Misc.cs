/*
 * Each public method asks the ClassApp2AppCommunication singleton to send a CommunityDataStruct
 * holding one "Job" byte, and the methods differ only in that value. Nothing is awaited or
 * returned.
 */
using SoltarixJsonCommon;
using DdmCommon;
using DorreTia;
using DorreTia.Communication;

namespace DdmCommon.Utilities
{
    public class Misc : IMisc
    {

        public Misc()
        {
        }

        public void CloseApp()
        {
            // A new struct is built on each call, so calls share no state beyond the singleton.
            CommunityDataStruct data = new CommunityDataStruct();
            data.AddVal("Job", (byte)0);
            ClassApp2AppCommunication.GetInstance().Send(data);
        }

        public void RunCliQueue()
        {
            CommunityDataStruct data = new CommunityDataStruct();
            data.AddVal("Job", (byte)0x8A);
            ClassApp2AppCommunication.GetInstance().Send(data);
        }

        public void reloadUI()
        {
            CommunityDataStruct data = new CommunityDataStruct();
            data.AddVal("Job", (byte)0x0D);
            ClassApp2AppCommunication.GetInstance().Send(data);
        }

        public void HideNkvm()
        {
            CommunityDataStruct data = new CommunityDataStruct();
            data.AddVal("Job", (byte)0x8C);
            ClassApp2AppCommunication.GetInstance().Send(data);
        }
    }
}
