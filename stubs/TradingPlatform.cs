// Stand-in for the trading platform that hosts the order bar: the engines behind IORWPlatformPtr,
// ICustomerPtr and IOrderExeMgrPtr, over one in-process platform that the example and the tests
// fill through TradingPlatform's public members. It keeps what it is sent and answers from what
// it holds, and calls the model back through the module's own handlers. It has no dialogs: confirm
// flags are taken and not shown.
using System;
using System.Collections.Generic;
using System.Linq;
using QuadaRo.Domain.OX;
using QuadaRo.Domain.OX.Managed;

public class PlatformAccount
{
    public string Name, Alias, BrokerID;
    public AssetType AssetType;
}

public class PlatformSymbol
{
    public string Symbol, Description, FullName, Exchange, SymbolRoot, BaseSymbol;
    public int ExchangeId, Category, BidSize, AskSize, OptionType, TradingSessionIndicator, PostMarketHoursOrder;
    public short Basecode = 109, BidDirection, AskDirection, CustomAttribute;
    public double Bid, Ask, Last, High, Low, Previous, NetChangePct, StrikePrice;
    public double MinMove = 1, PriceScale = 0.01, PointValue = 1, MinLot = 1, WinningFactor, LoosingFactor;
    public bool MarketOpen = true;
}

public class PlatformPosition
{
    public string Symbol, Account;
    public double Quantity, OpenPL;
}

public class PlatformOrder
{
    public string Id, ParentId, OcoId, Symbol, Account, FundSource, TaxationMethod, Duration, Route;
    public string Status = "Open";
    public char Action, OpenClose;
    public OrderType Type;
    public double Quantity;
    public double? LimitPrice, StopPrice;

    public PlatformOrder Copy()
    {
        return (PlatformOrder)MemberwiseClone();
    }
}

public static unsafe class TradingPlatform
{
    public static List<PlatformAccount> Accounts = new List<PlatformAccount>();
    public static Dictionary<string, PlatformSymbol> Symbols = new Dictionary<string, PlatformSymbol>();
    public static List<PlatformPosition> Positions = new List<PlatformPosition>();
    public static List<PlatformOrder> Orders = new List<PlatformOrder>();
    public static Dictionary<AssetType, List<string>> Durations = new Dictionary<AssetType, List<string>>();
    public static Dictionary<AssetType, List<string>> Routes = new Dictionary<AssetType, List<string>>();
    public static Dictionary<AssetType, Preferences> Preferences = new Dictionary<AssetType, Preferences>();
    public static Dictionary<string, List<string>> FundSources = new Dictionary<string, List<string>>();
    public static Dictionary<string, List<string>> TaxationMethods = new Dictionary<string, List<string>>();
    public static Dictionary<string, string> DefaultTaxationMethods = new Dictionary<string, string>();
    public static List<string> OrderTypes = new List<string>();
    public static List<string> LotSelectionMethods = new List<string>();
    public static List<string> MRU = new List<string>();
    public static string UserName, CustomerID;
    public static int ConnectionState;
    public static bool HasOrderExecution = true;
    public static bool STIBOrderAllowedAfterSessionClose;

    internal static readonly List<IntPtr> s_clients = new List<IntPtr>();
    internal static readonly Dictionary<IntPtr, string> s_subscriptions = new Dictionary<IntPtr, string>();
    internal static readonly HashSet<IntPtr> s_plDisabled = new HashSet<IntPtr>();
    private static readonly IORWPlatform* s_pPlatform = (IORWPlatform*)Module1.@new(1U);
    private static readonly ACCTMGRENGLib.ICustomer* s_pCustomer = (ACCTMGRENGLib.ICustomer*)Module1.@new(1U);
    private static readonly ACCTMGRENGLib.IOrderExeMgr* s_pOrderExeMgr = (ACCTMGRENGLib.IOrderExeMgr*)Module1.@new(1U);
    private static readonly IDispatch* s_pAccountList = (IDispatch*)Module1.@new((UInt32)sizeof(IDispatch));
    private static int s_nextOrderId;

