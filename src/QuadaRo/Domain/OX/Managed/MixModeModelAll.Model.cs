using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace QuadaRo.Domain.OX.Managed
{
    unsafe internal partial class MixModeModelAll
    {
        internal static Order Symbol(MixModeModel* pThis)
        {
            return Module1.GetOrderInformation(&pThis->m_OrderInformation);
        }

        internal static MarketData Mix(MixModeModel* pThis)
        {
            Order order = Symbol(pThis);
            return order == null ? null : order.MarketData;
        }

        internal static Dictionary<AssetType, CollectionProperty<SimpleClassProperty<string>>> Accounts(MixModeModel* pThis)
        {
            return MixModeModel.Target<Dictionary<AssetType, CollectionProperty<SimpleClassProperty<string>>>>(pThis->m_hAccounts);
        }

        internal static Dictionary<AssetType, CollectionProperty<SimpleClassProperty<AccountInfo>>> accountInfoList(MixModeModel* pThis)
        {
            return MixModeModel.Target<Dictionary<AssetType, CollectionProperty<SimpleClassProperty<AccountInfo>>>>(pThis->m_hAccountsInfo);
        }

        internal static Dictionary<AssetType, CollectionProperty<SimpleClassProperty<SymbolInfo>>> Symbols(MixModeModel* pThis)
        {
            return MixModeModel.Target<Dictionary<AssetType, CollectionProperty<SimpleClassProperty<SymbolInfo>>>>(pThis->m_hSymbols);
        }

        internal static Dictionary<AssetType, Preferences> PreferencesList(MixModeModel* pThis)
        {
            return MixModeModel.Target<Dictionary<AssetType, Preferences>>(pThis->m_hPreferences);
        }

        /// <summary>
        /// Alias -> account name, for every account listed so far.
        /// </summary>
        internal static SortedList AccountList(MixModeModel* pThis)
        {
            return MixModeModel.Target<SortedList>(pThis->m_hAccountList);
        }

        internal static CollectionProperty<SimpleClassProperty<string>> OrderActions(MixModeModel* pThis)
        {
            return MixModeModel.Target<CollectionProperty<SimpleClassProperty<string>>>(pThis->m_hOrderActions);
        }

        /// <summary>
        /// The order's stop price, the price that triggers a stop order.
        /// </summary>
        internal static SimpleValueProperty<double> TriggerStopPrice(MixModeModel* pThis)
        {
            Order order = Symbol(pThis);
            return order == null ? null : order.StopPrice;
        }

        internal static IBridgeManaged Callback(MixModeModel* pThis)
        {
            return MixModeModel.Target<IBridgeManaged>(pThis->m_hCallback);
        }

        internal static double RoundOffDbl(double dVal, int digits)
        {
            return Math.Round(dVal, digits);
        }

        /// <summary>
        /// Fills list (created when null) with items in one batch.
        /// </summary>
        internal static void FillList(ref CollectionProperty<SimpleClassProperty<string>> list, string name, IEnumerable<string> items)
        {
            if (list == null)
                list = new CollectionProperty<SimpleClassProperty<string>>(name);
            list.StartBatchUpdate(true);
            list.Clear();
            foreach (string item in items)
                list.Add(new SimpleClassProperty<string>("Value") { Value = item });
            list.StartBatchUpdate(false);
        }

        /// <summary>
        /// The account's alias while aliases are shown and it has one, else its name.
        /// </summary>
        internal static string AccountDisplayName(MixModeModel* pThis, PlatformAccount account)
        {
            return pThis->ShowAccountAlias && !string.IsNullOrEmpty(account.Alias) ? account.Alias : account.Name;
        }

        /// <summary>
        /// Fills the lists given (either may be null) with the platform's accounts of the asset type,
        /// sorted by the shown name, and records each alias in AccountList.
        /// </summary>
        internal static void SetSortedAccounts(MixModeModel* pThis, CollectionProperty<SimpleClassProperty<string>> accounts, CollectionProperty<SimpleClassProperty<AccountInfo>> accountsInfo, AssetType assetType)
        {
            List<PlatformAccount> list = Module1.GetCustomer(&pThis->m_spCustomer)->GetAccounts(assetType)
                .OrderBy(a => AccountDisplayName(pThis, a), StringComparer.Ordinal).ToList();
            foreach (PlatformAccount account in list)
                if (!string.IsNullOrEmpty(account.Alias))
                    AccountList(pThis)[account.Alias] = account.Name;
            if (accounts != null)
            {
                accounts.StartBatchUpdate(true);
                accounts.Clear();
                foreach (PlatformAccount account in list)
                    accounts.Add(new SimpleClassProperty<string>("Account") { Value = AccountDisplayName(pThis, account) });
                accounts.StartBatchUpdate(false);
            }
            if (accountsInfo != null)
            {
                accountsInfo.StartBatchUpdate(true);
                accountsInfo.Clear();
                foreach (PlatformAccount account in list)
                {
                    AccountInfo info = new AccountInfo();
                    info.Name.Value = account.Name;
                    info.Alias.Value = account.Alias;
                    info.BrokerID.Value = account.BrokerID;
                    accountsInfo.Add(new SimpleClassProperty<AccountInfo>("AccountInfo") { Value = info });
                }
                accountsInfo.StartBatchUpdate(false);
            }
        }

        /// <summary>
        /// Refills every cached account list in place, or with bClear empties them so that each
        /// fills again when next asked for.
        /// </summary>
        internal static void SetSortedAccounts(MixModeModel* pThis, [MarshalAs(UnmanagedType.U1)] bool bClear)
        {
            foreach (KeyValuePair<AssetType, CollectionProperty<SimpleClassProperty<string>>> entry in Accounts(pThis))
                if (bClear) entry.Value.Clear(); else SetSortedAccounts(pThis, entry.Value, null, entry.Key);
            foreach (KeyValuePair<AssetType, CollectionProperty<SimpleClassProperty<AccountInfo>>> entry in accountInfoList(pThis))
                if (bClear) entry.Value.Clear(); else SetSortedAccounts(pThis, null, entry.Value, entry.Key);
        }

        internal static void AssignPositions(MixModeModel* pThis, CollectionPropertyEx<PositionInfo> positions)
        {
            MixModeModel.SetHandle(ref pThis->m_hPositions, positions);
        }

        internal static void AssignOrders(MixModeModel* pThis, CollectionPropertyEx<Order> orders)
        {
            MixModeModel.SetHandle(ref pThis->m_hOrders, orders);
        }

        /// <summary>
        /// Refills the assigned positions from the platform, by symbol then shown account.
        /// </summary>
        internal static void SetSortedPositions(MixModeModel* pThis)
        {
            CollectionPropertyEx<PositionInfo> positions = MixModeModel.Target<CollectionPropertyEx<PositionInfo>>(pThis->m_hPositions);
            if (positions == null)
                return;
            positions.StartBatchUpdate(true);
            positions.Clear();
            foreach (PositionInfo position in Module1.GetCustomer(&pThis->m_spCustomer)->GetPositions().Select(p => NewPosition(pThis, p))
                .OrderBy(p => p.Symbol.Value, StringComparer.Ordinal).ThenBy(p => p.Account.Value, StringComparer.Ordinal).ToList())
                positions.Add(position);
            positions.StartBatchUpdate(false);
        }

        private static PositionInfo NewPosition(MixModeModel* pThis, PlatformPosition p)
        {
            PositionInfo position = new PositionInfo();
            position.Symbol.Value = p.Symbol;
            position.Account.Value = ShownAccountName(pThis, p.Account);
            position.Quantity.Value = p.Quantity;
            position.OpenPL.Value = p.OpenPL;
            return position;
        }

        /// <summary>
        /// The shown name of the platform's account called name, or name when it has none such.
        /// </summary>
        private static string ShownAccountName(MixModeModel* pThis, string name)
        {
            PlatformAccount account = Module1.GetCustomer(&pThis->m_spCustomer)->GetAccounts(AssetType.Unknown).FirstOrDefault(a => a.Name == name);
            return account == null ? name : AccountDisplayName(pThis, account);
        }

        /// <summary>
        /// Refills the assigned orders with the platform's open orders, in the order they were sent.
        /// </summary>
        internal static void SetSortedOrders(MixModeModel* pThis)
        {
            CollectionPropertyEx<Order> orders = MixModeModel.Target<CollectionPropertyEx<Order>>(pThis->m_hOrders);
            if (orders == null || Module1.OrderExeMgrIsNull(&pThis->m_spOrderExeMgr, 0))
                return;
            orders.StartBatchUpdate(true);
            orders.Clear();
            foreach (PlatformOrder o in Module1.GetOrderExecutionManager(&pThis->m_spOrderExeMgr)->GetOpenOrders().OrderBy(o => int.Parse(o.Id)).ToList())
            {
                Order order = new Order();
                order.OrderId.Value = o.Id;
                order.Symbol.Symbol.Value = o.Symbol;
                order.Account.Value = ShownAccountName(pThis, o.Account);
                order.Quantity.Value = o.Quantity;
                order.Action.Value = o.OpenClose == 'O' ? (o.Action == 'B' ? OrderAction.Buy : OrderAction.SellShort)
                                                        : (o.Action == 'S' ? OrderAction.Sell : OrderAction.BuyToCover);
                order.Type.Value = o.Type;
                if (o.LimitPrice.HasValue) order.LimitPrice.Value = o.LimitPrice.Value;
                if (o.StopPrice.HasValue) order.StopPrice.Value = o.StopPrice.Value;
                order.Duration.Value = o.Duration;
                orders.Add(order);
            }
            orders.StartBatchUpdate(false);
        }

        internal static void UpdateOrderActionList(MixModeModel* pThis)
        {
            CollectionProperty<SimpleClassProperty<string>> actions = OrderActions(pThis);
            FillList(ref actions, "OrderActions", Enum.GetNames(typeof(OrderAction)));
            MixModeModel.SetHandle(ref pThis->m_hOrderActions, actions);
        }

        /// <summary>
        /// Selects the action list's entry index as the order's action.
        /// </summary>
        internal static void SetOrderActions(MixModeModel* pThis, int index)
        {
            if (Symbol(pThis) != null)
                Symbol(pThis).Action.Value = (OrderAction)Enum.Parse(typeof(OrderAction), OrderActions(pThis).Value[index].Value);
        }

        /// <summary>
        /// A copy of the platform's preferences for the asset type; when it has none, null, or a new
        /// empty set with bCreate.
        /// </summary>
        internal static Preferences GetPrefsEx(MixModeModel* pThis, AssetType assetType, [MarshalAs(UnmanagedType.U1)] bool bCreate)
        {
            Preferences prefs = Module1.GetCustomer(&pThis->m_spCustomer)->GetPreferences(assetType);
            return prefs == null && bCreate ? new Preferences() : prefs;
        }

        /// <summary>
        /// Saves the cached preferences, with the alias setting, to the platform; with bApply the
        /// order takes them again.
        /// </summary>
        internal static void SetPrefs(MixModeModel* pThis, [MarshalAs(UnmanagedType.U1)] bool bApply)
        {
            Preferences prefs = GetPrefs(pThis, true);
            prefs.ShowAccountAlias.Value = pThis->ShowAccountAlias;
            Module1.GetCustomer(&pThis->m_spCustomer)->SavePreferences(AssetType.Unknown, prefs);
            if (bApply)
                SetUpPrefs(pThis);
        }

        /// <summary>
        /// When the symbol's asset type changes, the order takes that asset type's preferences.
        /// </summary>
        internal static void SetPrefsCategory(MixModeModel* pThis)
        {
            AssetType assetType = GetAccountTypeToLookup(pThis, AssetType.Unknown);
            if (assetType == pThis->m_PrefsCategory)
                return;
            pThis->m_PrefsCategory = assetType;
            SetUpPrefs(pThis);
        }

        /// <summary>
        /// Unless prices stick, a limit price follows the last price.
        /// </summary>
        internal static void ProcessSticking(MixModeModel* pThis)
        {
            Order order = Symbol(pThis);
            if (order == null || !order.MarketData.Last.HasValue || GetPrefs(pThis, true).StickyPrice.Value)
                return;
            if (order.Type.Value == OrderType.Limit || order.Type.Value == OrderType.StopLimit)
                order.LimitPrice.Value = order.MarketData.Last.Value;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        internal static bool IsTriggerStopEnabled(MixModeModel* pThis)
        {
            Order order = Symbol(pThis);
            return order != null && (order.Type.Value == OrderType.Stop || order.Type.Value == OrderType.StopLimit);
        }

        /// <summary>
        /// The order takes the quantity, duration and route of the preferences for its symbol's
        /// asset type, or of the general preferences when the platform has none for it.
        /// </summary>
        internal static void SetUpPrefs(MixModeModel* pThis, MixModeModel* model, Order order, MarketData marketData)
        {
            if (order == null)
                return;
            Preferences prefs = null;
            AssetType assetType = marketData.Category.HasValue ? (AssetType)marketData.Category.Value : AssetType.Unknown;
            if (!GetPrefs(model, ref prefs, assetType))
                GetPrefs(model, ref prefs, AssetType.Unknown);
            if (prefs.Quantity.HasValue) order.Quantity.Value = prefs.Quantity.Value;
            if (prefs.Duration.HasValue) order.Duration.Value = prefs.Duration.Value;
            if (prefs.Route.HasValue) order.Route.Value = prefs.Route.Value;
        }
    }
}
