/*
 * Exercises order entry end to end against the simulated trading platform. Each test builds a Bar,
 * which resets the static TradingPlatform, adds one equity account and symbol, and composes the
 * model through MEF. The test then fills in the bar's Order and checks what the model sends to the
 * platform or reads back from it. Send and Leg are the shared helpers: Send submits the bar's
 * order and returns it as the platform holds it, and Leg builds a detached order for brackets and
 * replacements. Every test disposes its Bar, which disposes the composition container.
 */
using System.Linq;
using QuadaRo.Domain.OX.Managed;
using Xunit;

namespace QuadaRo.Domain.OX.Tests
{
    public class ExecutionTests
    {
        /// <summary>
        /// Fails the test with the model's own error text when SendOrder refuses. Otherwise it
        /// takes the newest platform order that has neither a parent nor an OCO link. That is the
        /// bar's order even when OSO children or OCO legs went out with it, because those carry a
        /// ParentId or OcoId.
        /// </summary>
        private static PlatformOrder Send(Bar bar)
        {
            string error;
            Assert.True(bar.Model.SendOrder(out error), error);
            return TradingPlatform.Orders.Last(o => o.ParentId == null && o.OcoId == null);
        }

        /// <summary>
        /// Builds a 100-share order on the bar's symbol and account. The price goes to LimitPrice
        /// for a limit leg and to StopPrice for any other type, so a stop-limit leg built here gets
        /// only a stop price.
        /// </summary>
        private static Order Leg(OrderAction action, OrderType type, double price)
        {
            Order order = new Order();
            order.Symbol.Symbol.Value = "MSFT";
            order.Account.Value = "ACC1";
            order.Quantity.Value = 100;
            order.Action.Value = action;
            order.Type.Value = type;
            (type == OrderType.Limit ? order.LimitPrice : order.StopPrice).Value = price;
            return order;
        }

        [Fact]
        public void SentOrderReachesThePlatformAndTheOrdersList()
        {
            using (Bar bar = new Bar().Ready())
            {
                PlatformOrder sent = Send(bar);
                // Ready gives a limit buy of 100 at 10.25, so the platform receives action 'B' and
                // open/close 'O'. Quantity and price are compared as boxed doubles, so the
                // platform order must store them as doubles for these to match.
                Assert.Equal(new object[] { "MSFT", "ACC1", 'B', 'O', 100.0, 10.25 }, new object[] { sent.Symbol, sent.Account, sent.Action, sent.OpenClose, sent.Quantity, sent.LimitPrice });
                CollectionPropertyEx<Order> orders;
                bar.Model.GetOrders(out orders);
                // The orders list holds exactly this one order, under the id the platform issued,
                // and maps the platform's 'B' back to OrderAction.Buy.
                Assert.Equal(sent.Id, orders.Value.Single().OrderId.Value);
                Assert.Equal(OrderAction.Buy, orders.Value[0].Action.Value);
                // The text is id, action and open/close letters, quantity, symbol, type and price,
                // then account and status. The double space before the account is part of the
                // expected text.
                Assert.Equal("1 BO 100 MSFT Limit @ 10.25  ACC1 Open", bar.Model.GetOrderString(sent.Id));
                double minMove = 0, last = 0;
                short basecode = 0;
                // The symbol is found through the order id. On success the ref arguments receive
                // its min move, base code and last price, and last matches the 10.4 the bar set.
                Assert.True(bar.Model.GetOrderSymbolInfo(sent.Id, ref minMove, ref basecode, ref last));
                Assert.Equal(new object[] { 1.0, (short)109, 10.4 }, new object[] { minMove, basecode, last });
                // An id the platform never issued makes the call return false.
                Assert.False(bar.Model.GetOrderSymbolInfo("99", ref minMove, ref basecode, ref last));
            }
        }

        [Fact]
        public void EachValidationFailureGivesItsReason()
        {
            using (Bar bar = new Bar())
            {
                string error;
                Order order = bar.Order;
                // A fresh, unreadied bar fails on the symbol. Each later step fills exactly the
                // field just reported, which shows the checks run in the order symbol, account,
                // quantity, limit price, stop price, and only the first failure is reported.
                Assert.False(bar.Model.ValidateUserSettings(out error));
                Assert.Equal("No symbol", error);
                order.Symbol.Symbol.Value = "MSFT";
                bar.Model.ValidateUserSettings(out error);
                Assert.Equal("No account", error);
                order.Account.Value = "ACC1";
                bar.Model.ValidateUserSettings(out error);
                Assert.Equal("No quantity", error);
                order.Quantity.Value = 5;
                // A stop-limit order needs both prices, and the limit price is checked first.
                order.Type.Value = OrderType.StopLimit;
                bar.Model.ValidateUserSettings(out error);
                Assert.Equal("No limit price", error);
                order.LimitPrice.Value = 10;
                bar.Model.ValidateUserSettings(out error);
                Assert.Equal("No stop price", error);
                order.StopPrice.Value = 9;
                Assert.True(bar.Model.ValidateUserSettings(out error));
                // Validation passes while offline, but SendOrder also checks the connection and
                // then looks the account up on the platform, each with its own message.
                Assert.False(bar.Model.SendOrder(out error));
                Assert.Equal("Not connected", error);
                TradingPlatform.Connect(1);
                order.Account.Value = "ACC9";
                Assert.False(bar.Model.SendOrder(out error));
                Assert.Equal("Unknown account ACC9", error);
            }
        }