    /// <summary>
    /// Empties the platform: no accounts, symbols, lists, orders or models, disconnected.
    /// </summary>
    public static void Reset()
    {
        Accounts.Clear();
        Symbols.Clear();
        Positions.Clear();
        Orders.Clear();
        Durations.Clear();
        Routes.Clear();
        Preferences.Clear();
        FundSources.Clear();
        TaxationMethods.Clear();
        DefaultTaxationMethods.Clear();
        OrderTypes.Clear();
        LotSelectionMethods.Clear();
        MRU.Clear();
        s_clients.Clear();
        s_subscriptions.Clear();
        s_plDisabled.Clear();
        UserName = CustomerID = null;
        ConnectionState = 0;
        HasOrderExecution = true;
        STIBOrderAllowedAfterSessionClose = false;
        s_nextOrderId = 0;
    }

    internal static void CreateEngines(out IORWPlatformPtr platform, out ICustomerPtr customer, out IOrderExeMgrPtr orderExeMgr)
    {
        platform.m_pInterface = s_pPlatform;
        customer.m_pInterface = s_pCustomer;
        orderExeMgr.m_pInterface = HasOrderExecution ? s_pOrderExeMgr : null;
    }

    public static void AddAccount(string name, string alias, AssetType assetType, string brokerId)
    {
        Accounts.Add(new PlatformAccount { Name = name, Alias = alias, AssetType = assetType, BrokerID = brokerId });
    }

    public static PlatformSymbol AddSymbol(string symbol, string description, string exchange)
    {
        return Symbols[symbol] = new PlatformSymbol { Symbol = symbol, Description = description, FullName = description, Exchange = exchange };
    }

    private static IEnumerable<IntPtr> Models()
    {
        return s_clients.Select(c => (IntPtr)((CCustomerInterface*)c)->m_pMixModeModel).ToList();
    }

    /// <summary>
    /// Pushes the symbol's quote and texts to every model subscribed to it.
    /// </summary>
    public static void Publish(string symbol)
    {
        foreach (KeyValuePair<IntPtr, string> subscription in s_subscriptions.ToList())
            if (subscription.Value == symbol)
                Push(((CCustomerInterface*)subscription.Key)->m_pMixModeModel, Symbols[symbol]);
    }

    internal static void Push(MixModeModel* m, PlatformSymbol s)
    {
        MixModeModelAll.SetCategory(m, s.Category);
        MixModeModelAll.SetExchange(m, s.ExchangeId);
        MixModeModelAll.SetBasecode(m, s.Basecode);
        MixModeModelAll.SetMinMove(m, s.MinMove);
        MixModeModelAll.SetPriceScale(m, s.PriceScale);
        MixModeModelAll.SetPointValue(m, s.PointValue);
        MixModeModelAll.SetBaseQuoteInfo(m, s.Bid);
        MixModeModelAll.SetAsk(m, s.Ask);
        MixModeModelAll.SetLast(m, s.Last);
        MixModeModelAll.SetDayHigh(m, s.High);
        MixModeModelAll.SetDayLow(m, s.Low);
        MixModeModelAll.SetPrevious(m, s.Previous);
        MixModeModelAll.SetBidSize(m, s.BidSize);
        MixModeModelAll.SetAskSize(m, s.AskSize);
        MixModeModelAll.SetBidDirection(m, s.BidDirection);
        MixModeModelAll.SetAskDirection(m, s.AskDirection);
        MixModeModelAll.SetSymbolRoot(m, s.SymbolRoot);
        MixModeModelAll.SetBaseSymbol(m, s.BaseSymbol);
        MixModeModelAll.SetOptionType(m, s.OptionType);
        MixModeModelAll.SetStrikePrice(m, s.StrikePrice);
        MixModeModelAll.SetNetChangePct(m, s.NetChangePct);
        MixModeModelAll.SetSymbolDesc(m, s.Description);
        MixModeModelAll.SetSymbolFullname(m, s.FullName);
        MixModeModelAll.SetWinningFactor(m, s.WinningFactor);
        MixModeModelAll.SetLoosingFactor(m, s.LoosingFactor);
        MixModeModelAll.SetMinLot(m, s.MinLot);
        MixModeModelAll.SetCustomSymbolAttribute(m, s.CustomAttribute);
        MixModeModelAll.setTradingSessionIndicatorMixMode(m, s.TradingSessionIndicator);
        MixModeModelAll.SetPostMarketHoursOrder(m, s.PostMarketHoursOrder);
    }

    /// <summary>
    /// 1 and 2 are connected states, anything else is not.
    /// </summary>
    public static void Connect(int state)
    {
        ConnectionState = state;
        foreach (IntPtr c in s_clients.ToList())
            fixed (char* id = "FDCN")
                Module1.CCustomerInterface_HandleFDCNChange((CCustomerInterface*)c, id, state, 0);
    }

