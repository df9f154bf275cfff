/*
 * Wraps a MixModeModel that lives in unmanaged memory behind IOXDataModel, so order-entry views
 * work with managed collections and properties while the native model does the work. Most query
 * methods forward straight to the model. Several create a named property or collection once, hand
 * it to the model to fill or bind, and cache it in a field for later calls. The model reports back
 * through the IOXDataModelEvents methods, which set the button flags and raise events, and edits
 * to the managed Order and its MarketData flow back through OnPropertyChanged. InitObject must run
 * before any forwarding call, and UnInitObject, reached from Dispose, stops the timer and frees
 * the native memory.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Runtime.InteropServices;
using Silverlight = System.Windows;
using System.Windows;
using System.Windows.Threading;
using MEFedMVVM.ViewModelLocator;
using QuadaRo.Domain.OX.Managed;


namespace QuadaRo.Domain.OX
{
    /// <summary>
    /// NonShared makes MEF build a fresh instance for each import, so each importer gets its own
    /// native model and its own cached properties.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [ExportService(ServiceType.Both, typeof(IOXDataModel))]
    public unsafe class OrderDataModel : IOXDataModel, IOXDataModelEvents, IBridgeManaged, IDisposable
    {
        #region Private Properties

        /// <summary>
        /// Points to memory obtained from Marshal.AllocHGlobal in InitObject and is null once
        /// UnInitObject has freed it. Methods that dereference it without a check assume InitObject
        /// has run and Dispose has not.
        /// </summary>
        private MixModeModel* m_Model;
        private Order   m_managedOrder;

        /// <summary>
        /// These cached collections are handed to the native model to fill, and InitObject clears
        /// them to null so a new model repopulates them.
        /// </summary>
        private CollectionProperty<SimpleClassProperty<string>> m_managedDurations;
        private CollectionProperty<SimpleClassProperty<string>> m_managedAccounts;
        private CollectionProperty<SimpleClassProperty<string>> m_managedRoutes;
        private CollectionProperty<SimpleClassProperty<string>> m_managedOrderTypes;
        private CollectionProperty<SimpleClassProperty<string>> m_managedOrderActions;
        private CollectionPropertyEx<PositionInfo> m_managedPositions;
        private CollectionPropertyEx<Order> m_managedOrders;
        private SimpleValueProperty<int> m_cancelAction;
        private SimpleValueProperty<int> m_closePositionAction;
        private SimpleClassProperty<string> m_LastMessage;
        private SimpleValueProperty<int> m_ConnectionState;

        /// <summary>
        /// Created by InitOrder together with the order, and stopped in UnInitObject before the
        /// model memory is freed.
        /// </summary>
        private DispatcherTimer             m_TimerObject;
        private SimpleClassProperty<LogOnInfo>  m_LogOnInfo;

        /// <summary>
        /// Set by the native model through the IOXDataModelEvents methods and reset to true by
        /// InitObject.
        /// </summary>
        private bool m_EnableLotSelectionMethod;
        private bool m_EnableSellButton;
        private bool m_EnableBuyButton;
        #endregion

        #region IOXDATA methods

        public virtual bool ValidateUserSettings(out string strError)
        {
            return m_Model->ValidateUserSettings(out strError);
        }

        public virtual bool SendOrder(out string Error)
        {
            return m_Model->SendOrder(out Error);
        }

        public virtual bool PopulateOrderBar(out string strError)
        {
            strError = "";

            return false;
        }
        /// <summary>
        /// Unlike the overload without an asset type, this result is not cached; the model supplies
        /// a collection on each call, and a null result yields false.
        /// </summary>
        public virtual bool GetAccounts(out CollectionProperty<SimpleClassProperty<string>> accounts, AssetType assetType)
        {
            m_Model->GetAccounts(out accounts, assetType);

            return accounts != null;
        }

        public virtual bool GetAccounts(out CollectionProperty<SimpleClassProperty<string>> Accounts)
        {
            // Lot selection list control binds to this property to get list of user accounts
            if (m_managedAccounts == null)
            {
                // Created and filled only on the first call. Later calls return the same instance
                // until InitObject clears the field.
                m_managedAccounts = new CollectionProperty<SimpleClassProperty<String>>("Accounts");

                m_Model->GetAccounts(m_managedAccounts);
            }

            Accounts = m_managedAccounts;

            return Accounts != null;
        }

        public virtual bool GetAccountsInfo(out CollectionProperty<SimpleClassProperty<AccountInfo>> accountsInfo, AssetType assetType)
        {
            m_Model->GetAccountsInfo(out accountsInfo, assetType);

            return accountsInfo != null;
        }

        public virtual bool GetSymbolsInfo(out CollectionProperty<SimpleClassProperty<SymbolInfo>> symbolInfo)
        {
            m_Model->GetSymbolsInfo(out symbolInfo);

            return symbolInfo != null;
        }

        public virtual bool GetLotSelectionMethods(out CollectionProperty<SimpleClassProperty<string>> Methods)
        {
            m_Model->GetLotSelectionMethods(out Methods);

            return Methods != null;
        }

        public virtual bool IsLotSelectionListEnabled()
        {
            return m_EnableLotSelectionMethod;
        }

        public virtual bool IsSellButtonEnabled()
        {
            return m_EnableSellButton;
        }

        public virtual bool IsBuyButtonEnabled()
        {
            return m_EnableBuyButton;
        }

        public virtual bool GetFundSources(out CollectionProperty<SimpleClassProperty<string>> Sources, string BrokerID, ref string currentFundSource)
        {
            m_Model->GetFundSources(out Sources, BrokerID, ref currentFundSource);

            return Sources != null;
        }

        public virtual bool GetTaxationMethods(out CollectionProperty<SimpleClassProperty<string>> taxationMethods, string BrokerID, out string currentTaxationMethod)
        {
            m_Model->GetTaxationMethods(out taxationMethods, BrokerID, out currentTaxationMethod);

            return taxationMethods != null;
        }

        public virtual double GetQuantityIncrement(string symbol)
        {
            return m_Model->GetQuantityIncrement(symbol);
        }

        public virtual bool GetPositions(out CollectionPropertyEx<PositionInfo> positions)
        {
            // A new collection is built and filled on each call and replaces the cached field, so
            // earlier callers keep their own instance and do not see later fills.
            m_managedPositions = new CollectionPropertyEx<PositionInfo>("Positions");
            m_Model->GetPositions(m_managedPositions);
            positions = m_managedPositions;

            return positions != null;
        }

        public virtual bool GetOrders(out CollectionPropertyEx<Order> orders)
        {
            // Built fresh on each call, as in GetPositions, so each caller gets the collection the
            // model filled at that moment.
            m_managedOrders = new CollectionPropertyEx<Order>("Orders");
            m_Model->GetOrders(m_managedOrders);
            orders = m_managedOrders;

            return orders != null;
        }

        public virtual bool GetDurations(out CollectionProperty<SimpleClassProperty<string>> Durations, AssetType assetType)
        {
            // The cached field is passed by reference on every call, so whatever the model leaves
            // in it, new or reused, becomes both the cached and the returned collection. Durations
            // is assigned inside the comparison, which also satisfies the out parameter.
            m_Model->GetDurations(ref m_managedDurations, assetType);

            return (Durations = m_managedDurations) != null;
        }

        public virtual bool GetOrderTypes(out CollectionProperty<SimpleClassProperty<string>> OrderTypes)
        {
            // The model is asked only while the field is null; once it holds a list, that list is
            // returned without a native call.
            if (m_managedOrderTypes == null)
                m_Model->GetOrderTypes(ref m_managedOrderTypes);
            return (OrderTypes = m_managedOrderTypes) != null;
        }

        public virtual bool GetOrderActions(out CollectionProperty<SimpleClassProperty<string>> OrderActions)
        {
            if (m_managedOrderActions == null)
                m_Model->GetOrderActions(ref m_managedOrderActions);
            return (OrderActions = m_managedOrderActions) != null;
        }

        public virtual bool GetPreferences(out Preferences prefs, AssetType assetType)
        {
            return m_Model->GetPreferences(out prefs, assetType);
        }

        public virtual bool GetRoutes(out CollectionProperty<SimpleClassProperty<string>> Routes, AssetType assetType)
        {
            m_Model->GetRoutes(ref m_managedRoutes, assetType);

            return (Routes = m_managedRoutes) != null;
        }

        public virtual void CancelOrderForSymbol(bool showConfirm)
        {
            // The null check turns the call into a no-op after the model has been released, for
            // example a cancel issued after Dispose.
            if (m_Model != null)
                m_Model->CancelOrderForSymbol(showConfirm);
        }

        public virtual void DisablePLUpdates(bool bDisable)
        {
            if (m_Model != null)
                m_Model->DisablePLUpdates(bDisable);
        }

        public virtual void CancelOrder(string orderID)
        {
            if (m_Model != null)
                m_Model->CancelOrder(orderID);
        }

        public virtual void CancelAllSymbolOrder(string symbol, bool bIncludeGTC, bool showConfirm)
        {
            if (m_Model != null)
                m_Model->CancelAllSymbolOrder(symbol, bIncludeGTC, showConfirm);
        }

        public virtual void CancelAllOrders(string symbol, string account, string fundSource, string taxationMethod, bool includeGTCOrders, bool showConfirm)
        {
            if (m_Model != null)
                m_Model->CancelAllOrders(symbol, account, fundSource, taxationMethod, includeGTCOrders, showConfirm);
        }

        public virtual SimpleValueProperty<int> GetCancelActionStatus()
        {
            // Created once and handed to the model, so the model and every caller share one
            // property object and bindings made to it stay attached to the same instance.
            if (m_cancelAction == null)
            {
                m_cancelAction = new SimpleValueProperty<int>("CancelAction");
                m_Model->GetCancelActionStatus(m_cancelAction);
            }
            return m_cancelAction;
        }

        public virtual SimpleClassProperty<string>  LastMessage()
        {
            if(m_LastMessage == null)
            {
                m_LastMessage = new SimpleClassProperty<string>("LastMessage");
                m_Model->LastMessage(m_LastMessage);
            }

            return m_LastMessage;
        }

        public virtual SimpleClassProperty<LogOnInfo> GetLogonInfo()
        {
            if (m_LogOnInfo == null)
            {
                m_LogOnInfo = new SimpleClassProperty<LogOnInfo>("LogOnInfo");
                // The property is given a value before the model sees it, so it never reaches the
                // model holding null.
                m_LogOnInfo.Value = new LogOnInfo();
                m_Model->GetLogonInfo(m_LogOnInfo);
            }

            return m_LogOnInfo;
        }

        public virtual SimpleValueProperty<int> ConnectionState()
        {
            if(m_ConnectionState == null)
            {
                m_ConnectionState = new SimpleValueProperty<int>("ConnectionState");
                m_Model->ConnectionState(m_ConnectionState);
            }

            return m_ConnectionState;
        }

        public virtual bool ClosePosition(out string strError)
        {
            // Without a model the method reports failure with a null error string rather than an
            // empty one.
            if (m_Model != null)
                return m_Model->ClosePosition(out strError);

            strError = null;
            return false;
        }

        public virtual SimpleValueProperty<int> GetClosePositionActionStatus()
        {
            if (m_closePositionAction == null)
            {
                m_closePositionAction = new SimpleValueProperty<int>("ClosePositionAction");
                m_Model->GetClosePositionActionStatus(m_closePositionAction);
            }
            return m_closePositionAction;
        }

        public virtual void NeedUpdateForOptionChain(bool set)
        {
            m_Model->NeedUpdateForOptionChain(set);
        }

        public virtual bool IsOrderForNextSession()
        {
            return m_Model->IsOrderForNextSession();
        }

        public virtual bool CanReplaceOrder(string orderId)
        {
            return m_Model->CanReplaceOrder(orderId);
        }

        public virtual bool ReplaceOrder(Order order)
        {
            return m_Model->ReplaceOrder(order);
        }

        public virtual bool IsMarketOpen(string symbol)
        {
            return m_Model->IsMarketOpen(symbol);
        }

        public virtual bool GetOrderSymbolInfo(string orderId, ref double minMove, ref short basecode, ref double last)
        {
            return m_Model->GetOrderSymbolInfo(orderId, ref minMove, ref basecode, ref last);
        }

        public virtual string GetOrderString(string orderId)
        {
            return m_Model->GetOrderString(orderId);
        }

        public virtual void StartLookup(string symbol)
        {
            m_Model->StartLookup(symbol);
        }

        public virtual void AddToMRU(string symbol)
        {
            m_Model->AddToMRU(symbol);
        }

        #endregion

        #region IOXDataModelEvents implementation

        public virtual void FireReset()
        {
            // Copying the event into a local first means a handler removed between the null check
            // and the call cannot cause a null invocation. A reset passes null as its event
            // argument.
            OnReset handler = Reset;
            if (handler != null)
                handler(this, null);
        }

        public virtual void ShowAliasChanged(bool show)
        {
            OnShowAliasChanged handler = AliasChanged;
            if (handler != null)
                handler(this, show);
        }

        public virtual void EnableLotSelectionList(bool bEnable)
        {
            // This only stores the flag; unlike the sell and buy methods it raises no event, so
            // callers learn of the change only by calling IsLotSelectionListEnabled.
            m_EnableLotSelectionMethod = bEnable;
        }

        public virtual void EnableSellButton(bool bEnable)
        {
            // The flag is stored before the event fires, so a handler that calls
            // IsSellButtonEnabled sees the new value.
            m_EnableSellButton = bEnable;
            OnSellStatusChanged handler = SellStatusChanged;
            if (handler != null)
                handler(this, bEnable);
        }

        public virtual void EnableBuyButton(bool bEnable)
        {
            m_EnableBuyButton = bEnable;
            OnBuyStatusChanged handler = BuyStatusChanged;
            if (handler != null)
                handler(this, bEnable);
        }

        public virtual event OnReset Reset;

        public virtual event OnShowAliasChanged AliasChanged;

        public virtual event OnSellStatusChanged SellStatusChanged;

        public virtual event OnBuyStatusChanged BuyStatusChanged;

        #endregion


        #region IManaged constructor, initialization and Un-Init methods

        /// <summary>
        /// The parameterless constructor, which MEF uses, builds an in-process model.
        /// </summary>
        public OrderDataModel()
        {
            InitObject(true);
        }

        public OrderDataModel(bool bInproc)
        {
            InitObject(bInproc);
        }

        public virtual void InitOrder(out Order order)
        {
            // The order, its handlers and the 30-second timer are created once per model. Later
            // calls return the same Order until InitObject or UnInitObject clears the field.
            if (m_managedOrder == null)
            {
                // create managed order object
                m_managedOrder = new Order();

                // Init the properties and classes shared with Domain - C++ side 
                m_Model->InitOrder(m_managedOrder);

                // get order events for application logic layer
                m_managedOrder.PropertyChanged += this.OnPropertyChanged;
                // MarketData edits go through the same handler, which tells the two sources apart
                // by sender type.
                m_managedOrder.MarketData.PropertyChanged += this.OnPropertyChanged;

                // Each tick calls the model's DispatchTimerTick. Because this is a
                // DispatcherTimer, ticks run on the dispatcher thread that created it.
                m_TimerObject = new DispatcherTimer();
                m_TimerObject.Interval = TimeSpan.FromSeconds(30);
                m_TimerObject.Tick+= this.OnDispatchTimerTick;
                m_TimerObject.Start();

            }

            order = m_managedOrder;
        }

        public unsafe void InitObject(bool bInproc)
        {
            // The memory is sized to the struct, and the new model is built in place through the
            // pointer with this object passed to its constructor.
            MixModeModel* pModel = (MixModeModel*)Marshal.AllocHGlobal(sizeof(MixModeModel));
            try
            {
                *pModel = new MixModeModel(bInproc, this);
            }
            catch
            {
                // If the constructor fails, only the new block is freed and the exception is
                // rethrown; the existing model and all cached fields stay as they were.
                Marshal.FreeHGlobal((IntPtr)pModel);
                throw;
            }
            // Assigned only after construction succeeded. A previous model is released first (timer
            // stopped, order handlers detached) and the fields below are cleared afterwards, so
            // calling this again discards any cached collections and the order.
            UnInitObject();
            m_Model = pModel;

            // set all managed properties to NULL
            m_managedOrder = null;
            m_managedDurations = null;
            m_managedAccounts = null;
            m_managedRoutes = null;
            m_cancelAction = null;
            m_LastMessage = null;
            m_LogOnInfo = null;
            m_ConnectionState = null;
            m_closePositionAction = null;
            // The timer was already stopped by UnInitObject; clearing the reference lets InitOrder
            // create a new one for the next order.
            m_TimerObject = null;
            m_managedPositions = null;
            m_managedOrders = null;
            // The flags return to enabled until the new model reports otherwise.
            m_EnableLotSelectionMethod = true;
            m_EnableSellButton = true;
            m_EnableBuyButton = true;
        }

        public unsafe void OnPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            // Types are compared exactly, so a subclass of Order, MarketData or OrderLeg matches
            // no branch and its change is ignored. For OrderLeg the sender itself is passed on, so
            // the model is told which leg changed.
            if (sender.GetType() == typeof(Order))
                m_Model->OrderPropertyChanged(args.PropertyName);
            else if (sender.GetType() == typeof(MarketData))
                m_Model->MarketDataPropertyChanged(args.PropertyName);
            else if (sender.GetType() == typeof(OrderLeg))
                m_Model->OrderLegPropertyChanged((OrderLeg)sender,  args.PropertyName);
        }

        private unsafe void OnDispatchTimerTick(object sender, EventArgs e)
        {
            // The null check makes a tick that arrives after release a no-op.
            if (m_Model != null)
                m_Model->DispatchTimerTick();
        }

        private void UnInitObject()
        {
            // The order of steps matters. The timer stops before the native memory is freed, the
            // model cancels its quotes and positions and uninitialises itself while it is still
            // valid, and only then is the block freed and the pointer cleared. A second call finds
            // m_Model null and does nothing, and order handlers are detached only when a model
            // existed.
            if (m_Model != null)
            {
                if (m_TimerObject != null)
                    m_TimerObject.Stop();

                m_Model->CancelQuotesAndPositions();
                m_Model->UnInitObject();
                Marshal.FreeHGlobal((IntPtr)m_Model);
                m_Model = null;

                if (m_managedOrder != null)
                {
                    m_managedOrder.PropertyChanged -= this.OnPropertyChanged;
                    m_managedOrder.MarketData.PropertyChanged -= this.OnPropertyChanged;
                    m_managedOrder = null;
                }
            }
        }

        #endregion

        #region IDisposable Members

        protected virtual void Dispose(bool disposing)
        {
            // With disposing false nothing is released; the native block is freed only through
            // Dispose() or a repeated InitObject.
            if (disposing)
            {
                UnInitObject();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion

    }
}