        [Fact]
        public void ActionsMapByEquityAndNonEquity()
        {
            char action = ' ', openClose = ' ';
            // An equity SellShort gives 'T','O' and an equity BuyToCover gives 'C','C'. For a
            // future the same actions give 'S','O' and 'B','C', and Sell gives 'S','C'. Every
            // assertion shows both ref arguments are rewritten on each call.
            Module1.ActionPropertiesToMarket(OrderAction.SellShort, (int)AssetType.Equity, ref action, ref openClose);
            Assert.Equal("TO", "" + action + openClose);
            Module1.ActionPropertiesToMarket(OrderAction.BuyToCover, (int)AssetType.Equity, ref action, ref openClose);
            Assert.Equal("CC", "" + action + openClose);
            Module1.ActionPropertiesToMarket(OrderAction.SellShort, (int)AssetType.Future, ref action, ref openClose);
            Assert.Equal("SO", "" + action + openClose);
            Module1.ActionPropertiesToMarket(OrderAction.BuyToCover, (int)AssetType.Future, ref action, ref openClose);
            Assert.Equal("BC", "" + action + openClose);
            Module1.ActionPropertiesToMarket(OrderAction.Sell, (int)AssetType.Future, ref action, ref openClose);
            Assert.Equal("SC", "" + action + openClose);
        }

        [Fact]
        public unsafe void PricesSnapOntoTheTickGridByOrderType()
        {
            // With a tick of 0.01 and a min move of 5 the grid step is 0.05, so 1.23 lies between
            // 1.20 and 1.25. A buy limit snaps down to 1.20 and a sell-short limit snaps up to
            // 1.25. The null model pointer shows these calls do not need the native model.
            Assert.Equal(1.20, MixModeModelAll.ReverseRoundPrice(null, 1.23, 0.01, 5, OrderAction.Buy, OrderType.Limit, false), 9);
            Assert.Equal(1.25, MixModeModelAll.ReverseRoundPrice(null, 1.23, 0.01, 5, OrderAction.SellShort, OrderType.Limit, false), 9);
            // A buy stop snaps up, the opposite of a buy limit.
            Assert.Equal(1.25, MixModeModelAll.ReverseRoundPrice(null, 1.23, 0.01, 5, OrderAction.Buy, OrderType.Stop, false), 9);
            // With the final argument true, a sell limit at 1.23 comes out at 1.20.
            Assert.Equal(1.20, MixModeModelAll.ReverseRoundPrice(null, 1.23, 0.01, 5, OrderAction.Sell, OrderType.Limit, true), 9);
            // A price already on the grid is left as it is.
            Assert.Equal(1.20, MixModeModelAll.ReverseRoundPrice(null, 1.2, 0.01, 5, OrderAction.BuyToCover, OrderType.Market, false), 9);
            using (Bar bar = new Bar().Ready())
            {
                bar.Msft.MinMove = 5;
                TradingPlatform.Publish("MSFT");
                bar.Order.LimitPrice.Value = 10.29;
                // A buy limit of 10.29 reaches the platform as 10.25. It is snapped down like the
                // buy limit above, which shows the symbol's new MinMove, published before sending,
                // is the one in use.
                Assert.Equal(10.25, Send(bar).LimitPrice.Value, 9);
            }
        }