    public static void Warn(string message)
    {
        foreach (IntPtr m in Models())
            fixed (char* text = message)
                Module1.SetLegacyWarningMessage((MixModeModel*)m, text);
    }

    public static void LinkSymbolAccount(string symbol, string account)
    {
        foreach (IntPtr c in s_clients.ToList())
            fixed (char* s = symbol)
            fixed (char* a = account)
                Module1.CCustomerInterface_HandleSymbolAccountChange((CCustomerInterface*)c, s, a, null, 0U, 1U);
    }

    public static void LoadAccountList()
    {
        foreach (IntPtr c in s_clients.ToList())
            Module1.CAccountsInterface_LoadAccountCombo(((CCustomerInterface*)c)->m_pAccountsInterface, s_pAccountList, 0);
    }

    public static void ShowAlias(bool show)
    {
        foreach (IntPtr c in s_clients.ToList())
            Module1.CAccountsInterface_SetShowAlias(((CCustomerInterface*)c)->m_pAccountsInterface, show ? 1 : 0);
    }

    public static void SelectCustomer(string customerId)
    {
        CustomerID = customerId;
        foreach (IntPtr c in s_clients.ToList())
            Module1.CAccountsInterface_DoSelectCustomerCommand(((CCustomerInterface*)c)->m_pAccountsInterface, null);
    }

    public static void AppendOSO(ACCTMGRENGLib.TSOEPrefsReasonEnum reason)
    {
        foreach (IntPtr c in s_clients.ToList())
            Module1.CCustomerInterface_HandleAppendOSO((CCustomerInterface*)c, reason);
    }

    /// <summary>
    /// Sets a position's open P/L and refreshes the positions of every model that takes updates.
    /// </summary>
    public static void SetPL(string symbol, string account, double openPL)
    {
        Positions.First(p => p.Symbol == symbol && p.Account == account).OpenPL = openPL;
        foreach (IntPtr c in s_clients.Where(c => !s_plDisabled.Contains(c)).ToList())
            MixModeModelAll.SetSortedPositions(((CCustomerInterface*)c)->m_pMixModeModel);
    }

    internal static string NextOrderId()
    {
        return (++s_nextOrderId).ToString();
    }
}

internal unsafe struct IORWPlatform
{
    /// <summary>
    /// The platform calls the interface's handlers from now on and sends it the connection state.
    /// </summary>
    internal void Advise(CCustomerInterface* pCustomer)
    {
        TradingPlatform.s_clients.Add((IntPtr)pCustomer);
        fixed (char* id = "FDCN")
            Module1.CCustomerInterface_HandleFDCNChange(pCustomer, id, TradingPlatform.ConnectionState, 1);
    }

    internal void Unadvise(CCustomerInterface* pCustomer)
    {
        TradingPlatform.s_clients.Remove((IntPtr)pCustomer);
        TradingPlatform.s_subscriptions.Remove((IntPtr)pCustomer);
        TradingPlatform.s_plDisabled.Remove((IntPtr)pCustomer);
    }

    /// <summary>
    /// One symbol a client; its current quote is pushed at once.
    /// </summary>
    internal void Subscribe(CCustomerInterface* pCustomer, string symbol)
    {
        TradingPlatform.s_subscriptions[(IntPtr)pCustomer] = symbol;
        PlatformSymbol s = GetSymbol(symbol);
        if (s != null)
            TradingPlatform.Push(pCustomer->m_pMixModeModel, s);
    }

    internal PlatformSymbol GetSymbol(string symbol)
    {
        PlatformSymbol s;
        TradingPlatform.Symbols.TryGetValue(symbol ?? "", out s);
        return s;
    }

    internal void DisablePLUpdates(CCustomerInterface* pCustomer, bool bDisable)
    {
        if (bDisable)
            TradingPlatform.s_plDisabled.Add((IntPtr)pCustomer);
        else
            TradingPlatform.s_plDisabled.Remove((IntPtr)pCustomer);
    }

    internal void AddToMRU(string symbol)
    {
        TradingPlatform.MRU.Remove(symbol);
        TradingPlatform.MRU.Insert(0, symbol);
    }

