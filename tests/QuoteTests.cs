/*
 * These tests drive the OX data model through a Bar fixture that is disposed at the end of each
 * test. Each test sets fields on the fixture's MSFT quote or on the platform and calls
 * TradingPlatform.Publish, then checks what the order, its market data or the model shows. The
 * tests assert no starting values for the quote other than those they check, so they rely on the
 * fixture's initial MSFT bid, ask and last prices.
 */
using QuadaRo.Domain.OX.Managed;
using Xunit;

namespace QuadaRo.Domain.OX.Tests
{
    public class QuoteTests
    {
        [Fact]
        public void PushedQuoteShowsAsValueAndTextForItsBasecode()
        {
            using (Bar bar = new Bar())
            {
                // With basecode 110 the bid is expected as "10.250", so the value stays 10.25
                // while the text gets three decimals.
                bar.Msft.Basecode = 110;
                bar.Msft.MinLot = 10;
                bar.Order.Symbol.Symbol.Value = "MSFT";
                MarketData quote = bar.Order.MarketData;
                Assert.Equal(10.25, quote.Bid.Value);
                Assert.Equal("10.250", quote.Bid.StringValue);
                // The ask change only reaches the order's market data after Publish for that
                // symbol.
                bar.Msft.Ask = 10.75;
                TradingPlatform.Publish("MSFT");
                Assert.Equal("10.750", quote.Ask.StringValue);
                Assert.Equal("Microsoft", bar.Order.Symbol.SymbolDesc.Value);
                Assert.Equal(10, bar.Order.Symbol.MinLot.Value);
                // The minimum lot of 10 is expected both on the order's symbol and as the model's
                // quantity increment.
                Assert.Equal(10, bar.Model.GetQuantityIncrement("MSFT"));
            }
        }

        [Fact]
        public void DefaultBasecodeShowsTwoDecimalsAndAChangeReformatsEveryPrice()
        {
            using (Bar bar = new Bar())
            {
                bar.Order.Symbol.Symbol.Value = "MSFT";
                MarketData quote = bar.Order.MarketData;
                // Before any basecode is set, last 10.4 is shown with two decimals as "10.40".
                Assert.Equal("10.40", quote.Last.StringValue);
                bar.Msft.Basecode = 32;
                TradingPlatform.Publish("MSFT");
                // The expected strings after basecode 32 match the fractional part in 32nds: 0.25
                // gives 8, 0.5 gives 16 and 0.40 gives 12.8, shown as 13.
                Assert.Equal("10'8", quote.Bid.StringValue);
                Assert.Equal("10'16", quote.Ask.StringValue);
                Assert.Equal("10'13", quote.Last.StringValue);
            }
        }

        [Fact]
        public void CategoryOutsideTheKnownSetIsDropped()
        {
            using (Bar bar = new Bar())
            {
                bar.Order.Symbol.Symbol.Value = "MSFT";
                bar.Msft.Category = 5;
                TradingPlatform.Publish("MSFT");
                Assert.Equal((int)AssetType.Equity, bar.Order.MarketData.Category.Value);
                bar.Msft.Category = (int)AssetType.Forex;
                TradingPlatform.Publish("MSFT");
                Assert.Equal((int)AssetType.Forex, bar.Order.MarketData.Category.Value);
            }
        }

        [Fact]
        public void SymbolAccountLinkReachesTheOrderAndItsQuotes()
        {
            using (Bar bar = new Bar())
            {
                // The symbol and account are set only through the platform link, with no direct
                // assignment on the order.
                TradingPlatform.LinkSymbolAccount("MSFT", "ACC1");
                Assert.Equal("MSFT", bar.Order.Symbol.Symbol.Value);
                Assert.Equal("ACC1", bar.Order.Account.Value);
                Assert.Equal(10.4, bar.Order.MarketData.Last.Value);
            }
        }

        [Fact]
        public void NextSessionAndMarketOpenFollowThePlatform()
        {
            using (Bar bar = new Bar())
            {
                bar.Order.Symbol.Symbol.Value = "MSFT";
                Assert.False(bar.Model.IsOrderForNextSession());
                // Session indicator 2 is expected to mark the order for the next session once
                // published.
                bar.Msft.TradingSessionIndicator = 2;
                TradingPlatform.Publish("MSFT");
                Assert.True(bar.Model.IsOrderForNextSession());
                Assert.True(bar.Model.IsMarketOpen("MSFT"));
                // No Publish follows, so the test expects IsMarketOpen to read the platform's
                // current state; an unknown symbol reports closed.
                bar.Msft.MarketOpen = false;
                Assert.False(bar.Model.IsMarketOpen("MSFT"));
                Assert.False(bar.Model.IsMarketOpen("NONE"));
                Assert.Equal(0, bar.Order.CanSupportPostMarketForSTIB.Value);
                // The flag is read when an order is initialised, so the order from InitOrder below
                // shows 1 while bar.Order stayed at 0.
                TradingPlatform.STIBOrderAllowedAfterSessionClose = true;
                Order order;
                bar.Container.GetExportedValue<IOXDataModel>().InitOrder(out order);
                Assert.Equal(1, order.CanSupportPostMarketForSTIB.Value);
            }
        }

        [Fact]
        public void LimitPriceFollowsTheLastPriceUnlessPricesStick()
        {
            using (Bar bar = new Bar())
            {
                bar.Ready();
                bar.Msft.Last = 11;
                TradingPlatform.Publish("MSFT");
                Assert.Equal(11, bar.Order.LimitPrice.Value);
                Preferences prefs;
                // The preferences object returned here is changed in place, and the test expects
                // that change to take effect on the next publish.
                bar.Model.GetPreferences(out prefs, AssetType.Unknown);
                // With sticky prices the limit stays at 11 although last moves to 12.
                prefs.StickyPrice.Value = true;
                bar.Msft.Last = 12;
                TradingPlatform.Publish("MSFT");
                Assert.Equal(11, bar.Order.LimitPrice.Value);
            }
        }

        [Fact]
        public void StopPriceIsEnabledForStopOrdersOnly()
        {
            using (Bar bar = new Bar())
            {
                bar.Ready();
                // StopLimit enables the stop price and Market disables it again.
                bar.Order.Type.Value = OrderType.StopLimit;
                Assert.True(bar.Order.StopPrice.Enable);
                bar.Order.Type.Value = OrderType.Market;
                Assert.False(bar.Order.StopPrice.Enable);
            }
        }

        [Fact]
        public void NewOrderTakesThePreferencesOfItsAssetType()
        {
            using (Bar bar = new Bar())
            {
                Preferences equity = new Preferences();
                equity.Quantity.Value = 300;
                equity.Duration.Value = "GTC";
                // The Equity preferences are set before the symbol, and the order is expected to
                // take quantity 300 and duration GTC when the symbol is assigned.
                TradingPlatform.Preferences[AssetType.Equity] = equity;
                bar.Order.Symbol.Symbol.Value = "MSFT";
                Assert.Equal(300, bar.Order.Quantity.Value);
                Assert.Equal("GTC", bar.Order.Duration.Value);
            }
        }
    }
}
