/*
 * Module1 keeps the module's shared state and the static helpers that MixModeModel calls with
 * pointers to native structs. Start runs once for the process, and OnModuleExit undoes it;
 * GetStrRes reads an embedded id-to-text table into a cache on its first call. A
 * COrderBarProperties is a tree of orders. Its ticket, its OSO children and its OCO orders are
 * managed objects reached through GCHandles made by MixModeModel.Handle, and each node owns its
 * children. It must be built by CreateOrderInfo or COrderBarProperties_ctor and released by
 * DeleteOrderBarProperties. The holder structs each keep one GCHandle to a bound property, and
 * SetHandle frees the old handle before binding a new one.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using CrtImplementationDetails;
using QuadaRo.Domain.OX;
using QuadaRo.Domain.OX.Managed;

internal partial class Module1
{
  /// <summary>
  /// Filled from the string table by the Initialize_ methods when the module starts.
  /// </summary>
  internal static String ArialFontName, ArialFontNameScaled120, IdentifierString,
    OrderTypeDescriptionLimit, OrderTypeDescriptionMarket, StringResource108,
    VarAsksPlaceOrderAtAsk, VarAsksPlaceOrderAtBid, VarAsksPlaceOrderAtLast,
    VarAsksPlaceOrderAtLimit, VarAsksPlaceOrderAtMarket, VarAsksPlaceOrderAtStop,
    VarAsksPlaceOrderAtStopLimit, VarConfLimitOrder, VarConfLimitStopOrder, VarConfMarketOrder,
    VarConfOCOOrder, VarConfStopLimitOrder, VarConfStopOrder, VarConfirmOrder,
    VarOptionConfLimitOrder, VarOptionConfMarketOrder, VarOptionConfOCOOrder,
    VarOptionConfStopLimitOrder, VarOptionPerQuantity, VarOptionPlaceOrderAtAsk,
    VarOptionPlaceOrderAtBid, VarOptionPlaceOrderAtLast, VarOptionPlaceOrderAtLimit,
    VarOptionPlaceOrderAtMarket, VarOptionPlaceOrderAtStop, VarOptionPlaceOrderAtStopLimit,
    VarOptionQuantity, VarOptionQuantityTitle, VarOptionRoute, VarOptionSendLimit, VarPerQuantity,
    VarPrefixPreferences, VarQuantityWithMultiplier, VarSharesPrefix, VersionNumberString;
  internal static String u_ArialFontName, u_ArialFontNameScaled120, u_IdentifierString,
    u_OrderTypeDescriptionLimit, u_OrderTypeDescriptionMarket, u_StringResource108,
    u_VarAsksPlaceOrderAtAsk, u_VarAsksPlaceOrderAtBid, u_VarAsksPlaceOrderAtLast,
    u_VarAsksPlaceOrderAtLimit, u_VarAsksPlaceOrderAtMarket, u_VarAsksPlaceOrderAtStop,
    u_VarAsksPlaceOrderAtStopLimit, u_VarConfLimitOrder, u_VarConfMarketOrder, u_VarConfOCOOrder,
    u_VarConfStopLimitOrder, u_VarConfStopOrder, u_VarConfirmOrder, u_VarOptionConfLimitOrder,
    u_VarOptionConfMarketOrder, u_VarOptionConfOCOOrder, u_VarOptionConfStopLimitOrder,
    u_VarOptionPerQuantity, u_VarOptionPlaceOrderAtAsk, u_VarOptionPlaceOrderAtBid,
    u_VarOptionPlaceOrderAtLast, u_VarOptionPlaceOrderAtLimit, u_VarOptionPlaceOrderAtMarket,
    u_VarOptionPlaceOrderAtStop, u_VarOptionPlaceOrderAtStopLimit, u_VarOptionQuantity,
    u_VarOptionQuantityTitle, u_VarOptionRoute, u_VarOptionSendLimit, u_VarPerQuantity,
    u_VarPrefixPreferences, u_VarQuantityWithMultiplier, u_VarSharesPrefix, u_VersionNumberString;
  internal static String pt_ArialFontName, pt_ArialFontNameScaled120, pt_IdentifierString,
    pt_OrderTypeDescriptionLimit, pt_OrderTypeDescriptionMarket, pt_StringResource108,
    pt_VarAsksPlaceOrderAtAsk, pt_VarAsksPlaceOrderAtBid, pt_VarAsksPlaceOrderAtLast,
    pt_VarAsksPlaceOrderAtLimit, pt_VarAsksPlaceOrderAtMarket, pt_VarAsksPlaceOrderAtStop,
    pt_VarAsksPlaceOrderAtStopLimit, pt_VarConfLimitOrder, pt_VarConfMarketOrder,
    pt_VarConfOCOOrder, pt_VarConfStopLimitOrder, pt_VarConfStopOrder, pt_VarConfirmOrder,
    pt_VarOptionConfLimitOrder, pt_VarOptionConfMarketOrder, pt_VarOptionConfOCOOrder,
    pt_VarOptionConfStopLimitOrder, pt_VarOptionPerQuantity, pt_VarOptionPlaceOrderAtAsk,
    pt_VarOptionPlaceOrderAtBid, pt_VarOptionPlaceOrderAtLast, pt_VarOptionPlaceOrderAtLimit,
    pt_VarOptionPlaceOrderAtMarket, pt_VarOptionPlaceOrderAtStop,
    pt_VarOptionPlaceOrderAtStopLimit, pt_VarOptionQuantity, pt_VarOptionQuantityTitle,
    pt_VarOptionRoute, pt_VarOptionSendLimit, pt_VarPerQuantity, pt_VarPrefixPreferences,
    pt_VarQuantityWithMultiplier, pt_VarSharesPrefix, pt_VersionNumberString;
  internal static Int32 ResizeGripBarHeight, u_ResizeGripBarHeight, pt_ResizeGripBarHeight;

  /// <summary>
  /// Lazy cache of the string table. It stays null until the first GetStrRes call and goes back to
  /// null after OnModuleExit, so the next lookup reads the resource again.
  /// </summary>
  private static Dictionary<UInt32, String> s_strings;
  /// <summary>
  /// Set only after every initializer and RegisterModuleExit have succeeded. A failed start leaves
  /// it false (OnModuleExit clears it too), so a later Start tries again.
  /// </summary>
  private static Boolean s_bStarted;

  /// <summary>
  /// The module start, run once when the first model is built: every Initialize_ method, then the
  /// exit registration. A failure surfaces as ModuleLoadException with the cause inside, or as
  /// ModuleLoadExceptionHandlerException when the cleanup after it fails too.
  /// </summary>
  internal static void Start()
  {
    // MixModeModel's constructor calls Start for every model, so every model after the first
    // returns here.
    if (s_bStarted)
      return;
    try
    {
      // GetMethods returns methods in no guaranteed order, so no Initialize_ method may depend on
      // another having run first. The ordinal prefix test is case-sensitive.
      foreach (MethodInfo method in typeof(Module1).GetMethods(BindingFlags.Static | BindingFlags.NonPublic))
        if (method.Name.StartsWith("Initialize_", StringComparison.Ordinal))
          method.Invoke(null, null);
      RegisterModuleExit();
      s_bStarted = true;
    }
    catch (Exception e)
    {
      // method.Invoke wraps an initializer's exception in TargetInvocationException, and
      // unwrapping makes the reported cause the initializer's own exception. An exception from
      // RegisterModuleExit arrives unwrapped and is used as it is.
      Exception cause = e is TargetInvocationException ? e.InnerException : e;
      const String message = "The C++ module failed to load during native initialization.\n";
      try
      {
        // Cleanup runs before the rethrow so that the cache and the started flag are reset. If the
        // cleanup throws as well, both exceptions travel together, and the message is prefixed
        // with ModuleLoadException.Nested.
        OnModuleExit();
      }
      catch (Exception nested)
      {
        throw new ModuleLoadExceptionHandlerException(ModuleLoadException.Nested + message, cause, nested);
      }
      throw new ModuleLoadException(message, cause);
    }
  }

  internal static void OnModuleExit()
  {
    s_strings = null;
    s_bStarted = false;
  }

  /// <summary>
  /// Reads the string table, QuadaRo.Domain.OX.Strings.txt (one "id=text" a line); an id that it
  /// lacks is an error.
  /// </summary>
  internal static String GetStrRes(UInt32 id)
  {
    // Only lines whose '=' sits after at least one character are kept, and the text is everything
    // after the first '='. For example, "12=a=b" gives id 12 with text "a=b". A non-numeric id
    // throws from UInt32.Parse, and a repeated id throws from Dictionary.Add.
    if (s_strings == null)
    {
      Dictionary<UInt32, String> strings = new Dictionary<UInt32, String>();
      using (StreamReader reader = new StreamReader(typeof(Module1).Assembly.GetManifestResourceStream("QuadaRo.Domain.OX.Strings.txt")))
        for (String line = reader.ReadLine(); line != null; line = reader.ReadLine())
          if (line.IndexOf('=') > 0)
            strings.Add(UInt32.Parse(line.Substring(0, line.IndexOf('='))), line.Substring(line.IndexOf('=') + 1));
      // The cache is published only after the whole file has been read, so a read that fails
      // partway leaves s_strings null and the next call starts over.
      s_strings = strings;
    }
    String text;
    if (!s_strings.TryGetValue(id, out text))
      throw new KeyNotFoundException("No string resource " + id);
    return text;
  }

  internal static String GetStringResource(UInt32 id)
  {
    return GetStrRes(id);
  }

  internal static unsafe CCustomerInterface* CCustomerInterface_ctor(CCustomerInterface* pThis)
  {
    *pThis = default(CCustomerInterface);
    return pThis;
  }

  /// <summary>
  /// Only the string is released here. The model, accounts and host pointers are set to null
  /// without being freed; MixModeModel.UnInitObject deletes the accounts interface itself.
  /// </summary>
  internal static unsafe void CCustomerInterface_Shutdown(CCustomerInterface* pThis)
  {
    DestroyString((ATL.CStringT*)&pThis->m_strFDCNID);
    pThis->m_pMixModeModel = null;
    pThis->m_pAccountsInterface = null;
    pThis->m_pMixedModeHost = null;
    pThis->m_nMixedModeState = 0;
  }

  /// <summary>
  /// Loads mixed mode on the model's platform; without a model there is nothing to load.
  /// </summary>
  [return: MarshalAs(UnmanagedType.U1)]
  internal static unsafe Boolean CCustomerInterface_LoadMixedMode(CCustomerInterface* pThis)
  {
    MixModeModel* pModel = pThis->m_pMixModeModel;
    if (pModel == null)
      return false;
    // The host and the loaded state are recorded before the loaded handler runs with the model's
    // in-process flag.
    pThis->m_pMixedModeHost = GetOrwPlatform(&pModel->m_spPlatform);
    pThis->m_nMixedModeState = MixedModeStateLoaded;
    CCustomerInterface_HandleMixedModeLoaded(pThis, pModel->m_bInproc);
    return true;
  }

  internal static unsafe CAccountsInterface* CAccountsInterface_ctor(CAccountsInterface* pThis)
  {
    *pThis = default(CAccountsInterface);
    return pThis;
  }

  internal static unsafe COrderBarProperties* COrderBarProperties_ctor(COrderBarProperties* pThis, Int32 nFlags)
  {
    // Each part gets its own GCHandle, so every constructed struct must be released through
    // DeleteOrderBarProperties. That call frees all three handles. The nFlags value is not stored.
    pThis->m_hTicket = MixModeModel.Handle(new PlatformOrder());
    pThis->m_hOrders = MixModeModel.Handle(new List<IntPtr>());
    pThis->m_hOCO = MixModeModel.Handle(new List<IntPtr>());
    return pThis;
  }

  internal static unsafe void DeleteOrderBarProperties(COrderBarProperties* pThis)
  {
    // The struct is reset before its handles are freed because Orders and OCO read through
    // m_hOrders and m_hOCO. After delete the pointer is invalid.
    ResetOrderBarProperties(pThis);
    MixModeModel.Free(ref pThis->m_hTicket);
    MixModeModel.Free(ref pThis->m_hOrders);
    MixModeModel.Free(ref pThis->m_hOCO);
    delete(pThis);
  }

  internal static unsafe void ResetOrderBarProperties(COrderBarProperties* pThis)
  {
    // The first child is removed again and again until none is left. Because removing a child
    // deletes it, and deleting resets it, the whole OSO subtree below is freed. The node then gets
    // a fresh ticket and can be reused.
    while (HasOrders(pThis))
      RemoveOrder(pThis, GetOrderAt(pThis, 0U));
    Clear(pThis);
    MixModeModel.SetHandle(ref pThis->m_hTicket, new PlatformOrder());
  }

  private static unsafe List<IntPtr> Orders(COrderBarProperties* pThis)
  {
    return MixModeModel.Target<List<IntPtr>>(pThis->m_hOrders);
  }

  private static unsafe List<IntPtr> OCO(COrderBarProperties* pThis)
  {
    return MixModeModel.Target<List<IntPtr>>(pThis->m_hOCO);
  }

  [return: MarshalAs(UnmanagedType.U1)]
  internal static unsafe Boolean HasOrders(COrderBarProperties* pThis)
  {
    return Orders(pThis).Count != 0;
  }

  internal static unsafe COrderBarProperties* GetOrderAt(COrderBarProperties* pThis, UInt32 index)
  {
    // An index outside 0 to Count-1 throws ArgumentOutOfRangeException from the list.
    return (COrderBarProperties*)Orders(pThis)[(Int32)index];
  }

  internal static unsafe void RemoveOrder(COrderBarProperties* pThis, COrderBarProperties* pOrder)
  {
    // List.Remove drops only the first matching pointer. The child is deleted afterwards, so
    // pOrder must not be used after this call.
    Orders(pThis).Remove((IntPtr)pOrder);
    DeleteOrderBarProperties(pOrder);
  }

  internal static unsafe Int32 GetUsed(COrderBarProperties* pThis)
  {
    // Counts the OCO orders, not the OSO children.
    return OCO(pThis).Count;
  }

  internal static unsafe void Clear(COrderBarProperties* pThis)
  {
    // The OCO orders are owned by this node, so each one is deleted before the list is emptied.
    foreach (IntPtr pOrder in OCO(pThis))
      DeleteOrderBarProperties((COrderBarProperties*)pOrder);
    OCO(pThis).Clear();
  }

  internal static unsafe COrderBarProperties* AddChildOrder(COrderBarProperties* pThis, COrderBarProperties* pChild)
  {
    // Adding hands ownership to the parent. The child is deleted when it is removed or when the
    // parent is reset or deleted. AddOCOOrder does the same for the OCO list.
    Orders(pThis).Add((IntPtr)pChild);
    return pChild;
  }

  internal static unsafe COrderBarProperties* AddOCOOrder(COrderBarProperties* pThis, COrderBarProperties* pOrder)
  {
    OCO(pThis).Add((IntPtr)pOrder);
    return pOrder;
  }

  internal static unsafe COrderBarProperties* CreateOrderInfo(MixModeModel* pThis, Order order)
  {
    // Raw memory the size of the struct is filled by the constructor, and then the ticket is
    // filled from the order. The caller owns the result.
    COrderBarProperties* pOBP = COrderBarProperties_ctor((COrderBarProperties*)@new((UInt32)sizeof(COrderBarProperties)), 0);
    FillOrderInfo(pThis, pOBP, order);
    return pOBP;
  }

  /// <summary>
  /// The order as the platform takes it: the action in market terms for the symbol's category,
  /// the account by name, and the prices snapped onto the tick grid when the quote gives one.
  /// </summary>
  internal static unsafe void FillOrderInfo(MixModeModel* pThis, COrderBarProperties* pOBP, Order order)
  {
    MarketData marketData = MixModeModelAll.Mix(pThis);
    PlatformOrder ticket = MixModeModel.Target<PlatformOrder>(pOBP->m_hTicket);
    ActionPropertiesToMarket(order.Action.Value, marketData.Category.Value, ref ticket.Action, ref ticket.OpenClose);
    ticket.Symbol = order.Symbol.Symbol.Value;
    // The bar works with account aliases. The platform gets the account name that is looked up
    // from the alias.
    ticket.Account = MixModeModelAll.GetAccountNameByAlias(pThis, order.Account.Value);
    ticket.Quantity = order.Quantity.Value;
    ticket.Type = order.Type.Value;
    ticket.Duration = order.Duration.Value;
    ticket.Route = order.Route.Value;
    ticket.FundSource = order.FundSource.Value;
    ticket.TaxationMethod = order.TaxationMethod.Value;
    // A price that is not set stays null on the ticket, so, for example, a limit order carries no
    // stop price.
    ticket.LimitPrice = SnapPrice(pThis, order.LimitPrice, marketData, order);
    ticket.StopPrice = SnapPrice(pThis, order.StopPrice, marketData, order);
  }

  private static unsafe Double? SnapPrice(MixModeModel* pThis, SimpleValueProperty<Double> price, MarketData marketData, Order order)
  {
    if (!price.HasValue)
      return null;
    // A zero PriceScale or MinMove means the quote gives no tick grid, so the price is passed on
    // unchanged.
    if (marketData.PriceScale.Value == 0 || marketData.MinMove.Value == 0)
      return price.Value;
    return MixModeModelAll.ReverseRoundPrice(pThis, price.Value, marketData.PriceScale.Value, marketData.MinMove.Value, order.Action.Value, order.Type.Value, false);
  }

  internal static String DescribeOrder(PlatformOrder order)
  {
    // InvariantCulture keeps '.' as the decimal mark for every value. Action and OpenClose are
    // joined with no space between them. A limit of 410.12 with no stop prints "... Limit @ 410.12
    // ..."; without a limit, the " @ " part is empty.
    return String.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}{1} {2} {3} {4}{5}{6} {7} {8}", order.Action, order.OpenClose,
      order.Quantity, order.Symbol, order.Type, order.LimitPrice.HasValue ? " @ " + order.LimitPrice.Value.ToString(System.Globalization.CultureInfo.InvariantCulture) : "",
      order.StopPrice.HasValue ? " stop " + order.StopPrice.Value.ToString(System.Globalization.CultureInfo.InvariantCulture) : "", order.Duration, order.Account);
  }

  private static unsafe void AppendOrderText(StringBuilder text, COrderBarProperties* pOBP, String indent)
  {
    // The walk is depth-first: the parent's line comes first, then each OSO child two spaces
    // deeper per level. OCO orders are not listed.
    text.AppendLine(indent + DescribeOrder(MixModeModel.Target<PlatformOrder>(pOBP->m_hTicket)));
    foreach (IntPtr pChild in Orders(pOBP))
      AppendOrderText(text, (COrderBarProperties*)pChild, indent + "  ");
  }

  /// <summary>
  /// Puts the bar's order and its OSO children, one line each, on the clipboard.
  /// </summary>
  internal static unsafe void AppendOSOToClipboard(MixModeModel* pThis, ACCTMGRENGLib.TSOEPrefsReasonEnum eReason)
  {
    Order order = MixModeModelAll.Symbol(pThis);
    // With no order the clipboard is left untouched.
    if (order == null)
      return;
    // The ticket is refilled from the current order first, so the copied text matches the bar's
    // latest edits.
    FillOrderInfo(pThis, pThis->m_pOrderBarProperties, order);
    UpdateOrderBarProperties(pThis, pThis->m_pOrderBarProperties, order);
    StringBuilder text = new StringBuilder();
    AppendOrderText(text, pThis->m_pOrderBarProperties, "");
    Clipboard.SetText(text.ToString());
  }

  internal static unsafe void RefreshOrderDetails(OrderInformationHolder* pThis, Order order)
  {
    // SetHandle frees the previous handle, so calling this again does not leave the old order
    // pinned.
    MixModeModel.SetHandle(ref pThis->m_hOrder, order);
  }

  internal static unsafe Order GetOrderInformation(OrderInformationHolder* pThis)
  {
    return MixModeModel.Target<Order>(pThis->m_hOrder);
  }

  internal static unsafe void Initialize(IntPropertyHolder* pThis, SimpleValueProperty<Int32> property)
  {
    MixModeModel.SetHandle(ref pThis->m_hProperty, property);
  }

  internal static unsafe void Initialize(StringPropertyHolder* pThis, SimpleClassProperty<String> property)
  {
    MixModeModel.SetHandle(ref pThis->m_hProperty, property);
  }

  internal static unsafe SimpleValueProperty<Int32> GetPropertyIfSet(IntPropertyHolder* pThis)
  {
    // Returns null while nothing is bound, because the handle is IntPtr.Zero. GetProperty returns
    // the same value.
    return MixModeModel.Target<SimpleValueProperty<Int32>>(pThis->m_hProperty);
  }

  internal static unsafe SimpleClassProperty<String> GetPropertyIfSet(StringPropertyHolder* pThis)
  {
    return MixModeModel.Target<SimpleClassProperty<String>>(pThis->m_hProperty);
  }

  internal static unsafe SimpleValueProperty<Int32> GetProperty(IntPropertyHolder* pThis)
  {
    return GetPropertyIfSet(pThis);
  }

  internal static unsafe SimpleClassProperty<String> GetProperty(StringPropertyHolder* pThis)
  {
    return GetPropertyIfSet(pThis);
  }

  /// <summary>
  /// Orders can be changed while the customer takes them and the bar has a symbol.
  /// </summary>
  [return: MarshalAs(UnmanagedType.U1)]
  internal static unsafe Boolean CanModifyOrder(MixModeModel* pThis)
  {
    Order order = MixModeModelAll.Symbol(pThis);
    // A null order or an empty symbol gives false even when orders can be forwarded.
    return CCustomerInterface_CanForwardToCustomer(pThis->m_pCustomer) && order != null && !String.IsNullOrEmpty(order.Symbol.Symbol.Value);
  }

  /// <summary>
  /// Subscribes the order's symbol; the platform pushes its quote into the order's market data.
  /// </summary>
  internal static unsafe void SetMarketData(MixModeModel* pThis, MarketData marketData)
  {
    Order order = MixModeModelAll.Symbol(pThis);
    // Needs a non-null order; the symbol to subscribe comes from the order.
    GetOrwPlatform(&pThis->m_spPlatform)->Subscribe(pThis->m_pCustomer, order.Symbol.Symbol.Value);
  }

  internal static unsafe void SetSymbolAccount(MixModeModel* pThis, char* lpszSymbol, char* lpszAccount, UInt32 global)
  {
    Order order = MixModeModelAll.Symbol(pThis);
    if (order == null)
      return;
    // new String(char*) copies up to the terminating NUL, so both native buffers must be
    // NUL-terminated.
    order.Account.Value = new String(lpszAccount);
    order.Symbol.Symbol.Value = new String(lpszSymbol);
  }

  /// <summary>
  /// Refreshes the bound connection and action states and pushes the button states: buy, sell and
  /// the lot-selection list are enabled while orders can be forwarded.
  /// </summary>
  internal static unsafe void UpdatePanel(MixModeModel* pThis)
  {
    // Read once, so all three controls get the same value.
    Boolean bCanForward = CCustomerInterface_CanForwardToCustomer(pThis->m_pCustomer);
    SetConnectionState(pThis, GetPropertyIfSet(&pThis->m_ConnectionState));
    SetCancelAction(pThis, GetPropertyIfSet(&pThis->m_CancelAction));
    SetClosePositionAction(pThis, GetPropertyIfSet(&pThis->m_ClosePositionAction));
    IBridgeManaged callback = MixModeModelAll.Callback(pThis);
    callback.EnableBuyButton(bCanForward);
    callback.EnableSellButton(bCanForward);
    callback.EnableLotSelectionList(bCanForward);
  }

  /// <summary>
  /// Drops the customer's lists and mixed mode, then tells the bar to reset.
  /// </summary>
  internal static unsafe void UnloadMixedMode(MixModeModel* pThis)
  {
    MixModeModelAll.SetSortedAccounts(pThis, true);
    MixModeModelAll.UpdateAccountNameAlias(pThis);
    CollectionPropertyEx<PositionInfo> positions = MixModeModel.Target<CollectionPropertyEx<PositionInfo>>(pThis->m_hPositions);
    CollectionPropertyEx<Order> orders = MixModeModel.Target<CollectionPropertyEx<Order>>(pThis->m_hOrders);
    // A list that was never bound has a zero handle and comes back null, so it is skipped.
    if (positions != null)
      positions.Clear();
    if (orders != null)
      orders.Clear();
    // Mixed mode is cleared on the customer interface the same way CCustomerInterface_Shutdown
    // clears it.
    pThis->m_pCustomer->m_pMixedModeHost = null;
    pThis->m_pCustomer->m_nMixedModeState = 0;
    MixModeModelAll.ClearRiskManagemenView(pThis);
  }

  internal static unsafe void LoadAccounts(MixModeModel* pThis, IDispatch* lpDispatch)
  {
    MixModeModelAll.SetSortedAccounts(pThis, false);
  }

  internal static unsafe void SetAccountDRSVisibility(MixModeModel* pThis, [MarshalAs(UnmanagedType.U1)] Boolean bShow)
  {
    MixModeModelAll.SetShowAccountAlias(pThis, bShow);
  }

  /// <summary>
  /// The symbols-info list: the same list as GetSymbolsInfo returns.
  /// </summary>
  internal static unsafe CollectionProperty<SimpleClassProperty<SymbolInfo>> GetSymbolAutoComplete(MixModeModel* pThis)
  {
    return MixModeModelAll.SymbolInfoList(pThis);
  }
}

/// <summary>
/// Per-model native state. It holds back-pointers to the model and the accounts interface, plus the
/// mixed-mode host and state that LoadMixedMode sets and UnloadMixedMode and Shutdown clear.
/// </summary>
internal unsafe struct CCustomerInterface
{
  internal CCmdTarget m_base;
  internal MixModeModel* m_pMixModeModel;
  internal CAccountsInterface* m_pAccountsInterface;
  internal void* m_pMixedModeHost;
  internal CTSString m_strFDCNID;
  internal Int32 m_nState;
  internal Int32 m_nMixedModeState;
  internal Boolean m_bInProc;
  internal Boolean m_bPanelVisible;
}

internal unsafe struct CAccountsInterface
{
  internal CCmdTarget m_base;
  internal MixModeModel* m_pMixModeModel;
}

/// <summary>
/// One order of the bar as the platform takes it, with its OSO children and OCO orders.
/// </summary>
internal struct COrderBarProperties
{
  /// <summary>
  /// Handle to the PlatformOrder ticket. ResetOrderBarProperties replaces it with a new one.
  /// </summary>
  internal IntPtr m_hTicket;
  /// <summary>
  /// Handle to a list of pointers to OSO children, each of them another COrderBarProperties owned
  /// by this one.
  /// </summary>
  internal IntPtr m_hOrders;
  /// <summary>
  /// Handle to a list of pointers to OCO orders, owned and deleted by Clear.
  /// </summary>
  internal IntPtr m_hOCO;
}

internal struct OrderInformationHolder
{
  /// <summary>
  /// IntPtr.Zero means no order has been set, and GetOrderInformation then returns null.
  /// </summary>
  internal IntPtr m_hOrder;
}

internal struct IntPropertyHolder
{
  internal IntPtr m_hProperty;
}

internal struct StringPropertyHolder
{
  internal IntPtr m_hProperty;
}

namespace SymbolAutoComplete
{
  internal unsafe struct CWPFCallBackWrapper
  {
    /// <summary>
    /// Kept beside the model pointer; Self updates m_pModel whenever the model's address changes.
    /// </summary>
    internal IntPtr m_pVTable;
    internal MixModeModel* m_pModel;
  }
}