    /// <summary>
    /// Answers with the symbols that start with text, most recently used first, then by name.
    /// </summary>
    internal void LookupSymbols(SymbolAutoComplete.CWPFCallBackWrapper* wrapper, string text)
    {
        List<PlatformSymbol> found = TradingPlatform.Symbols.Values
            .Where(s => s.Symbol.StartsWith(text, StringComparison.OrdinalIgnoreCase))
            .OrderBy(s => (uint)TradingPlatform.MRU.IndexOf(s.Symbol)).ThenBy(s => s.Symbol, StringComparer.Ordinal).ToList();
        std.SymbolDescVector vector;
        vector._Myfirst = (std.SymbolDesc*)Module1.@new((UInt32)(found.Count * sizeof(std.SymbolDesc)));
        vector._Mylast = vector._Myend = vector._Myfirst + found.Count;
        for (int i = 0; i < found.Count; i++)
        {
            std.SymbolDesc* entry = vector._Myfirst + i;
            *entry = default(std.SymbolDesc);
            Assign(&entry->m_strSymbol, found[i].Symbol);
            Assign(&entry->m_strDescription, found[i].Description);
            Assign(&entry->m_strExchange, found[i].Exchange);
        }
        Module1.HandleSymbolListReceived(wrapper, &vector);
        for (std.SymbolDesc* entry = vector._Myfirst; entry < vector._Mylast; entry++)
        {
            Module1.DestroyString((ATL.CStringT*)&entry->m_strSymbol);
            Module1.DestroyString((ATL.CStringT*)&entry->m_strDescription);
            Module1.DestroyString((ATL.CStringT*)&entry->m_strExchange);
        }
        Module1.delete(vector._Myfirst);
    }

    private static void Assign(CTSString* target, string value)
    {
        fixed (char* chars = value ?? "")
            Module1.AssignString((ATL.CStringT*)target, chars);
    }
}

internal unsafe struct IORWPlatformPtr
{
    internal IORWPlatform* m_pInterface;
}

internal unsafe struct ICustomerPtr
{
    internal ACCTMGRENGLib.ICustomer* m_pInterface;
}

internal unsafe struct IOrderExeMgrPtr
{
    internal ACCTMGRENGLib.IOrderExeMgr* m_pInterface;
}

namespace ACCTMGRENGLib
{
    public enum TSOEPrefsReasonEnum
    {
        TSOEPrefsReasonOSO,
        TSOEPrefsReasonBracket,
    }

    internal struct ICustomer
    {
        /// <summary>
        /// Unknown gives every account.
        /// </summary>
        internal IEnumerable<PlatformAccount> GetAccounts(AssetType assetType)
        {
            return TradingPlatform.Accounts.Where(a => assetType == AssetType.Unknown || a.AssetType == assetType);
        }

        internal IEnumerable<string> GetDurations(AssetType assetType)
        {
            return Find(TradingPlatform.Durations, assetType);
        }

        internal IEnumerable<string> GetRoutes(AssetType assetType)
        {
            return Find(TradingPlatform.Routes, assetType);
        }

        internal IEnumerable<string> GetOrderTypes()
        {
            return TradingPlatform.OrderTypes;
        }

        internal IEnumerable<string> GetLotSelectionMethods()
        {
            return TradingPlatform.LotSelectionMethods;
        }

        internal List<string> GetFundSources(string brokerId)
        {
            return Find(TradingPlatform.FundSources, brokerId ?? "");
        }

        internal List<string> GetTaxationMethods(string brokerId, out string current)
        {
            TradingPlatform.DefaultTaxationMethods.TryGetValue(brokerId ?? "", out current);
            return Find(TradingPlatform.TaxationMethods, brokerId ?? "");
        }

        private static List<string> Find<TKey>(Dictionary<TKey, List<string>> lists, TKey key)
        {
            List<string> list;
            return lists.TryGetValue(key, out list) ? list : new List<string>();
        }

        /// <summary>
        /// A copy of the asset type's preferences, or null when the platform has none.
        /// </summary>
        internal Preferences GetPreferences(AssetType assetType)
        {
            Preferences stored, copy = null;
            if (TradingPlatform.Preferences.TryGetValue(assetType, out stored))
                (copy = new Preferences()).SetValue(stored);
            return copy;
        }

        internal void SavePreferences(AssetType assetType, Preferences prefs)
        {
            Preferences copy = new Preferences();
            copy.SetValue(prefs);
            TradingPlatform.Preferences[assetType] = copy;
        }

        internal void GetLogonInfo(LogOnInfo info)
        {
            info.UserName.Value = TradingPlatform.UserName;
            info.CustomerID.Value = TradingPlatform.CustomerID;
        }

