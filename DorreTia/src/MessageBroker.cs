/*
 * Routes requests through static events: publishers call the static Publish_ methods, and
 * subscribers attach to the matching events.
 */
using DorreTia.Communication;

namespace DorreTia
{
    public class MessageBroker
    {
        private static MessageBroker INSTANCE;

        public MessageBroker()
        {
            // The event is static, so each construction adds one more subscription of SendRequest.
            SendRequestEvent += SendRequest;
        }

        /// <summary>
        /// Creates the instance lazily on first call and returns the same one afterwards.
        /// </summary>
        public static MessageBroker GetInstance()
        {
            if (INSTANCE == null)
            {
                INSTANCE = new MessageBroker();
            }

            return INSTANCE;
        }

        public delegate void SendRequestHandler(CommunityDataStruct args);

        public delegate void RecieveRequestHandler(CommunityDataStruct args, ref CommunityDataStruct response);
        public delegate void EAGridHandler();

        public static event SendRequestHandler SendRequestEvent;
        public static event RecieveRequestHandler RecieveRequestEvent;
        public static event EAGridHandler EAGridEvent;

        /// <summary>
        /// With no subscribers the call does nothing.
        /// </summary>
        public static void Publish_SendRequest(CommunityDataStruct args)
        {
            SendRequestEvent?.Invoke(args);
        }

        public static void Publish_RecieveRequest(CommunityDataStruct args, ref CommunityDataStruct response)
        {
            // With no subscribers the response is left as given. Handlers fill the response by
            // ref, and the last handler's assignment wins.
            RecieveRequestEvent?.Invoke(args, ref response);
        }

        public static void Publish_EAGridEvent()
        {
            EAGridEvent?.Invoke();
        }

        private static void SendRequest(CommunityDataStruct args)
        {
           
        }
    }
}
