/*
 * Checks the pick lists the model gives the order bar: accounts by asset type with and without
 * aliases, durations, routes, order types, actions, lot and taxation methods, fund sources and
 * preferences. All of them are read from the static TradingPlatform that each Bar resets. Several
 * tests fetch a list and then change the platform, which shows that the returned collections are
 * updated in place. Another test shows that repeated calls return the same cached instance, and
 * Values flattens a list to its strings for comparison.
 */
using System.Collections.Generic;
using System.Linq;
using QuadaRo.Domain.OX.Managed;
using Xunit;

namespace QuadaRo.Domain.OX.Tests
{
    public class ListTests
    {
        private static string[] Values(CollectionProperty<SimpleClassProperty<string>> list)
        {
            return list.Value.Select(item => item.Value).ToArray();
        }

        [Fact]
        public void AccountsPerAssetTypeWithAliasesOnAndOff()
        {
            using (Bar bar = new Bar())
            {
                TradingPlatform.AddAccount("ACC3", "Mike", AssetType.Equity, "BRK");
                TradingPlatform.AddAccount("ACC2", "Alpha", AssetType.Future, "FUT");
                CollectionProperty<SimpleClassProperty<string>> equity, future, all;
                CollectionProperty<SimpleClassProperty<AccountInfo>> info;
                bar.Model.GetAccounts(out equity, AssetType.Equity);
                bar.Model.GetAccounts(out future, AssetType.Future);
                bar.Model.GetAccounts(out all);
                bar.Model.GetAccountsInfo(out info, AssetType.Equity);
                // Equity lists ACC1 and ACC3 and future only ACC2. The list with no asset type
                // holds all three, sorted by name.
                Assert.Equal(new[] { "ACC1", "ACC3" }, Values(equity));
                Assert.Equal(new[] { "ACC2" }, Values(future));
                Assert.Equal(new[] { "ACC1", "ACC2", "ACC3" }, Values(all));
                // The first entry of the equity info list is ACC1, whose alias is set.
                Assert.Equal("Zulu", info.Value[0].Value.Alias.Value);
                TradingPlatform.ShowAlias(true);
                // With aliases on, the lists fetched earlier show aliases and are re-sorted by
                // them, which moves ACC3 ahead of ACC1.
                Assert.Equal(new[] { "Mike", "Zulu" }, Values(equity));
                Assert.Equal(new[] { "Alpha", "Mike", "Zulu" }, Values(all));
                // The info list is reordered too, so its first entry is now ACC3.
                Assert.Equal("ACC3", info.Value[0].Value.Name.Value);
                TradingPlatform.AddAccount("ACC4", "Bravo", AssetType.Future, "FUT");
                TradingPlatform.LoadAccountList();
                // After LoadAccountList, the future list fetched earlier also holds the account
                // added later, shown by its alias.
                Assert.Equal(new[] { "Alpha", "Bravo" }, Values(future));
            }
        }

        [Fact]
        public unsafe void AliasLookupGivesEmptyForUnknownAndEmptyAliases()
        {
            using (Bar bar = new Bar())
            {
                CollectionProperty<SimpleClassProperty<string>> accounts;
                bar.Model.GetAccounts(out accounts);
                // With aliases off, a string that matches an alias comes back unchanged.
                Assert.Equal("Zulu", MixModeModelAll.GetAccountNameByAlias(bar.Native, "Zulu"));
                TradingPlatform.ShowAlias(true);
                // With aliases on, an alias maps to its account name.
                Assert.Equal("ACC1", MixModeModelAll.GetAccountNameByAlias(bar.Native, "Zulu"));
                // An unknown alias and an empty argument both give an empty string.
                Assert.Equal("", MixModeModelAll.GetAccountNameByAlias(bar.Native, "Nobody"));
                Assert.Equal("", MixModeModelAll.GetAccountNameByAlias(bar.Native, ""));
            }
        }

        [Fact]
        public void CachedListsAreTheSameInstancesOnASecondCall()
        {
            using (Bar bar = new Bar())
            {
                CollectionProperty<SimpleClassProperty<string>> a1, a2, e1, e2, o1, o2;
                CollectionProperty<SimpleClassProperty<AccountInfo>> i1, i2;
                CollectionProperty<SimpleClassProperty<SymbolInfo>> s1, s2;
                bar.Model.GetAccounts(out a1);
                bar.Model.GetAccounts(out a2);
                bar.Model.GetAccounts(out e1, AssetType.Equity);
                bar.Model.GetAccounts(out e2, AssetType.Equity);
                bar.Model.GetAccountsInfo(out i1, AssetType.Equity);
                bar.Model.GetAccountsInfo(out i2, AssetType.Equity);
                bar.Model.GetSymbolsInfo(out s1);
                bar.Model.GetSymbolsInfo(out s2);
                bar.Model.GetOrderActions(out o1);
                bar.Model.GetOrderActions(out o2);
                // A second call returns the very same object, for every list checked here,
                // including the per-asset-type ones.
                Assert.Same(a1, a2);
                Assert.Same(e1, e2);
                Assert.Same(i1, i2);
                Assert.Same(s1, s2);
                Assert.Same(o1, o2);
            }
        }

