/*
 * Checks that ChangeConnectionState toggles DeviceConnectionState between Connected and
 * Disconnected, and that ConnectionStateText names the action the next press will take, starting
 * from Connect.
 */
using brareTro.Model;
using Xunit;
using MainModel = brareTro.Features.Main.Model;

namespace brareTro.Tests
{
    public class MainPageTests
    {
        [Fact]
        public void ChangeConnectionStateFlipsTheStateAndTheButtonNamesTheNextAction()
        {
            var model = new MainModel(4);
            Assert.Equal("Connect", model.ConnectionStateText.Value);

            model.ChangeConnectionState();
            Assert.Equal(ConnectionStateEnum.Connected, model.DeviceConnectionState.Value);
            Assert.Equal("Disconnect", model.ConnectionStateText.Value);

            model.ChangeConnectionState();
            Assert.Equal(ConnectionStateEnum.Disconnected, model.DeviceConnectionState.Value);
            Assert.Equal("Connect", model.ConnectionStateText.Value);
        }
    }
}