        [Fact]
        public void BracketArrivesWithItsParentAndOcoLinks()
        {
            using (Bar bar = new Bar().Ready())
            {
                // The bar's order gets two OSO children: a sell limit at 11 that has its own child
                // sell limit at 12, and a sell stop at 9.
                Order target = Leg(OrderAction.Sell, OrderType.Limit, 11);
                target.OSOChildren.Add(Leg(OrderAction.Sell, OrderType.Limit, 12));
                bar.Order.OSOChildren.Add(target);
                bar.Order.OSOChildren.Add(Leg(OrderAction.Sell, OrderType.Stop, 9));
                // Two OCO legs are attached to the bar's order itself.
                bar.Order.OCO.AddLast(Leg(OrderAction.Buy, OrderType.Limit, 10));
                bar.Order.OCO.AddLast(Leg(OrderAction.Buy, OrderType.Stop, 10.5));
                Send(bar);
                // Ids are issued depth first: root 1, target 2, its child 3, the stop 4 under the
                // root, then the OCO legs 5 and 6. The first leg links to the root and the second
                // to the first leg, so the OCO links form a chain rather than all pointing at the
                // root.
                Assert.Equal(new[] { "1  ", "2 1 ", "3 2 ", "4 1 ", "5  1", "6  5" }, TradingPlatform.Orders.Select(o => o.Id + " " + o.ParentId + " " + o.OcoId));
                Assert.Equal(new[] { 'B', 'S', 'S', 'S', 'B', 'B' }, TradingPlatform.Orders.Select(o => o.Action));
                bar.Order.OSOChildren.Clear();
                bar.Order.OCO.Clear();
                // With both collections cleared, the second send adds exactly one platform order,
                // taking the count from six to seven.
                Send(bar);
                Assert.Equal(7, TradingPlatform.Orders.Count);
            }
        }

        [Fact]
        public void CancelAllSymbolOrderKeepsGtcUnlessAsked()
        {
            using (Bar bar = new Bar().Ready())
            {
                PlatformOrder day = Send(bar);
                // Only the second order is GTC, so the first keeps whatever duration the bar had.
                bar.Order.Duration.Value = "GTC";
                PlatformOrder gtc = Send(bar);
                // Passing false cancels the symbol's open orders but leaves the GTC one.
                // CancelAllSymbolOrder with true as its second argument cancels that one too.
                bar.Model.CancelOrderForSymbol(false);
                Assert.Equal("Cancelled", day.Status);
                Assert.Equal("Open", gtc.Status);
                bar.Model.CancelAllSymbolOrder("MSFT", true, false);
                Assert.Equal("Cancelled", gtc.Status);
            }
        }

        [Fact]
        public void CancelAllOrdersLeavesOrdersThatDifferInOneField()
        {
            using (Bar bar = new Bar().Ready())
            {
                TradingPlatform.AddAccount("ACC2", "Yankee", AssetType.Equity, "BRK");
                bar.Order.FundSource.Value = "Cash";
                bar.Order.TaxationMethod.Value = "FIFO";
                // Four orders on the same symbol, each differing from the first in exactly one of
                // account, fund source or taxation method.
                PlatformOrder match = Send(bar);
                bar.Order.Account.Value = "ACC2";
                PlatformOrder otherAccount = Send(bar);
                bar.Order.Account.Value = "ACC1";
                bar.Order.FundSource.Value = "Margin";
                PlatformOrder otherSource = Send(bar);
                bar.Order.FundSource.Value = "Cash";
                bar.Order.TaxationMethod.Value = "LIFO";
                PlatformOrder otherMethod = Send(bar);
                // Only an order matching symbol, account, fund source and taxation method together
                // is cancelled.
                bar.Model.CancelAllOrders("MSFT", "ACC1", "Cash", "FIFO", true, false);
                Assert.Equal(new[] { "Cancelled", "Open", "Open", "Open" }, new[] { match, otherAccount, otherSource, otherMethod }.Select(o => o.Status));
            }
        }

        [Fact]
        public void ReplaceChangesAnOpenOrderAndRefusesAnUnknownOne()
        {
            using (Bar bar = new Bar().Ready())
            {
                PlatformOrder sent = Send(bar);
                Order change = Leg(OrderAction.Buy, OrderType.Limit, 10.1);
                change.OrderId.Value = "99";
                // An unknown id is refused both by the check and by the replace itself.
                Assert.False(bar.Model.CanReplaceOrder("99"));
                Assert.False(bar.Model.ReplaceOrder(change));
                change.OrderId.Value = sent.Id;
                change.Quantity.Value = 40;
                Assert.True(bar.Model.CanReplaceOrder(sent.Id));
                // Replace writes the new quantity and price onto the existing platform order
                // object rather than issuing another order.
                Assert.True(bar.Model.ReplaceOrder(change));
                Assert.Equal(40, sent.Quantity);
                Assert.Equal(10.1, sent.LimitPrice);
                bar.Model.CancelOrder(sent.Id);
                Assert.Equal("Cancelled", sent.Status);
                // Once the order is cancelled it can no longer be replaced.
                Assert.False(bar.Model.ReplaceOrder(change));
            }
        }

