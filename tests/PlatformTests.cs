/*
 * Checks how the model follows platform events: connection state and button status, warnings and
 * logon details. The last test shows that once its Bar is disposed, nothing from the platform
 * reaches the model.
 */
using QuadaRo.Domain.OX.Managed;
using Xunit;

namespace QuadaRo.Domain.OX.Tests
{
    public class PlatformTests
    {
        [Fact]
        public void ConnectionStateAndButtonsFollowThePlatform()
        {
            using (Bar bar = new Bar())
            {
                SimpleValueProperty<int> state = bar.Model.ConnectionState();
                bool? buy = null, sell = null;
                bar.Model.BuyStatusChanged += (sender, value) => buy = value;
                bar.Model.SellStatusChanged += (sender, value) => sell = value;
                Assert.Equal(0, state.Value);
                TradingPlatform.Connect(2);
                // Connect(2) gives state 1 and raises true for buy and sell, with lot selection
                // enabled.
                Assert.Equal(1, state.Value);
                Assert.True(buy.Value && sell.Value && bar.Model.IsLotSelectionListEnabled());
                TradingPlatform.Connect(0);
                Assert.Equal(0, state.Value);
                // Disconnecting raises false for both and disables the sell button and lot
                // selection.
                Assert.False(buy.Value || sell.Value || bar.Model.IsSellButtonEnabled() || bar.Model.IsLotSelectionListEnabled());
                Assert.Same(state, bar.Model.ConnectionState());
            }
        }

        [Fact]
        public void PlatformWarningShowsInLastMessageOnlyOnceBound()
        {
            using (Bar bar = new Bar())
            {
                TradingPlatform.Warn("dropped");
                SimpleClassProperty<string> message = bar.Model.LastMessage();
                // A warning raised before LastMessage is first fetched is not kept; later warnings
                // reach the property.
                Assert.Null(message.Value);
                TradingPlatform.Warn("Margin is low");
                Assert.Equal("Margin is low", message.Value);
            }
        }

        [Fact]
        public void LogonInfoComesFromThePlatform()
        {
            using (Bar bar = new Bar())
            {
                TradingPlatform.UserName = "trader";
                TradingPlatform.CustomerID = "C7";
                LogOnInfo info = bar.Model.GetLogonInfo().Value;
                Assert.Equal("trader", info.UserName.Value);
                Assert.Equal("C7", info.CustomerID.Value);
            }
        }

        [Fact]
        public void AfterDisposeThePlatformNoLongerReachesTheModel()
        {
            Bar bar = new Bar();
            SimpleValueProperty<int> state = bar.Model.ConnectionState();
            SimpleClassProperty<string> message = bar.Model.LastMessage();
            bool raised = false;
            bar.Model.BuyStatusChanged += (sender, value) => raised = true;
            bar.Dispose();
            TradingPlatform.Connect(1);
            TradingPlatform.Warn("late");
            TradingPlatform.Publish("MSFT");
            // After Dispose, connection, warning and quote updates raise no event and change none
            // of the properties fetched earlier.
            Assert.False(raised);
            Assert.Equal(0, state.Value);
            Assert.Null(message.Value);
            Assert.False(bar.Order.MarketData.Bid.HasValue);
        }
    }
}