        internal IEnumerable<PlatformPosition> GetPositions()
        {
            return TradingPlatform.Positions.Where(p => p.Quantity != 0);
        }
    }

    internal unsafe struct IOrderExeMgr
    {
        /// <summary>
        /// Takes the order, its OSO children (parent link) and its OCO chain (OCO link to the order
        /// before it), or refuses them all with the reason.
        /// </summary>
        internal bool SendOrder(COrderBarProperties* pOBP, out string strError)
        {
            PlatformOrder root = MixModeModel.Target<PlatformOrder>(pOBP->m_hTicket);
            strError = "";
            if (!TradingPlatform.Accounts.Any(a => a.Name == root.Account))
                strError = "Unknown account " + root.Account;
            else if (!TradingPlatform.Symbols.ContainsKey(root.Symbol))
                strError = "Unknown symbol " + root.Symbol;
            if (strError.Length != 0)
                return false;
            Accept(pOBP, null, null);
            return true;
        }

        private static string Accept(COrderBarProperties* pOBP, string parentId, string ocoId)
        {
            PlatformOrder order = MixModeModel.Target<PlatformOrder>(pOBP->m_hTicket).Copy();
            order.Id = TradingPlatform.NextOrderId();
            order.ParentId = parentId;
            order.OcoId = ocoId;
            TradingPlatform.Orders.Add(order);
            foreach (IntPtr child in MixModeModel.Target<List<IntPtr>>(pOBP->m_hOrders))
                Accept((COrderBarProperties*)child, order.Id, null);
            foreach (IntPtr oco in MixModeModel.Target<List<IntPtr>>(pOBP->m_hOCO))
                Accept((COrderBarProperties*)oco, parentId, order.Id);
            return order.Id;
        }

        internal PlatformOrder Find(string orderId)
        {
            return TradingPlatform.Orders.FirstOrDefault(o => o.Id == orderId);
        }

        internal IEnumerable<PlatformOrder> GetOpenOrders()
        {
            return TradingPlatform.Orders.Where(o => o.Status == "Open");
        }

        internal void Cancel(string orderId)
        {
            PlatformOrder order = Find(orderId);
            if (order != null && order.Status == "Open")
                order.Status = "Cancelled";
        }

        /// <summary>
        /// Cancels the open orders of the symbol that match every other value given (null matches
        /// all); GTC orders stay unless bIncludeGTC.
        /// </summary>
        internal void CancelAll(string symbol, string account, string fundSource, string taxationMethod, bool bIncludeGTC, bool showConfirm)
        {
            foreach (PlatformOrder o in GetOpenOrders().ToList())
                if (o.Symbol == symbol && (account == null || o.Account == account) && (fundSource == null || o.FundSource == fundSource)
                    && (taxationMethod == null || o.TaxationMethod == taxationMethod) && (bIncludeGTC || o.Duration != "GTC"))
                    o.Status = "Cancelled";
        }

        internal bool Replace(string orderId, double quantity, double? limitPrice, double? stopPrice)
        {
            PlatformOrder order = Find(orderId);
            if (order == null || order.Status != "Open")
                return false;
            order.Quantity = quantity;
            order.LimitPrice = limitPrice ?? order.LimitPrice;
            order.StopPrice = stopPrice ?? order.StopPrice;
            return true;
        }

        /// <summary>
        /// Fills a market order for the opposite side of the whole position.
        /// </summary>
        internal bool ClosePosition(string symbol, string account, out string strError)
        {
            PlatformPosition position = TradingPlatform.Positions.FirstOrDefault(p => p.Symbol == symbol && p.Account == account && p.Quantity != 0);
            strError = position == null ? "No position in " + symbol + " for " + account : "";
            if (position == null)
                return false;
            TradingPlatform.Orders.Add(new PlatformOrder
            {
                Id = TradingPlatform.NextOrderId(), Symbol = symbol, Account = account, Type = OrderType.Market, Status = "Filled",
                Action = position.Quantity > 0 ? 'S' : 'B', OpenClose = 'C', Quantity = Math.Abs(position.Quantity),
            });
            position.Quantity = 0;
            return true;
        }
    }
}

internal partial class Module1
{
    /// <summary>
    /// The platform's setting: may STIB orders be placed after the session closes.
    /// </summary>
    internal static Boolean IsSTIBOrderAllowedAfterSessionCloseOn()
    {
        return TradingPlatform.STIBOrderAllowedAfterSessionClose;
    }
}