        [Fact]
        public void PickListsComeFromThePlatform()
        {
            using (Bar bar = new Bar())
            {
                // The platform tables are filled before any list is fetched. Durations and routes
                // are keyed by asset type, and taxation methods and their defaults by broker code.
                TradingPlatform.Durations[AssetType.Equity] = new List<string> { "DAY", "GTC" };
                TradingPlatform.Routes[AssetType.Future] = new List<string> { "CME" };
                TradingPlatform.OrderTypes.AddRange(new[] { "Market", "Limit" });
                TradingPlatform.LotSelectionMethods.Add("FIFO");
                TradingPlatform.TaxationMethods["BRK"] = new List<string> { "Average", "Specific" };
                TradingPlatform.DefaultTaxationMethods["BRK"] = "Specific";
                CollectionProperty<SimpleClassProperty<string>> durations, routes, types, actions, methods, taxation;
                string current;
                bar.Model.GetDurations(out durations, AssetType.Equity);
                bar.Model.GetRoutes(out routes, AssetType.Future);
                bar.Model.GetOrderTypes(out types);
                bar.Model.GetOrderActions(out actions);
                bar.Model.GetLotSelectionMethods(out methods);
                bar.Model.GetTaxationMethods(out taxation, "BRK", out current);
                Assert.Equal(new[] { "DAY", "GTC" }, Values(durations));
                Assert.Equal(new[] { "CME" }, Values(routes));
                Assert.Equal(new[] { "Market", "Limit" }, Values(types));
                // The action list holds the four OrderAction names in this order, although no
                // action table was set on the platform.
                Assert.Equal(new[] { "Buy", "Sell", "SellShort", "BuyToCover" }, Values(actions));
                Assert.Equal(OrderAction.Buy, bar.Order.Action.Value);
                Assert.Equal(new[] { "FIFO" }, Values(methods));
                Assert.Equal(new[] { "Average", "Specific" }, Values(taxation));
                // current receives the broker's default taxation method, not the first entry in
                // the list.
                Assert.Equal("Specific", current);
            }
        }

        [Fact]
        public void FundSourceIsReplacedWhenNotInTheBrokersList()
        {
            using (Bar bar = new Bar())
            {
                TradingPlatform.FundSources["BRK"] = new List<string> { "Cash", "Margin" };
                CollectionProperty<SimpleClassProperty<string>> sources;
                string current = "Margin";
                // A current value found in the broker's list is kept.
                bar.Model.GetFundSources(out sources, "BRK", ref current);
                Assert.Equal("Margin", current);
                current = "Loan";
                bar.Model.GetFundSources(out sources, "BRK", ref current);
                // A current value not in the list is replaced by the list's first entry.
                Assert.Equal("Cash", current);
                Assert.Equal(new[] { "Cash", "Margin" }, Values(sources));
                bar.Model.GetFundSources(out sources, "NONE", ref current);
                // For a broker with no list, current becomes empty.
                Assert.Equal("", current);
            }
        }

        [Fact]
        public void PreferencesForUnknownAreInitialisedOnce()
        {
            using (Bar bar = new Bar())
            {
                Preferences stored = new Preferences(), first, second, equity;
                stored.Quantity.Value = 100;
                TradingPlatform.Preferences[AssetType.Unknown] = stored;
                // The call succeeds, but the returned object starts empty. The stored quantity of
                // 100 appears only once the bar's symbol is set.
                Assert.True(bar.Model.GetPreferences(out first, AssetType.Unknown));
                Assert.False(first.Quantity.HasValue);
                bar.Order.Symbol.Symbol.Value = "MSFT";
                Assert.Equal(100, first.Quantity.Value);
                TradingPlatform.Preferences[AssetType.Unknown].Quantity.Value = 200;
                bar.Model.GetPreferences(out second, AssetType.Unknown);
                Assert.Same(first, second);
                // A later change to the stored entry does not reach the object already handed out.
                // The second call returns that same object, still holding 100.
                Assert.Equal(100, second.Quantity.Value);
                // Equity fails while no entry exists. Once the shared stored object is added, it
                // succeeds and yields that object's current quantity of 200.
                Assert.False(bar.Model.GetPreferences(out equity, AssetType.Equity));
                TradingPlatform.Preferences[AssetType.Equity] = stored;
                Assert.True(bar.Model.GetPreferences(out equity, AssetType.Equity));
                Assert.Equal(200, equity.Quantity.Value);
            }
        }

        [Fact]
        public void AliasChangeIsRaisedOnlyOnARealChangeAndSaved()
        {
            using (Bar bar = new Bar())
            {
                List<bool> raised = new List<bool>();
                bar.Model.AliasChanged += (sender, show) => raised.Add(show);
                TradingPlatform.ShowAlias(false);
                TradingPlatform.ShowAlias(true);
                TradingPlatform.ShowAlias(true);
                // Setting false while already off raises nothing, and a repeated true raises only
                // once.
                Assert.Equal(new[] { true }, raised);
                // The change is saved in the Unknown preferences.
                Assert.True(TradingPlatform.Preferences[AssetType.Unknown].ShowAccountAlias.Value);
                TradingPlatform.ShowAlias(false);
                Assert.Equal(new[] { true, false }, raised);
            }
        }
    }
}
