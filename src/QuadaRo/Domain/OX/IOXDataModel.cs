/*
 * Declares the order-entry data model: order creation, validation, sending, replacing, cancelling
 * and closing positions, plus lookups of accounts, symbols, durations, routes, preferences and
 * connection state. Most queries return a bool marshaled as one byte and hand their data back
 * through out parameters, often as collections wrapped in property types.
 */
using System.Runtime.InteropServices;

using QuadaRo.Domain.OX.Managed;

namespace QuadaRo.Domain.OX
{    
    public interface IOXDataModel
    {        
        /// <summary>
        /// The order comes back only through the out parameter, so implementations must assign it
        /// before returning.
        /// </summary>
        void InitOrder(out Order order);

        /// <summary>
        /// Reports the outcome as a one-byte bool and passes text back through the out string,
        /// which must be assigned on every return path.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        bool ValidateUserSettings(out string strError);

        [return: MarshalAs(UnmanagedType.U1)]
        bool SendOrder(out string strError);

        void CancelOrder(string orderID);

        void CancelAllSymbolOrder(string symbol, [MarshalAs(UnmanagedType.U1)] bool bIncludeGTC, [MarshalAs(UnmanagedType.U1)] bool showConfirm);

        /// <summary>
        /// Unlike CancelAllSymbolOrder, this also takes account, fund source and taxation method
        /// strings alongside the symbol.
        /// </summary>
        void CancelAllOrders(string symbol, string account, string fundSource, string taxationMethod, [MarshalAs(UnmanagedType.U1)] bool includeGTCOrders, [MarshalAs(UnmanagedType.U1)] bool showConfirm);
        
        [return: MarshalAs(UnmanagedType.U1)]
        bool PopulateOrderBar(out string strError);

        /// <summary>
        /// This overload and the next differ only in the AssetType argument, so they cannot both be
        /// given the same parameter list.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        bool GetAccounts(out CollectionProperty<SimpleClassProperty<string>> accounts, AssetType assetType);

        [return: MarshalAs(UnmanagedType.U1)]
        bool GetAccounts(out CollectionProperty<SimpleClassProperty<string>> Accounts);


        [return: MarshalAs(UnmanagedType.U1)]
        bool GetAccountsInfo(out CollectionProperty<SimpleClassProperty<AccountInfo>> accountsInfo, AssetType assetType);

        [return: MarshalAs(UnmanagedType.U1)]
        bool GetSymbolsInfo(out CollectionProperty<SimpleClassProperty<SymbolInfo>> symbolsInfo);

        [return: MarshalAs(UnmanagedType.U1)]
        bool GetDurations(out CollectionProperty<SimpleClassProperty<string>> Durations, AssetType assetType);
        
        [return: MarshalAs(UnmanagedType.U1)]
        bool GetRoutes(out CollectionProperty<SimpleClassProperty<string>> Routes, AssetType assetType);

        [return: MarshalAs(UnmanagedType.U1)]
        bool GetPreferences(out Preferences prefs, AssetType assetType);

        [return: MarshalAs(UnmanagedType.U1)]
        bool GetOrderTypes(out CollectionProperty<SimpleClassProperty<string>> OrderTypes);

        [return: MarshalAs(UnmanagedType.U1)]
        bool GetOrderActions(out CollectionProperty<SimpleClassProperty<string>> OrderActions);

        void CancelOrderForSymbol([MarshalAs(UnmanagedType.U1)] bool showConfirm);

        void DisablePLUpdates([MarshalAs(UnmanagedType.U1)] bool bDisable);

        /// <summary>
        /// Returns a status wrapped in SimpleValueProperty rather than a bare int;
        /// GetClosePositionActionStatus and ConnectionState follow the same pattern.
        /// </summary>
        SimpleValueProperty<int> GetCancelActionStatus();

        [return: MarshalAs(UnmanagedType.U1)]
        bool ClosePosition(out string strError);

        SimpleValueProperty<int> GetClosePositionActionStatus();
        
        /// <summary>
        /// Positions and orders use CollectionPropertyEx of the item type directly, not the
        /// SimpleClassProperty wrapping used by other lookups.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        bool GetPositions(out CollectionPropertyEx<PositionInfo> positions);

        [return: MarshalAs(UnmanagedType.U1)]
        bool GetOrders(out CollectionPropertyEx<Order> orders);

        void NeedUpdateForOptionChain([MarshalAs(UnmanagedType.U1)] bool Set);

        [return: MarshalAs(UnmanagedType.U1)]
        bool IsOrderForNextSession(); 

        SimpleClassProperty<string> LastMessage(); 

        [return: MarshalAs(UnmanagedType.U1)]
        bool CanReplaceOrder(string orderId); 

        SimpleClassProperty<LogOnInfo> GetLogonInfo();

        [return: MarshalAs(UnmanagedType.U1)]
        bool ReplaceOrder(Order order);
        
        [return: MarshalAs(UnmanagedType.U1)]
        bool IsMarketOpen(string symbol);
        
        /// <summary>
        /// Because the three values are ref rather than out, callers must initialize them before
        /// the call, and the implementation may read or overwrite them.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        bool GetOrderSymbolInfo(string orderId, ref double minMove, ref short basecode, ref double last);

        SimpleValueProperty<int> ConnectionState();

        [return: MarshalAs(UnmanagedType.U1)]
        bool GetLotSelectionMethods(out CollectionProperty<SimpleClassProperty<string>> methods);
        
        /// <summary>
        /// The current fund source is marshaled in both directions, so callers pass a value in and
        /// may receive a changed one back.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        bool GetFundSources(out CollectionProperty<SimpleClassProperty<string>> sources, string BrokerID, [In, Out] ref string currentFundSource);
        
        /// <summary>
        /// Here the current taxation method is out only, so no starting value is sent in, unlike
        /// the fund source above.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        bool GetTaxationMethods(out CollectionProperty<SimpleClassProperty<string>> taxationMethods, string BrokerID, out string currentTaxationMethod);
                
        [return: MarshalAs(UnmanagedType.U1)]
        bool IsLotSelectionListEnabled();

        [return: MarshalAs(UnmanagedType.U1)]
        bool IsSellButtonEnabled();
                
        [return: MarshalAs(UnmanagedType.U1)]
        bool IsBuyButtonEnabled();
        
        /// <summary>
        /// The same signature is on IBridgeManaged, so a class implementing both can satisfy both
        /// with one public method.
        /// </summary>
        void EnableLotSelectionList([MarshalAs(UnmanagedType.U1)]bool bEnable);

        double GetQuantityIncrement(string symbol);

        void StartLookup(string symbol);

        void AddToMRU(string matchSymbol);
    }
}
