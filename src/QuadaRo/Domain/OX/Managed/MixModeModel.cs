/*
 * The model behind the order bar. The constructor zeroes the struct, starts the module, wraps its
 * managed collections in GCHandles, allocates the native customer and accounts interfaces and
 * creates the platform, customer and order-execution engines. Every entry point then goes through
 * Self and forwards the work to Module1, MixModeModelAll or one of the engines. Sending runs
 * ValidateUserSettings, then checks for a connection and an order executor, refills the bar's
 * order tree from the order and hands the tree to the executor. CancelQuotesAndPositions undoes
 * Self's Advise, and UnInitObject frees the native objects and every handle.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace QuadaRo.Domain.OX.Managed
{
    /// <summary>
    /// The in-process model behind OrderDataModel, linked to the platform's engines. It is built as
    /// a value and copied into unmanaged memory, so it holds no managed reference: its managed
    /// members are GCHandles. It learns its own address the first time it is called through the
    /// pointer, and only then hands that address on and registers with the platform.
    /// </summary>
    internal unsafe struct MixModeModel
    {
        /// <summary>
        /// Owned tree of the bar's order. UnInitObject deletes it with all its OSO and OCO orders.
        /// </summary>
        internal COrderBarProperties* m_pOrderBarProperties;
        internal CCustomerInterface* m_pCustomer;
        internal CAccountsInterface* m_pAccounts;
        internal OrderInformationHolder m_OrderInformation;
        internal IntPropertyHolder m_CancelAction;
        internal StringPropertyHolder m_LastMessage;
        internal IntPropertyHolder m_ConnectionState;
        internal IntPropertyHolder m_ClosePositionAction;
        internal SymbolAutoComplete.CWPFCallBackWrapper m_SymbolAutoComplete;
        internal IORWPlatformPtr m_spPlatform;
        internal ICustomerPtr m_spCustomer;
        internal IOrderExeMgrPtr m_spOrderExeMgr;
        /// <summary>
        /// The address Self last saw. It is null after construction, so the first Self call always
        /// runs the registration branch.
        /// </summary>
        internal MixModeModel* ModelHandle;
        /// <summary>
        /// GCHandles to managed objects. IntPtr.Zero means there is no object, and Free on it does
        /// nothing.
        /// </summary>
        internal IntPtr m_hCallback, m_hAccounts, m_hAccountsInfo, m_hSymbols, m_hPreferences, m_hAccountList;
        internal IntPtr m_hOrderActions, m_hPositions, m_hOrders;
        internal AssetType m_PrefsCategory;
        internal bool m_bInproc;
        internal bool ShowAccountAlias;
        internal bool BracketInfoEnabled;
        internal bool m_bNeedUpdateForOptionChain;

        internal MixModeModel(bool bInproc, IBridgeManaged callback)
        {
            // Zeroing first makes every pointer null and every handle zero, which Free and Target
            // treat as empty.
            this = default(MixModeModel);
            // Start works only once per process. If initialization fails it throws
            // ModuleLoadException, which aborts construction.
            Module1.Start();
            m_bInproc = bInproc;
            m_PrefsCategory = AssetType.Unknown;
            m_hCallback = Handle(callback);
            m_hAccounts = Handle(new Dictionary<AssetType, CollectionProperty<SimpleClassProperty<string>>>());
            m_hAccountsInfo = Handle(new Dictionary<AssetType, CollectionProperty<SimpleClassProperty<AccountInfo>>>());
            m_hSymbols = Handle(new Dictionary<AssetType, CollectionProperty<SimpleClassProperty<SymbolInfo>>>());
            m_hPreferences = Handle(new Dictionary<AssetType, Preferences>());
            m_hAccountList = Handle(new SortedList());
            // Allocated natively and owned by the model; UnInitObject runs the customer's
            // destructor and deletes both.
            m_pCustomer = (CCustomerInterface*)Module1.CCustomerInterface_CreateObject();
            m_pAccounts = (CAccountsInterface*)Module1.CAccountsInterface_CreateObject();
            TradingPlatform.CreateEngines(out m_spPlatform, out m_spCustomer, out m_spOrderExeMgr);
        }

        internal static IntPtr Handle(object target)
        {
            // GCHandle.Alloc makes a normal handle that keeps the target alive until Free. A null
            // target gives IntPtr.Zero instead of a handle.
            return target == null ? IntPtr.Zero : GCHandle.ToIntPtr(GCHandle.Alloc(target));
        }

        internal static T Target<T>(IntPtr handle) where T : class
        {
            // A handle that holds another type throws InvalidCastException.
            return handle == IntPtr.Zero ? null : (T)GCHandle.FromIntPtr(handle).Target;
        }

        internal static void Free(ref IntPtr handle)
        {
            if (handle != IntPtr.Zero)
                GCHandle.FromIntPtr(handle).Free();
            // Zeroing after freeing makes a second Free on the same field harmless.
            handle = IntPtr.Zero;
        }

        internal static void SetHandle(ref IntPtr handle, object target)
        {
            Free(ref handle);
            // The old object is released even when target is the same object, which then gets a
            // fresh handle.
            handle = Handle(target);
        }

        private MixModeModel* Self()
        {
            // &this is where this struct is actually stored. Through a pointer into unmanaged
            // memory that address stays valid after the call; on a stack copy it would not.
            fixed (MixModeModel* pThis = &this)
            {
                // Runs whenever the address changes, not just the first time, so each move
                // repoints the back-pointers and calls Advise again.
                if (ModelHandle != pThis)
                {
                    ModelHandle = pThis;
                    m_pAccounts->m_pMixModeModel = pThis;
                    m_SymbolAutoComplete.m_pModel = pThis;
                    Module1.CCustomerInterface_HandleAccountContentAddressChange(m_pCustomer, m_pAccounts);
                    Module1.CCustomerInterface_HandleModelContentAddressChange(m_pCustomer, pThis);
                    Module1.GetOrwPlatform(&pThis->m_spPlatform)->Advise(m_pCustomer);
                }
                return pThis;
            }
        }

        private IORWPlatform* Platform()
        {
            // Each accessor goes through Self so that the engine pointer is read from the model's
            // current storage.
            return Module1.GetOrwPlatform(&Self()->m_spPlatform);
        }

        private ACCTMGRENGLib.ICustomer* Customer()
        {
            return Module1.GetCustomer(&Self()->m_spCustomer);
        }

        private ACCTMGRENGLib.IOrderExeMgr* OrderExeMgr()
        {
            return Module1.GetOrderExecutionManager(&Self()->m_spOrderExeMgr);
        }

        internal void InitOrder(Order order)
        {
            // The order is set before preferences are set up.
            Module1.SetOrder(Self(), order);
            MixModeModelAll.SetUpPrefs(Self());
        }

        internal void OrderPropertyChanged(string propName)
        {
            MixModeModel* pThis = Self();
            // Only "Symbol" and "Type" act. A new symbol subscribes its quote and refreshes the
            // panel; a new type sets up the trigger stop price. Any other name is ignored.
            if (propName == "Symbol")
            {
                Module1.SetMarketData(pThis, MixModeModelAll.Mix(pThis));
                Module1.UpdatePanel(pThis);
            }
            else if (propName == "Type")
                MixModeModelAll.SetupTriggerStopPrice(pThis);
        }

        internal void MarketDataPropertyChanged(string propName)
        {
            MixModeModel* pThis = Self();
            MixModeModelAll.MarketDataChanged(pThis, propName);
            // Every change goes to MarketDataChanged, and only Bid, Ask and Last also call
            // PriceChanged.
            if (propName == "Bid" || propName == "Ask" || propName == "Last")
                MixModeModelAll.PriceChanged(pThis);
        }

        internal void OrderLegPropertyChanged(OrderLeg leg, string propName)
        {
            MixModeModelAll.TsLegChanged(Self(), leg, propName);
        }

        internal void DispatchTimerTick()
        {
            MixModeModel* pThis = Self();
            // Pushes the connection state into the property bound through ConnectionState, which
            // is null if nothing was ever bound.
            Module1.SetConnectionState(pThis, Module1.GetPropertyIfSet(&pThis->m_ConnectionState));
        }

        internal bool ValidateUserSettings(out string strError)
        {
            Order order = MixModeModelAll.Symbol(Self());
            strError = "";
            // The first failing check wins. For example, symbol "MSFT", account "ACC1", quantity
            // 100 and type Limit with no limit price give "No limit price". A StopLimit order
            // needs both prices, and the limit is checked first.
            if (order == null || string.IsNullOrEmpty(order.Symbol.Symbol.Value))
                strError = "No symbol";
            else if (string.IsNullOrEmpty(order.Account.Value))
                strError = "No account";
            else if (order.Quantity.Value <= 0)
                strError = "No quantity";
            else if ((order.Type.Value == OrderType.Limit || order.Type.Value == OrderType.StopLimit) && !order.LimitPrice.HasValue)
                strError = "No limit price";
            else if ((order.Type.Value == OrderType.Stop || order.Type.Value == OrderType.StopLimit) && !order.StopPrice.HasValue)
                strError = "No stop price";
            return strError.Length == 0;
        }

        internal bool SendOrder(out string strError)
        {
            MixModeModel* pThis = Self();
            // Validation comes first, so an incomplete order reports its own error even while
            // disconnected.
            if (!ValidateUserSettings(out strError))
                return false;
            if (!Module1.CCustomerInterface_CanForwardToCustomer(m_pCustomer))
                strError = "Not connected";
            else if (Module1.OrderExeMgrIsNull(&pThis->m_spOrderExeMgr, 0))
                strError = "No order execution";
            // strError is "" here only if validation passed and both checks below it passed too.
            if (strError.Length != 0)
                return false;
            Order order = MixModeModelAll.Symbol(pThis);
            // The shared order tree is refilled from the current order just before each send.
            Module1.FillOrderInfo(pThis, m_pOrderBarProperties, order);
            Module1.UpdateOrderBarProperties(pThis, m_pOrderBarProperties, order);
            return OrderExeMgr()->SendOrder(m_pOrderBarProperties, out strError);
        }

        internal string GetOrderString(string orderId)
        {
            PlatformOrder order = OrderExeMgr()->Find(orderId);
            // An unknown id gives "". Otherwise the result is the id, the DescribeOrder text and
            // the status, separated by spaces.
            return order == null ? "" : order.Id + " " + Module1.DescribeOrder(order) + " " + order.Status;
        }

        internal void CancelOrder(string orderId)
        {
            OrderExeMgr()->Cancel(orderId);
        }

        internal void CancelAllSymbolOrder(string symbol, bool bIncludeGTC, bool showConfirm)
        {
            OrderExeMgr()->CancelAll(symbol, null, null, null, bIncludeGTC, showConfirm);
        }

        internal void CancelAllOrders(string symbol, string account, string fundSource, string taxationMethod, bool includeGTCOrders, bool showConfirm)
        {
            // The account is mapped from alias to name, as FillOrderInfo does for new orders.
            string name = MixModeModelAll.GetAccountNameByAlias(Self(), account);
            OrderExeMgr()->CancelAll(symbol, name, fundSource, taxationMethod, includeGTCOrders, showConfirm);
        }

        internal void CancelOrderForSymbol(bool showConfirm)
        {
            Order order = MixModeModelAll.Symbol(Self());
            if (order != null)
                CancelAllSymbolOrder(order.Symbol.Symbol.Value, false, showConfirm);
        }

        internal void GetCancelActionStatus(SimpleValueProperty<int> cancelAction)
        {
            Module1.SetCancelAction(Self(), cancelAction);
        }

        internal bool CanReplaceOrder(string orderId)
        {
            PlatformOrder order = OrderExeMgr()->Find(orderId);
            // Only the exact status "Open" counts as replaceable, and an unknown id gives false.
            return order != null && order.Status == "Open";
        }

        internal bool ReplaceOrder(Order order)
        {
            // Nothing is sent unless the order can be replaced. Prices that are not set go as
            // null.
            return CanReplaceOrder(order.OrderId.Value) && OrderExeMgr()->Replace(order.OrderId.Value, order.Quantity.Value,
                order.LimitPrice.HasValue ? order.LimitPrice.Value : (double?)null, order.StopPrice.HasValue ? order.StopPrice.Value : (double?)null);
        }

        internal bool ClosePosition(out string strError)
        {
            MixModeModel* pThis = Self();
            Order order = MixModeModelAll.Symbol(pThis);
            // With no order, both the symbol and the account are passed as null.
            string account = order == null ? null : MixModeModelAll.GetAccountNameByAlias(pThis, order.Account.Value);
            return OrderExeMgr()->ClosePosition(order == null ? null : order.Symbol.Symbol.Value, account, out strError);
        }

        internal void GetClosePositionActionStatus(SimpleValueProperty<int> closeAction)
        {
            Module1.SetClosePositionAction(Self(), closeAction);
        }

        internal void GetPositions(CollectionPropertyEx<PositionInfo> positions)
        {
            MixModeModelAll.SetPositions(Self(), positions);
        }

        internal void GetOrders(CollectionPropertyEx<Order> orders)
        {
            MixModeModelAll.SetOrders(Self(), orders);
        }

        internal void DisablePLUpdates(bool bDisable)
        {
            Platform()->DisablePLUpdates(m_pCustomer, bDisable);
        }

        internal void GetAccounts(out CollectionProperty<SimpleClassProperty<string>> accounts, AssetType assetType)
        {
            MixModeModel* pThis = Self();
            accounts = null;
            // The asset type is mapped through GetAccountTypeToLookup first. GetAccountsInfo
            // passes its asset type unmapped.
            MixModeModelAll.SetAccountCollection(pThis, ref accounts, MixModeModelAll.GetAccountTypeToLookup(pThis, assetType));
        }

        internal void GetAccounts(CollectionProperty<SimpleClassProperty<string>> accounts)
        {
            MixModeModelAll.SetAccountCollection(Self(), accounts);
        }

        internal void GetAccountsInfo(out CollectionProperty<SimpleClassProperty<AccountInfo>> accountsInfo, AssetType assetType)
        {
            accountsInfo = null;
            MixModeModelAll.SetAccountCollectionEx(Self(), ref accountsInfo, assetType);
        }

        internal void GetSymbolsInfo(out CollectionProperty<SimpleClassProperty<SymbolInfo>> symbolsInfo)
        {
            symbolsInfo = null;
            MixModeModelAll.GetSymbolInfoList(Self(), ref symbolsInfo);
        }

        internal void GetDurations(ref CollectionProperty<SimpleClassProperty<string>> durations, AssetType assetType)
        {
            MixModeModelAll.FillList(ref durations, "Durations", Customer()->GetDurations(MixModeModelAll.GetAccountTypeToLookup(Self(), assetType)));
        }

        internal void GetRoutes(ref CollectionProperty<SimpleClassProperty<string>> routes, AssetType assetType)
        {
            MixModeModelAll.FillList(ref routes, "Routes", Customer()->GetRoutes(MixModeModelAll.GetAccountTypeToLookup(Self(), assetType)));
        }

        internal void GetOrderTypes(ref CollectionProperty<SimpleClassProperty<string>> orderTypes)
        {
            MixModeModelAll.FillList(ref orderTypes, "OrderTypes", Customer()->GetOrderTypes());
        }

        internal void GetOrderActions(ref CollectionProperty<SimpleClassProperty<string>> orderActions)
        {
            MixModeModelAll.GetOrderActions(Self(), ref orderActions);
        }

        internal void GetLotSelectionMethods(out CollectionProperty<SimpleClassProperty<string>> methods)
        {
            methods = null;
            MixModeModelAll.FillList(ref methods, "LotSelectionMethods", Customer()->GetLotSelectionMethods());
        }

        /// <summary>
        /// A current source that the broker does not offer becomes its first source, or "".
        /// </summary>
        internal void GetFundSources(out CollectionProperty<SimpleClassProperty<string>> sources, string brokerId, ref string currentFundSource)
        {
            List<string> list = Customer()->GetFundSources(brokerId);
            sources = null;
            MixModeModelAll.FillList(ref sources, "FundSources", list);
            // The match must be exact. For example, sources ["A", "B"] with current "C" give "A",
            // and an empty list gives "".
            if (!list.Contains(currentFundSource))
                currentFundSource = list.FirstOrDefault() ?? "";
        }

        internal void GetTaxationMethods(out CollectionProperty<SimpleClassProperty<string>> taxationMethods, string brokerId, out string currentTaxationMethod)
        {
            taxationMethods = null;
            MixModeModelAll.FillList(ref taxationMethods, "TaxationMethods", Customer()->GetTaxationMethods(brokerId, out currentTaxationMethod));
        }

        internal bool GetPreferences(out Preferences prefs, AssetType assetType)
        {
            prefs = null;
            return MixModeModelAll.GetPrefs(Self(), ref prefs, assetType);
        }

        internal void LastMessage(SimpleClassProperty<string> lastMessage)
        {
            // Binds the property. Binding again frees the earlier handle.
            Module1.Initialize(&Self()->m_LastMessage, lastMessage);
        }

        internal void GetLogonInfo(SimpleClassProperty<LogOnInfo> logOnInfo)
        {
            // The engine writes into the LogOnInfo held by the property, so logOnInfo.Value must
            // not be null.
            Customer()->GetLogonInfo(logOnInfo.Value);
        }

        internal void ConnectionState(SimpleValueProperty<int> connectionState)
        {
            Module1.SetConnectionState(Self(), connectionState);
        }

        internal void NeedUpdateForOptionChain(bool bSet)
        {
            Self()->m_bNeedUpdateForOptionChain = bSet;
        }

        /// <summary>
        /// Any trading session indicator but 0 (the regular session) sends the order to the next.
        /// </summary>
        internal bool IsOrderForNextSession()
        {
            MixModeModel* pThis = Self();
            return MixModeModelAll.Symbol(pThis) != null && MixModeModelAll.getTradingSessionIndicatorMixMode(pThis) != 0;
        }

        internal bool IsMarketOpen(string symbol)
        {
            PlatformSymbol s = Platform()->GetSymbol(symbol);
            // An unknown symbol gives false.
            return s != null && s.MarketOpen;
        }

        internal bool GetOrderSymbolInfo(string orderId, ref double minMove, ref short basecode, ref double last)
        {
            PlatformOrder order = OrderExeMgr()->Find(orderId);
            PlatformSymbol s = order == null ? null : Platform()->GetSymbol(order.Symbol);
            // On false the ref arguments keep their values, whether the order or its symbol was
            // unknown.
            if (s == null)
                return false;
            minMove = s.MinMove;
            basecode = s.Basecode;
            last = s.Last;
            return true;
        }

        internal double GetQuantityIncrement(string symbol)
        {
            PlatformSymbol s = Platform()->GetSymbol(symbol);
            // An unknown symbol gives 0.
            return s == null ? 0 : s.MinLot;
        }

        internal void StartLookup(string symbol)
        {
            MixModeModel* pThis = Self();
            // Results go to the autocomplete wrapper, whose model pointer Self keeps current.
            Platform()->LookupSymbols(&pThis->m_SymbolAutoComplete, symbol);
        }

        internal void AddToMRU(string symbol)
        {
            Platform()->AddToMRU(symbol);
        }

        /// <summary>
        /// The platform stops calling this model: no quotes, P/L updates or handlers.
        /// </summary>
        internal void CancelQuotesAndPositions()
        {
            // Reverses the Advise made in Self. A later Self call at a new address would advise
            // again.
            Platform()->Unadvise(m_pCustomer);
        }

        internal void UnInitObject()
        {
            // The customer's destructor runs before its memory is deleted, and both pointers are
            // then set to null.
            Module1.CCustomerInterface_dtor(m_pCustomer);
            Module1.delete(m_pCustomer);
            Module1.delete(m_pAccounts);
            m_pCustomer = null;
            m_pAccounts = null;
            if (m_pOrderBarProperties != null)
                Module1.DeleteOrderBarProperties(m_pOrderBarProperties);
            m_pOrderBarProperties = null;
            // All handles are left zero, so calling this a second time frees nothing twice.
            Free(ref m_OrderInformation.m_hOrder);
            Free(ref m_CancelAction.m_hProperty);
            Free(ref m_LastMessage.m_hProperty);
            Free(ref m_ConnectionState.m_hProperty);
            Free(ref m_ClosePositionAction.m_hProperty);
            Free(ref m_hCallback);
            Free(ref m_hAccounts);
            Free(ref m_hAccountsInfo);
            Free(ref m_hSymbols);
            Free(ref m_hPreferences);
            Free(ref m_hAccountList);
            Free(ref m_hOrderActions);
            Free(ref m_hPositions);
            Free(ref m_hOrders);
        }
    }
}
