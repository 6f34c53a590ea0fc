using DorreTia.Communication;
using Xunit;

namespace DorreTia.Tests
{
    public class MessageBrokerTests
    {
        [Fact]
        public void A_receive_request_or_grid_event_with_no_subscriber_returns_the_response_as_given()
        {
            var response = new CommunityDataStruct();
            var given = response;

            MessageBroker.Publish_RecieveRequest(new CommunityDataStruct(), ref response);
            MessageBroker.Publish_EAGridEvent();

            Assert.Same(given, response);
        }

        [Fact]
        public void A_send_request_with_no_subscriber_is_dropped_without_an_exception()
        {
            var data = new CommunityDataStruct();
            data.AddVal("Job", (byte)TargetJob.UIShow);

            Assert.Null(Record.Exception(() => MessageBroker.Publish_SendRequest(data)));
        }
    }
}