        [Fact]
        public void ClosePositionClosesAtThePlatformAndRefusesWithoutOne()
        {
            using (Bar bar = new Bar().Ready())
            {
                string error;
                // The returned status object stays live: it is enabled now and later reflects the
                // disconnect without being fetched again.
                SimpleValueProperty<int> closeAction = bar.Model.GetClosePositionActionStatus();
                Assert.True(closeAction.Enable);
                // With no platform position for the bar's symbol and account, the call fails and
                // names both.
                Assert.False(bar.Model.ClosePosition(out error));
                Assert.Equal("No position in MSFT for ACC1", error);
                TradingPlatform.Positions.Add(new PlatformPosition { Symbol = "MSFT", Account = "ACC1", Quantity = 50 });
                Assert.True(bar.Model.ClosePosition(out error));
                PlatformOrder close = TradingPlatform.Orders.Single();
                // The close order goes out alone, as 'S','C' for the position's 50 rather than the
                // bar's 100, and the platform reports it filled.
                Assert.Equal(new object[] { 'S', 'C', 50.0, "Filled" }, new object[] { close.Action, close.OpenClose, close.Quantity, close.Status });
                TradingPlatform.Connect(0);
                Assert.False(closeAction.Enable);
            }
        }

        [Fact]
        public void CancelActionStatusFollowsTheBar()
        {
            using (Bar bar = new Bar())
            {
                SimpleValueProperty<int> cancelAction = bar.Model.GetCancelActionStatus();
                // The cancel action is disabled on an unreadied bar and becomes enabled after
                // Ready. The same object is handed back each time, so a binding to it stays
                // current.
                Assert.False(cancelAction.Enable);
                bar.Ready();
                Assert.True(cancelAction.Enable);
                Assert.Same(cancelAction, bar.Model.GetCancelActionStatus());
                TradingPlatform.Connect(0);
                Assert.False(cancelAction.Enable);
            }
        }

        [Fact]
        public void PositionsAreSortedAndFollowAliasAndPLUpdates()
        {
            using (Bar bar = new Bar())
            {
                TradingPlatform.AddAccount("ACC2", "Alpha", AssetType.Equity, "BRK");
                TradingPlatform.Positions.Add(new PlatformPosition { Symbol = "MSFT", Account = "ACC2", Quantity = 5 });
                TradingPlatform.Positions.Add(new PlatformPosition { Symbol = "MSFT", Account = "ACC1", Quantity = 7 });
                TradingPlatform.Positions.Add(new PlatformPosition { Symbol = "AAPL", Account = "ACC1", Quantity = 1 });
                CollectionPropertyEx<PositionInfo> positions;
                bar.Model.GetPositions(out positions);
                // Positions are sorted by symbol and then by account, whatever order they were
                // added in.
                Assert.Equal(new[] { "AAPL ACC1", "MSFT ACC1", "MSFT ACC2" }, positions.Value.Select(p => p.Symbol.Value + " " + p.Account.Value));
                TradingPlatform.ShowAlias(true);
                // With aliases on, the rows are re-sorted by the shown name, so ACC2, whose alias
                // sorts first, now precedes ACC1.
                Assert.Equal(new[] { "AAPL Zulu", "MSFT Alpha", "MSFT Zulu" }, positions.Value.Select(p => p.Symbol.Value + " " + p.Account.Value));
                TradingPlatform.SetPL("AAPL", "ACC1", 12.5);
                // SetPL updates the existing row in place; AAPL is still the first row.
                Assert.Equal(12.5, positions.Value[0].OpenPL.Value);
                bar.Model.DisablePLUpdates(true);
                TradingPlatform.SetPL("AAPL", "ACC1", 20);
                // After DisablePLUpdates(true) later values are ignored and the row keeps 12.5.
                Assert.Equal(12.5, positions.Value[0].OpenPL.Value);
            }
        }

        [Fact]
        public void CustomerSwitchDropsTheListsAndRaisesReset()
        {
            using (Bar bar = new Bar())
            {
                bool reset = false;
                bar.Model.Reset += (sender, e) => reset = true;
                CollectionProperty<SimpleClassProperty<string>> accounts;
                bar.Model.GetAccounts(out accounts);
                TradingPlatform.SelectCustomer("C2");
                Assert.True(reset);
                // Selecting another customer raises Reset, and the account list fetched before the
                // switch no longer has a value.
                Assert.False(accounts.HasValue);
            }
        }

        [Fact]
        public void AppendOsoPutsTheBarsOrderTextOnTheClipboard()
        {
            using (Bar bar = new Bar().Ready())
            {
                bar.Order.OSOChildren.Add(Leg(OrderAction.Sell, OrderType.Limit, 11));
                TradingPlatform.AppendOSO(ACCTMGRENGLib.TSOEPrefsReasonEnum.TSOEPrefsReasonOSO);
                // The clipboard holds one line per order, the parent first and each OSO child
                // indented two spaces below it. The child sell appears as 'SC'. Carriage returns
                // are stripped so the comparison does not depend on line endings.
                Assert.Equal("BO 100 MSFT Limit @ 10.25  ACC1\n  SC 100 MSFT Limit @ 11  ACC1\n", Clipboard.GetText().Replace("\r", ""));
            }
        }
    }
}
