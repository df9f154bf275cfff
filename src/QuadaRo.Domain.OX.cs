/*
 * Provides native-interop helpers for a mixed-mode order UI. They build and release COM strings
 * and variants and allocate and free memory blocks, with a 32-byte aligned path for large blocks.
 * They also load resource strings into static fields and route customer and accounts interface
 * events to a MixModeModel. Last, they copy managed Order data and symbol lists into the model's
 * properties. CCustomerInterface and CAccountsInterface each hold a MixModeModel pointer, and most
 * of their handlers do nothing while that pointer is null. AllocateMemory and FreeMemory must be
 * called with the same count and element size so that both take the same path.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using QuadaRo.Domain.OX;
using QuadaRo.Domain.OX.Managed;

internal partial class Module1
{
  /// <summary>
  /// Standard COM failure HRESULTs handed to _com_issue_error: out of memory, invalid argument and
  /// null pointer.
  /// </summary>
  private const Int32 HResultOutOfMemory = unchecked((Int32)0x8007000E);
  private const Int32 HResultInvalidArgument = unchecked((Int32)0x80070057);
  private const Int32 HResultNullPointer = unchecked((Int32)0x80004003);
  /// <summary>
  /// The value of m_nMixedModeState that CCustomerInterface_IsMixedModeLoaded treats as loaded; no
  /// other state counts.
  /// </summary>
  private const Int32 MixedModeStateLoaded = 3;

  /// <summary>
  /// Deletes a block through an untyped pointer; the CreateObject methods pass it to the unwind
  /// helper as the deleter when a constructor throws.
  /// </summary>
  internal static unsafe void Destruct(void* p)
  {
    delete(p);
  }

  internal static unsafe void Release(CException* pObject)
  {
  }

  /// <summary>
  /// Registers OnModuleExit with _atexit_m so that it runs when the module exits.
  /// </summary>
  internal static unsafe void RegisterModuleExit()
  {
    _atexit_m(&OnModuleExit);
  }

  internal static unsafe _bstr_t* ConstructBstr(_bstr_t* @this, char* s)
  {
    _bstr_t.Data_t* pMem = (_bstr_t.Data_t*)@new(12U);
    Boolean constructed = false;
    _bstr_t.Data_t* pData;
    try
    {
      if (pMem != null)
      {
        pMem->m_str = null;
        pMem->m_RefCount = 1;
        char* psz = SysAllocString(s);
        pMem->m_wstr = psz;
        // A null result only means failure when there was something to copy; for a null s a null
        // result is expected.
        if ((psz == null) && (s != null))
          _com_issue_error(HResultOutOfMemory);
        pData = pMem;
      }
      else
        pData = null;
      constructed = true;
    }
    finally
    {
      // constructed stays false only if an exception left the try block early, so the raw 12-byte
      // block is freed here instead of leaking.
      if (!constructed)
        delete(pMem, 12U);
    }
    *(_bstr_t.Data_t**)@this = pData;
    // A failed 12-byte allocation is reported as out of memory only after @this has been written,
    // so @this holds null when the error is raised.
    if (pData == null)
      _com_issue_error(HResultOutOfMemory);
    return @this;
  }

  /// <summary>
  /// Same allocate, guard and store pattern as the wide-string overload, but the block is filled by
  /// Assign, which either copies bstr or takes it as it is, depending on fCopy.
  /// </summary>
  internal static unsafe _bstr_t* ConstructBstr(_bstr_t* @this, char* bstr, [MarshalAs(UnmanagedType.U1)] Boolean fCopy)
  {
    _bstr_t.Data_t* pMem = (_bstr_t.Data_t*)@new(12U);
    Boolean constructed = false;
    _bstr_t.Data_t* data;
    try
    {
      if (pMem != null)
        data = Assign(pMem, bstr, fCopy);
      else
        data = null;
      constructed = true;
    }
    finally
    {
      if (!constructed)
        delete(pMem, 12U);
    }
    *(_bstr_t.Data_t**)@this = data;
    if (data == null)
      _com_issue_error(HResultOutOfMemory);
    return @this;
  }

  /// <summary>
  /// Drops this _bstr_t's reference to its shared data block and nulls the stored pointer, so a
  /// second call finds null and does nothing.
  /// </summary>
  internal static unsafe void Release(_bstr_t* @this)
  {
    _bstr_t.Data_t* data;

    data = *(_bstr_t.Data_t**)@this;
    if (data != null)
    {
      Release(data);
      *(_bstr_t.Data_t**)@this = null;
    }
  }

  /// <summary>
  /// Resets a data block to one reference with no narrow copy, then fills the wide pointer. With
  /// fCopy and a non-null bstr it allocates a new BSTR of the same byte length, so embedded nulls
  /// are kept. Otherwise it stores bstr itself, and the block then owns the caller's string.
  /// </summary>
  internal static unsafe _bstr_t.Data_t* Assign(_bstr_t.Data_t* bstrData, char* bstr, [MarshalAs(UnmanagedType.U1)] Boolean fCopy)
  {
    bstrData->m_str = null;
    bstrData->m_RefCount = 1;

    // Only the copy path can run out of memory; a null bstr is stored as null even when fCopy is
    // set.
    if ((bstr != null) && fCopy)
    {
      char* pszData;

      pszData = SysAllocStringByteLen((sbyte*)bstr, SysStringByteLen(bstr));
      bstrData->m_wstr = pszData;
      if (pszData == null)
        _com_issue_error(HResultOutOfMemory);
    }
    else
      bstrData->m_wstr = bstr;
    return bstrData;
  }

  /// <summary>
  /// Frees both cached forms, the BSTR with SysFreeString and the narrow array with DeleteArray.
  /// Each pointer is nulled after freeing so a repeated Free does not free it twice.
  /// </summary>
  internal static unsafe void Free(_bstr_t.Data_t* @this)
  {
    if (@this->m_wstr != null)
    {
      SysFreeString(@this->m_wstr);
      @this->m_wstr = null;
    }
    if (@this->m_str != null)
    {
      DeleteArray(@this->m_str);
      @this->m_str = null;
    }
  }

  /// <summary>
  /// Writes the VARIANT type tag into the first two bytes and the 16-bit value at offset 8, where
  /// the VARIANT value union begins.
  /// </summary>
  internal static unsafe _variant_t* ConstructVariant(_variant_t* @this, short sSrc, ushort vtSrc)
  {
    switch (vtSrc)
    {
      // VT_I2 stores sSrc unchanged, so sSrc = 5 gives a VT_I2 holding 5.
      case (ushort)VarEnum.VT_I2:
        *(Int16*)@this = (Int16)VarEnum.VT_I2;
        *(Int16*)((byte*)@this + 8) = sSrc;
        break;
      // VT_BOOL normalizes any nonzero input to -1 (VARIANT_TRUE) and zero to 0. For example, sSrc
      // = 5 is stored as -1.
      case (ushort)VarEnum.VT_BOOL:
        *(Int16*)@this = (Int16)VarEnum.VT_BOOL;
        *(Int16*)((byte*)@this + 8) = (Int16)(sSrc != 0 ? -1 : 0);
        break;
      // Any other type raises E_INVALIDARG, and nothing has been written to @this at that point.
      default:
        _com_issue_error(HResultInvalidArgument);
        break;
    }
    return @this;
  }

  /// <summary>
  /// VariantClear frees what the variant owns, such as a BSTR or an interface reference, and resets
  /// it to empty.
  /// </summary>
  internal static unsafe void Release(_variant_t* @this)
  {
    VariantClear((tagVARIANT*)@this);
  }

  /// <summary>
  /// Releases the string's buffer through the ATL CStringT destructor helper.
  /// </summary>
  internal static unsafe void Release(CTSString* pString)
  {
    DestroyString((ATL.CStringT*)pString);
  }

  /// <summary>
  /// Allocates _Count elements of _Sz bytes and returns null for a zero count. When aligned
  /// allocation is requested and the total is 4096 bytes or more, it returns a 32-byte aligned
  /// pointer and stores the raw block address in the four bytes just before it, for FreeMemory to
  /// recover.
  /// </summary>
  internal static unsafe void* AllocateMemory(UInt32 _Count, UInt32 _Sz, [MarshalAs(UnmanagedType.U1)] Boolean _Try_aligned_allocation)
  {
    if (_Count == 0U)
      return null;
    // Overflow guard: with _Sz = 8 and _Count = 0x20000000, 0xFFFFFFFF / 8 = 0x1FFFFFFF is less
    // than the count, so the product would wrap and the call throws instead.
    if (UInt32.MaxValue / _Sz < _Count)
      ThrowAllocationOverflow();
    void* _Ptr;
    UInt32 _Size = _Count * _Sz;
    // The 35 extra bytes cover up to 31 bytes of alignment padding plus the 4-byte stored pointer;
    // the next check catches the addition wrapping.
    if ((_Try_aligned_allocation) && (_Size >= 4096U))
    {
      // room for the stored block pointer and 32-byte alignment
      UInt32 _AlignedSize = _Size + 35U;
      if (_AlignedSize <= _Size)
        ThrowAllocationOverflow();
      UInt32 _Block = (UInt32)@new(_AlignedSize);
      if (_Block == 0U)
        _invalid_parameter_noinfo_noreturn();
      // Rounds up past the stored-pointer slot. For a block at 0x1000, (0x1000 + 35) & ~31 =
      // 0x1020, and the block address goes into 0x101C, so the gap is 32 bytes.
      _Ptr = (void*)((_Block + 35U) & ~31U);
      *((UInt32*)_Ptr - 1) = _Block;
    }
    else
    {
      _Ptr = @new(_Size);
      if (_Ptr == null)
        _invalid_parameter_noinfo_noreturn();
    }
    return _Ptr;
  }

  /// <summary>
  /// Frees a block from AllocateMemory using the same count and element size. A total of 4096 bytes
  /// or more is assumed to come from the aligned path, so such blocks must have been allocated with
  /// aligned allocation requested.
  /// </summary>
  internal static unsafe void FreeMemory(void* _Ptr, UInt32 _Count, UInt32 _Sz)
  {
    // The same overflow test as in allocation; a wrapping product is rejected instead of choosing
    // the wrong path.
    if (_Count > UInt32.MaxValue / _Sz)
      _invalid_parameter_noinfo_noreturn();
    // For an aligned block it validates the pointer before using the stored address. The pointer
    // must be 32-byte aligned, the stored address must lie below it, and the gap must be 4 to 35
    // bytes, the range AllocateMemory can produce.
    if (_Count * _Sz >= 4096U)
    {
      if (((uint)_Ptr & 31U) != 0U)
        _invalid_parameter_noinfo_noreturn();
      UInt32 _Block = *((UInt32*)_Ptr - 1);
      if (_Block >= (uint)_Ptr)
        _invalid_parameter_noinfo_noreturn();
      // With the earlier example, 0x1020 - 0x1000 = 32, which is within range, so 0x1000 is the
      // block that gets deleted.
      UInt32 _Diff = (UInt32)_Ptr - _Block;
      if (_Diff < 4U)
        _invalid_parameter_noinfo_noreturn();
      if (_Diff > 35U)
        _invalid_parameter_noinfo_noreturn();
      _Ptr = (void*)_Block;
    }
    // Small blocks, and aligned blocks after the adjustment above, go back through the same delete
    // the allocator used.
    delete(_Ptr);
  }

  /// <summary>
  /// Derives a 32-bit code from the tick count and an application id.
  /// </summary>
  internal static UInt32 AA_GetOmegaAppAuthenticationNumber(UInt32 dwAppID)
  {
    // The low 16 bits are the tick count shifted right by 12, so the value changes roughly every
    // 4096 ms; the high 16 bits are the low 16 bits of dwAppID. The combined value is XORed with a
    // fixed constant.
    UInt32 iAuthCode = ((UInt32)(UInt16)(GetTickCount() >> 12) | ((UInt32)(UInt16)dwAppID << 16)) ^ 307669999U;
    // Rotates the 32-bit result right by 6 bits: the low 6 bits move to the top.
    return (iAuthCode >> 6) | (iAuthCode << 26);
  }

  /// <summary>
  /// Frees the BSTR held in the wrapper's first field, if any, and always nulls that field so that
  /// a repeated destroy is harmless.
  /// </summary>
  internal static unsafe void DestroyAutoBstr(tslib.auto_bstr* @this)
  {
    char* innerPtr = *(char**)@this;
    if (innerPtr != null)
      SysFreeString(innerPtr);
    *(char**)@this = null;
  }

  /// <summary>
  /// Each initializer below fills one static field once: GetStrRes or GetStringResource loads the
  /// string with the given resource id, and the grip-bar height comes from a system metric.
  /// </summary>
  internal static unsafe void Initialize_OrderTypeDescriptionMarket()
  {
    OrderTypeDescriptionMarket = GetStrRes(15150U);
  }

  internal static unsafe void Initialize_OrderTypeDescriptionLimit()
  {
    OrderTypeDescriptionLimit = GetStrRes(15149U);
  }

  internal static unsafe void Initialize_StringResource108()
  {
    StringResource108 = GetStrRes(108U);
  }

  internal static unsafe void Initialize_ArialSubstituteFont()
  {
    // Both Arial fields, plain and scaled, receive the same GetArialSubstituteFontName result; no
    // scaling is applied here.
    ArialFontName = GetArialSubstituteFontName();
  }

  internal static unsafe void Initialize_ArialSubstituteFontScaled120()
  {
    ArialFontNameScaled120 = GetArialSubstituteFontName();
  }

  internal static unsafe void Initialize_VersionNumber()
  {
    VersionNumberString = GetStringResource(36929U);
  }

  internal static unsafe void Initialize_IdentifierString()
  {
    IdentifierString = GetStringResource(36930U);
  }

  internal static void Initialize_ResizeGripBarHeight()
  {
    // Four times the value GetSystemMetrics returns for index 21.
    ResizeGripBarHeight = (GetSystemMetrics(21) * 4);
  }

  internal static unsafe void Initialize_VarAsksPlaceOrderAtMarket()
  {
    VarAsksPlaceOrderAtMarket = GetStrRes(30984U);
  }

  internal static unsafe void Initialize_VarAsksPlaceOrderAtStop()
  {
    VarAsksPlaceOrderAtStop = GetStrRes(30985U);
  }

  internal static unsafe void Initialize_VarAsksPlaceOrderAtLimit()
  {
    VarAsksPlaceOrderAtLimit = GetStrRes(30986U);
  }

  internal static unsafe void Initialize_VarAsksPlaceOrderAtStopLimit()
  {
    VarAsksPlaceOrderAtStopLimit = GetStrRes(30987U);
  }

  internal static unsafe void Initialize_VarPrefixPreferences()
  {
    VarPrefixPreferences = GetStrRes(30988U);
  }

  internal static unsafe void Initialize_VarAsksPlaceOrderAtLast()
  {
    VarAsksPlaceOrderAtLast = GetStrRes(30989U);
  }

  internal static unsafe void Initialize_VarAsksPlaceOrderAtBid()
  {
    VarAsksPlaceOrderAtBid = GetStrRes(30990U);
  }

  internal static unsafe void Initialize_VarAsksPlaceOrderAtAsk()
  {
    VarAsksPlaceOrderAtAsk = GetStrRes(30991U);
  }

  internal static unsafe void Initialize_VarOptionQuantity()
  {
    VarOptionQuantity = GetStrRes(30992U);
  }

  internal static unsafe void Initialize_VarOptionQuantityTitle()
  {
    VarOptionQuantityTitle = GetStrRes(30993U);
  }

  internal static unsafe void Initialize_VarConfirmOrder()
  {
    VarConfirmOrder = GetStrRes(30994U);
  }

  internal static unsafe void Initialize_VarOptionPlaceOrderAtAsk()
  {
    VarOptionPlaceOrderAtAsk = GetStrRes(30995U);
  }

  internal static unsafe void Initialize_VarOptionPlaceOrderAtBid()
  {
    VarOptionPlaceOrderAtBid = GetStrRes(30971U);
  }

  internal static unsafe void Initialize_VarOptionPlaceOrderAtLast()
  {
    VarOptionPlaceOrderAtLast = GetStrRes(30972U);
  }

  internal static unsafe void Initialize_VarOptionPlaceOrderAtLimit()
  {
    VarOptionPlaceOrderAtLimit = GetStrRes(30973U);
  }

  internal static unsafe void Initialize_VarOptionPlaceOrderAtMarket()
  {
    VarOptionPlaceOrderAtMarket = GetStrRes(30974U);
  }

  internal static unsafe void Initialize_VarOptionPlaceOrderAtStop()
  {
    VarOptionPlaceOrderAtStop = GetStrRes(30975U);
  }

  internal static unsafe void Initialize_VarOptionPlaceOrderAtStopLimit()
  {
    VarOptionPlaceOrderAtStopLimit = GetStrRes(30976U);
  }

  internal static unsafe void Initialize_VarPerQuantity()
  {
    VarPerQuantity = GetStrRes(30977U);
  }

  internal static unsafe void Initialize_VarOptionPerQuantity()
  {
    VarOptionPerQuantity = GetStrRes(30978U);
  }

  internal static unsafe void Initialize_VarQuantityWithMultiplier()
  {
    VarQuantityWithMultiplier = GetStrRes(30979U);
  }

  internal static unsafe void Initialize_VarOptionRoute()
  {
    VarOptionRoute = GetStrRes(30980U);
  }

  internal static unsafe void Initialize_VarSharesPrefix()
  {
    VarSharesPrefix = GetStrRes(30981U);
  }

  internal static unsafe void Initialize_VarOptionSendLimit()
  {
    VarOptionSendLimit = GetStrRes(30982U);
  }

  internal static unsafe void Initialize_VarConfLimitOrder()
  {
    VarConfLimitOrder = GetStrRes(16390U);
  }

  internal static unsafe void Initialize_VarConfMarketOrder()
  {
    VarConfMarketOrder = GetStrRes(16391U);
  }

  internal static unsafe void Initialize_VarConfOCOOrder()
  {
    VarConfOCOOrder = GetStrRes(16392U);
  }

  internal static unsafe void Initialize_VarConfStopLimitOrder()
  {
    VarConfStopLimitOrder = GetStrRes(16393U);
  }

  internal static unsafe void Initialize_VarConfStopOrder()
  {
    VarConfStopOrder = GetStrRes(16394U);
  }

  internal static unsafe void Initialize_VarOptionConfMarketOrder()
  {
    VarOptionConfMarketOrder = GetStrRes(16395U);
  }

  internal static unsafe void Initialize_VarOptionConfLimitOrder()
  {
    VarOptionConfLimitOrder = GetStrRes(16396U);
  }

  internal static unsafe void Initialize_VarOptionConfOCOOrder()
  {
    VarOptionConfOCOOrder = GetStrRes(48148U);
  }

  internal static unsafe void Initialize_VarOptionConfStopLimitOrder()
  {
    VarOptionConfStopLimitOrder = GetStrRes(48149U);
  }

  /// <summary>
  /// Allocates 88 bytes and runs the constructor. A null allocation yields a null object without
  /// raising an error. If the constructor throws, the unwind helper frees the memory through
  /// Destruct.
  /// </summary>
  internal static unsafe CObject* CCustomerInterface_CreateObject()
  {
    CCustomerInterface* p = (CCustomerInterface*)@new(88U);
    Boolean constructed = false;
    CCustomerInterface* pObject;
    try
    {
      if (p != null)
        pObject = CCustomerInterface_ctor(p);
      else
        pObject = null;
      constructed = true;
    }
    finally
    {
      if (!constructed)
        ___CxxCallUnwindDelDtor(&Destruct, p);
    }
    return (CObject*)pObject;
  }

  internal static unsafe CRuntimeClass* CCustomerInterface_GetBaseClass()
  {
    return CObject_GetBaseClass();
  }

  internal static unsafe void CCustomerInterface_HandleWorkspacePanelVisibilityChanged(CCustomerInterface* pThis, [MarshalAs(UnmanagedType.U1)] Boolean isVisible)
  {
    pThis->m_bPanelVisible = isVisible;
  }

  /// <summary>
  /// Shuts down the customer-interface state before running the CCmdTarget base destructor, so the
  /// shutdown work sees a fully intact object.
  /// </summary>
  internal static unsafe void CCustomerInterface_dtor(CCustomerInterface* pThis)
  {
    CCustomerInterface_Shutdown(pThis);
    CCmdTarget_dtor((CCmdTarget*)pThis);
  }

  /// <summary>
  /// Loads mixed mode lazily: the load is attempted only when there is no host yet, and a failed
  /// load returns false. Otherwise the result depends only on the state being exactly 3, so a host
  /// that exists but is still loading reports false.
  /// </summary>
  [return: MarshalAs(UnmanagedType.U1)]
  internal static unsafe Boolean CCustomerInterface_IsMixedModeLoaded(CCustomerInterface* pThis)
  {
    if ((pThis->m_pMixedModeHost == null) && !CCustomerInterface_LoadMixedMode(pThis))
      return false;
    return (pThis->m_nMixedModeState == MixedModeStateLoaded);
  }

  internal static unsafe void CCustomerInterface_HandleModelContentAddressChange(CCustomerInterface* pThis, MixModeModel* pModel)
  {
    pThis->m_pMixModeModel = pModel;
  }

  internal static unsafe void CCustomerInterface_HandleAccountContentAddressChange(CCustomerInterface* pThis, CAccountsInterface* pInterface)
  {
    pThis->m_pAccountsInterface = pInterface;
  }

  internal static unsafe void CCustomerInterface_HandleMixedModeLoaded(CCustomerInterface* pThis, [MarshalAs(UnmanagedType.U1)] Boolean bInProc)
  {
    pThis->m_bInProc = bInProc;
  }

  /// <summary>
  /// Forwards only the global argument to the model together with the symbol and account, and does
  /// nothing when no model is attached.
  /// </summary>
  internal static unsafe void CCustomerInterface_HandleSymbolAccountChange(CCustomerInterface* pThis, char* lpszSymbol, char* lpszAccount, IDispatch* pDisp, UInt32 local, UInt32 global)
  {
    MixModeModel* pMixedMode = pThis->m_pMixModeModel;
    if (pMixedMode != null)
      SetSymbolAccount(pMixedMode, lpszSymbol, lpszAccount, global);
  }

  /// <summary>
  /// Stores the new id and state before refreshing the panel, so that UpdatePanel, and IsConnected
  /// called from it, see the new state.
  /// </summary>
  internal static unsafe void CCustomerInterface_HandleFDCNChange(CCustomerInterface* pThis, char* lpszFDCNID, Int32 lState, Int32 bSilent)
  {
    AssignString((ATL.CStringT*)&pThis->m_strFDCNID, lpszFDCNID);
    pThis->m_nState = lState;
    MixModeModel* pMixedMode = pThis->m_pMixModeModel;
    if (pMixedMode != null)
      UpdatePanel(pMixedMode);
  }

  /// <summary>
  /// Copies the OSO to the clipboard through the model when one is attached.
  /// </summary>
  internal static unsafe void CCustomerInterface_HandleAppendOSO(CCustomerInterface* pThis, ACCTMGRENGLib.TSOEPrefsReasonEnum eReason)
  {
    MixModeModel* pMixedMode = pThis->m_pMixModeModel;
    if (pMixedMode != null)
      AppendOSOToClipboard(pMixedMode, eReason);
  }

  /// <summary>
  /// Only states 1 and 2 count as connected; every other value, including 0 and negative states,
  /// reports false.
  /// </summary>
  [return: MarshalAs(UnmanagedType.U1)]
  internal static unsafe Boolean CCustomerInterface_IsConnected(CCustomerInterface* pThis)
  {
    switch (pThis->m_nState)
    {
      case 1:
      case 2:
        return true;
      default:
        return false;
    }
  }

  [return: MarshalAs(UnmanagedType.U1)]
  internal static unsafe Boolean CCustomerInterface_CanForwardToCustomer(CCustomerInterface* pThis)
  {
    switch (pThis->m_nState)
    {
      case 1:
      case 2:
        return CCustomerInterface_IsMixedModeLoaded(pThis);
      default:
        return false;
    }
  }

  /// <summary>
  /// Releases the passed CTSString's buffer, so the caller's string is no longer usable after this
  /// call.
  /// </summary>
  internal static unsafe void CCustomerInterface_SetSymbol(CCustomerInterface* pThis, CTSString* strSymbol, [MarshalAs(UnmanagedType.U1)] Boolean bChainUpdate)
  {
    DestroyString((ATL.CStringT*)strSymbol);
  }

  /// <summary>
  /// Same allocation pattern as the customer interface, with a 44-byte object.
  /// </summary>
  internal static unsafe CObject* CAccountsInterface_CreateObject()
  {
    CAccountsInterface* p = (CAccountsInterface*)@new(44U);
    Boolean constructed = false;
    CAccountsInterface* pObject;
    try
    {
      if (p != null)
        pObject = CAccountsInterface_ctor(p);
      else
        pObject = null;
      constructed = true;
    }
    finally
    {
      if (!constructed)
        ___CxxCallUnwindDelDtor(&Destruct, p);
    }
    return (CObject*)pObject;
  }

  internal static unsafe CRuntimeClass* CAccountsInterface_GetBaseClass()
  {
    return CObject_GetBaseClass();
  }

  /// <summary>
  /// Selecting a customer unloads the attached model's mixed mode; nothing happens without a model.
  /// </summary>
  internal static unsafe void CAccountsInterface_DoSelectCustomerCommand(CAccountsInterface* pThis, sbyte* lpszCustomerID)
  {
    MixModeModel* pMixedMode = pThis->m_pMixModeModel;
    if (pMixedMode != null)
      UnloadMixedMode(pMixedMode);
  }

  /// <summary>
  /// Accounts are loaded only when both a model and a dispatch object are present; otherwise the
  /// call is ignored.
  /// </summary>
  internal static unsafe void CAccountsInterface_LoadAccountCombo(CAccountsInterface* pThis, IDispatch* lpDispatch, Int32 vbLastAccount)
  {
    MixModeModel* pMixedMode = pThis->m_pMixModeModel;
    if ((pMixedMode != null) && (lpDispatch != null))
      LoadAccounts(pMixedMode, lpDispatch);
  }

  /// <summary>
  /// Converts the integer BOOL to a bool, where any nonzero value means true, before setting
  /// account visibility on the model.
  /// </summary>
  internal static unsafe void CAccountsInterface_SetShowAlias(CAccountsInterface* pThis, Int32 bShowAlias)
  {
    MixModeModel* pMixedMode = pThis->m_pMixModeModel;
    if (pMixedMode != null)
    {
      Boolean bIsAlias = bShowAlias != 0;
      SetAccountDRSVisibility(pMixedMode, bIsAlias);
    }
  }

  /// <summary>
  /// The smart-pointer wrappers keep the raw interface as their first field. These accessors return
  /// it, or raise E_POINTER when it is null, so callers never get a null pointer back.
  /// </summary>
  internal static unsafe IORWPlatform* GetOrwPlatform(IORWPlatformPtr* pThis)
  {
    IORWPlatform* pOrw = *(IORWPlatform**)pThis;
    if (pOrw == null)
      _com_issue_error(HResultNullPointer);
    return pOrw;
  }

  internal static unsafe ACCTMGRENGLib.ICustomer* GetCustomer(ICustomerPtr* pThis)
  {
    ACCTMGRENGLib.ICustomer* pCustomer = *(ACCTMGRENGLib.ICustomer**)pThis;
    if (pCustomer == null)
      _com_issue_error(HResultNullPointer);
    return pCustomer;
  }

  /// <summary>
  /// A nonzero nullValue raises E_POINTER. Otherwise the method reports whether the wrapped
  /// interface pointer is null.
  /// </summary>
  [return: MarshalAs(UnmanagedType.U1)]
  internal static unsafe Boolean OrderExeMgrIsNull(IOrderExeMgrPtr* pThis, Int32 nullValue)
  {
    if (nullValue != 0)
      _com_issue_error(HResultNullPointer);
    return *(void**)pThis == null;
  }

  internal static unsafe ACCTMGRENGLib.IOrderExeMgr* GetOrderExecutionManager(IOrderExeMgrPtr* pThis)
  {
    ACCTMGRENGLib.IOrderExeMgr* pExeMgr = *(ACCTMGRENGLib.IOrderExeMgr**)pThis;
    if (pExeMgr == null)
      _com_issue_error(HResultNullPointer);
    return pExeMgr;
  }

  /// <summary>
  /// The second pointer-sized field, at offset 4, holds the container proxy. It is freed only if
  /// present, and the three iterator variants share this layout.
  /// </summary>
  internal static unsafe void DestroyIteratorBase(std.IteratorBase* pThis)
  {
    void* proxy = *(void**)((byte*)pThis + 4);
    if (proxy != null)
      FreeContainerProxy(proxy);
  }

  internal static unsafe void DestroyConstIterator(std.ConstIterator* pThis)
  {
    void* proxy = *(void**)((byte*)pThis + 4);
    if (proxy != null)
      FreeContainerProxy(proxy);
  }

  internal static unsafe void DestroyIterator(std.Iterator* pThis)
  {
    void* proxy = *(void**)((byte*)pThis + 4);
    if (proxy != null)
      FreeContainerProxy(proxy);
  }

  internal static unsafe void DestroyAllocator(std.Allocator* pThis)
  {
  }

  internal static unsafe void DestroyStringBuffer(std.StringVal._Bxty* pThis)
  {
  }

  /// <summary>
  /// Copies characters up to the terminating null into a new managed string.
  /// </summary>
  internal static unsafe String PtrToStringChars(char* source)
  {
    return new String(source);
  }

  /// <summary>
  /// The u_ fields get the same resource ids as the plain fields above.
  /// </summary>
  internal static unsafe void Initialize_OrderTypeDescriptionMarket_0()
  {
    u_OrderTypeDescriptionMarket = GetStrRes(15150U);
  }

  internal static unsafe void Initialize_OrderTypeDescriptionLimit_0()
  {
    u_OrderTypeDescriptionLimit = GetStrRes(15149U);
  }

  internal static unsafe void Initialize_StringResource108_0()
  {
    u_StringResource108 = GetStrRes(108U);
  }

  internal static unsafe void Initialize_ArialSubstituteFont_0()
  {
    u_ArialFontName = GetArialSubstituteFontName();
  }

  internal static unsafe void Initialize_ArialSubstituteFontScaled120_0()
  {
    u_ArialFontNameScaled120 = GetArialSubstituteFontName();
  }

  internal static unsafe void Initialize_VersionNumber_0()
  {
    u_VersionNumberString = GetStringResource(36929U);
  }

  internal static unsafe void Initialize_IdentifierString_0()
  {
    u_IdentifierString = GetStringResource(36930U);
  }

  internal static void Initialize_ResizeGripBarHeight_0()
  {
    u_ResizeGripBarHeight = (GetSystemMetrics(21) * 4);
  }

  internal static unsafe void Initialize_VarAsksPlaceOrderAtMarket_0()
  {
    u_VarAsksPlaceOrderAtMarket = GetStrRes(30984U);
  }

  internal static unsafe void Initialize_VarAsksPlaceOrderAtStop_0()
  {
    u_VarAsksPlaceOrderAtStop = GetStrRes(30985U);
  }

  internal static unsafe void Initialize_VarAsksPlaceOrderAtLimit_0()
  {
    u_VarAsksPlaceOrderAtLimit = GetStrRes(30986U);
  }

  internal static unsafe void Initialize_VarAsksPlaceOrderAtStopLimit_0()
  {
    u_VarAsksPlaceOrderAtStopLimit = GetStrRes(30987U);
  }

  internal static unsafe void Initialize_VarPrefixPreferences_0()
  {
    u_VarPrefixPreferences = GetStrRes(30988U);
  }

  internal static unsafe void Initialize_VarAsksPlaceOrderAtLast_0()
  {
    u_VarAsksPlaceOrderAtLast = GetStrRes(30989U);
  }

  internal static unsafe void Initialize_VarAsksPlaceOrderAtBid_0()
  {
    u_VarAsksPlaceOrderAtBid = GetStrRes(30990U);
  }

  internal static unsafe void Initialize_VarAsksPlaceOrderAtAsk_0()
  {
    u_VarAsksPlaceOrderAtAsk = GetStrRes(30991U);
  }

  internal static unsafe void Initialize_VarOptionQuantity_0()
  {
    u_VarOptionQuantity = GetStrRes(30992U);
  }

  internal static unsafe void Initialize_VarOptionQuantityTitle_0()
  {
    u_VarOptionQuantityTitle = GetStrRes(30993U);
  }

  internal static unsafe void Initialize_VarConfirmOrder_0()
  {
    u_VarConfirmOrder = GetStrRes(30994U);
  }

  internal static unsafe void Initialize_VarOptionPlaceOrderAtAsk_0()
  {
    u_VarOptionPlaceOrderAtAsk = GetStrRes(30995U);
  }

  internal static unsafe void Initialize_VarOptionPlaceOrderAtBid_0()
  {
    u_VarOptionPlaceOrderAtBid = GetStrRes(30971U);
  }

  internal static unsafe void Initialize_VarOptionPlaceOrderAtLast_0()
  {
    u_VarOptionPlaceOrderAtLast = GetStrRes(30972U);
  }

  internal static unsafe void Initialize_VarOptionPlaceOrderAtLimit_0()
  {
    u_VarOptionPlaceOrderAtLimit = GetStrRes(30973U);
  }

  internal static unsafe void Initialize_VarOptionPlaceOrderAtMarket_0()
  {
    u_VarOptionPlaceOrderAtMarket = GetStrRes(30974U);
  }

  internal static unsafe void Initialize_VarOptionPlaceOrderAtStop_0()
  {
    u_VarOptionPlaceOrderAtStop = GetStrRes(30975U);
  }

  internal static unsafe void Initialize_VarOptionPlaceOrderAtStopLimit_0()
  {
    u_VarOptionPlaceOrderAtStopLimit = GetStrRes(30976U);
  }

  internal static unsafe void Initialize_VarPerQuantity_0()
  {
    u_VarPerQuantity = GetStrRes(30977U);
  }

  internal static unsafe void Initialize_VarOptionPerQuantity_0()
  {
    u_VarOptionPerQuantity = GetStrRes(30978U);
  }

  internal static unsafe void Initialize_VarQuantityWithMultiplier_0()
  {
    u_VarQuantityWithMultiplier = GetStrRes(30979U);
  }

  internal static unsafe void Initialize_VarOptionRoute_0()
  {
    u_VarOptionRoute = GetStrRes(30980U);
  }

  internal static unsafe void Initialize_VarSharesPrefix_0()
  {
    u_VarSharesPrefix = GetStrRes(30981U);
  }

  internal static unsafe void Initialize_VarOptionSendLimit_0()
  {
    u_VarOptionSendLimit = GetStrRes(30982U);
  }

  internal static unsafe void Initialize_VarConfLimitOrder_0()
  {
    u_VarConfLimitOrder = GetStrRes(16390U);
  }

  internal static unsafe void Initialize_VarConfMarketOrder_0()
  {
    u_VarConfMarketOrder = GetStrRes(16391U);
  }

  internal static unsafe void Initialize_VarConfOCOOrder_0()
  {
    u_VarConfOCOOrder = GetStrRes(16392U);
  }

  internal static unsafe void Initialize_VarConfStopLimitOrder_0()
  {
    u_VarConfStopLimitOrder = GetStrRes(16393U);
  }

  internal static unsafe void Initialize_VarConfStopOrder_0()
  {
    u_VarConfStopOrder = GetStrRes(16394U);
  }

  internal static unsafe void Initialize_VarOptionConfMarketOrder_0()
  {
    u_VarOptionConfMarketOrder = GetStrRes(16395U);
  }

  internal static unsafe void Initialize_VarOptionConfLimitOrder_0()
  {
    u_VarOptionConfLimitOrder = GetStrRes(16396U);
  }

  internal static unsafe void Initialize_VarOptionConfOCOOrder_0()
  {
    u_VarOptionConfOCOOrder = GetStrRes(48148U);
  }

  internal static unsafe void Initialize_VarOptionConfStopLimitOrder_0()
  {
    u_VarOptionConfStopLimitOrder = GetStrRes(48149U);
  }

  /// <summary>
  /// Narrow-string overload: the block gets one reference and the BSTR produced by
  /// ConvertStringToBSTR, with the same allocation guard and out-of-memory report as the other
  /// overloads.
  /// </summary>
  internal static unsafe _bstr_t* ConstructBstr(_bstr_t* @this, sbyte* s)
  {
    _bstr_t.Data_t* pMem = (_bstr_t.Data_t*)@new(12U);
    Boolean constructed = false;
    _bstr_t.Data_t* data;
    try
    {
      if (pMem != null)
      {
        pMem->m_str = null;
        pMem->m_RefCount = 1;
        pMem->m_wstr = ConvertStringToBSTR(s);
        data = pMem;
      }
      else
        data = null;
      constructed = true;
    }
    finally
    {
      if (!constructed)
        delete(pMem, 12U);
    }
    *(_bstr_t.Data_t**)@this = data;
    if (data == null)
      _com_issue_error(HResultOutOfMemory);
    return @this;
  }

  internal static unsafe _variant_t* ConstructVariant(_variant_t* @this, tagVARIANT* varSrc, [MarshalAs(UnmanagedType.U1)] Boolean fCopy)
  {
    if (fCopy)
    {
      VariantInit((tagVARIANT*)@this);
      Int32 hr = VariantCopy((tagVARIANT*)@this, varSrc);
      if (hr < 0)
        _com_issue_error(hr);
    }
    else
    {
      // Move mode takes the 16 bytes as they are and marks the source VT_EMPTY. A later clear of
      // the source then cannot release the contents now owned by @this.
      memcpy_s(@this, 16U, varSrc, 16U);
      *(Int16*)varSrc = (Int16)VarEnum.VT_EMPTY;
    }
    return @this;
  }

  /// <summary>
  /// The pt_ fields get the same resource ids as the plain and u_ fields.
  /// </summary>
  internal static unsafe void Initialize_OrderTypeDescriptionMarket_1()
  {
    pt_OrderTypeDescriptionMarket = GetStrRes(15150U);
  }

  internal static unsafe void Initialize_OrderTypeDescriptionLimit_1()
  {
    pt_OrderTypeDescriptionLimit = GetStrRes(15149U);
  }

  internal static unsafe void Initialize_StringResource108_1()
  {
    pt_StringResource108 = GetStrRes(108U);
  }

  internal static unsafe void Initialize_ArialSubstituteFont_1()
  {
    pt_ArialFontName = GetArialSubstituteFontName();
  }

  internal static unsafe void Initialize_ArialSubstituteFontScaled120_1()
  {
    pt_ArialFontNameScaled120 = GetArialSubstituteFontName();
  }

  internal static unsafe void Initialize_VersionNumber_1()
  {
    pt_VersionNumberString = GetStringResource(36929U);
  }

  internal static unsafe void Initialize_IdentifierString_1()
  {
    pt_IdentifierString = GetStringResource(36930U);
  }

  internal static void Initialize_ResizeGripBarHeight_1()
  {
    pt_ResizeGripBarHeight = (GetSystemMetrics(21) * 4);
  }

  internal static unsafe void Initialize_VarAsksPlaceOrderAtMarket_1()
  {
    pt_VarAsksPlaceOrderAtMarket = GetStrRes(30984U);
  }

  internal static unsafe void Initialize_VarAsksPlaceOrderAtStop_1()
  {
    pt_VarAsksPlaceOrderAtStop = GetStrRes(30985U);
  }

  internal static unsafe void Initialize_VarAsksPlaceOrderAtLimit_1()
  {
    pt_VarAsksPlaceOrderAtLimit = GetStrRes(30986U);
  }

  internal static unsafe void Initialize_VarAsksPlaceOrderAtStopLimit_1()
  {
    pt_VarAsksPlaceOrderAtStopLimit = GetStrRes(30987U);
  }

  internal static unsafe void Initialize_VarPrefixPreferences_1()
  {
    pt_VarPrefixPreferences = GetStrRes(30988U);
  }

  internal static unsafe void Initialize_VarAsksPlaceOrderAtLast_1()
  {
    pt_VarAsksPlaceOrderAtLast = GetStrRes(30989U);
  }

  internal static unsafe void Initialize_VarAsksPlaceOrderAtBid_1()
  {
    pt_VarAsksPlaceOrderAtBid = GetStrRes(30990U);
  }

  internal static unsafe void Initialize_VarAsksPlaceOrderAtAsk_1()
  {
    pt_VarAsksPlaceOrderAtAsk = GetStrRes(30991U);
  }

  internal static unsafe void Initialize_VarOptionQuantity_1()
  {
    pt_VarOptionQuantity = GetStrRes(30992U);
  }

  internal static unsafe void Initialize_VarOptionQuantityTitle_1()
  {
    pt_VarOptionQuantityTitle = GetStrRes(30993U);
  }

  internal static unsafe void Initialize_VarConfirmOrder_1()
  {
    pt_VarConfirmOrder = GetStrRes(30994U);
  }

  internal static unsafe void Initialize_VarOptionPlaceOrderAtAsk_1()
  {
    pt_VarOptionPlaceOrderAtAsk = GetStrRes(30995U);
  }

  internal static unsafe void Initialize_VarOptionPlaceOrderAtBid_1()
  {
    pt_VarOptionPlaceOrderAtBid = GetStrRes(30971U);
  }

  internal static unsafe void Initialize_VarOptionPlaceOrderAtLast_1()
  {
    pt_VarOptionPlaceOrderAtLast = GetStrRes(30972U);
  }

  internal static unsafe void Initialize_VarOptionPlaceOrderAtLimit_1()
  {
    pt_VarOptionPlaceOrderAtLimit = GetStrRes(30973U);
  }

  internal static unsafe void Initialize_VarOptionPlaceOrderAtMarket_1()
  {
    pt_VarOptionPlaceOrderAtMarket = GetStrRes(30974U);
  }

  internal static unsafe void Initialize_VarOptionPlaceOrderAtStop_1()
  {
    pt_VarOptionPlaceOrderAtStop = GetStrRes(30975U);
  }

  internal static unsafe void Initialize_VarOptionPlaceOrderAtStopLimit_1()
  {
    pt_VarOptionPlaceOrderAtStopLimit = GetStrRes(30976U);
  }

  internal static unsafe void Initialize_VarPerQuantity_1()
  {
    pt_VarPerQuantity = GetStrRes(30977U);
  }

  internal static unsafe void Initialize_VarOptionPerQuantity_1()
  {
    pt_VarOptionPerQuantity = GetStrRes(30978U);
  }

  internal static unsafe void Initialize_VarQuantityWithMultiplier_1()
  {
    pt_VarQuantityWithMultiplier = GetStrRes(30979U);
  }

  internal static unsafe void Initialize_VarOptionRoute_1()
  {
    pt_VarOptionRoute = GetStrRes(30980U);
  }

  internal static unsafe void Initialize_VarSharesPrefix_1()
  {
    pt_VarSharesPrefix = GetStrRes(30981U);
  }

  internal static unsafe void Initialize_VarOptionSendLimit_1()
  {
    pt_VarOptionSendLimit = GetStrRes(30982U);
  }

  internal static unsafe void Initialize_VarConfLimitOrder_1()
  {
    pt_VarConfLimitOrder = GetStrRes(16390U);
  }

  internal static unsafe void Initialize_VarConfMarketOrder_1()
  {
    pt_VarConfMarketOrder = GetStrRes(16391U);
  }

  internal static unsafe void Initialize_VarConfOCOOrder_1()
  {
    pt_VarConfOCOOrder = GetStrRes(16392U);
  }

  internal static unsafe void Initialize_VarConfStopLimitOrder_1()
  {
    pt_VarConfStopLimitOrder = GetStrRes(16393U);
  }

  internal static unsafe void Initialize_VarConfStopOrder_1()
  {
    pt_VarConfStopOrder = GetStrRes(16394U);
  }

  internal static unsafe void Initialize_VarOptionConfMarketOrder_1()
  {
    pt_VarOptionConfMarketOrder = GetStrRes(16395U);
  }

  internal static unsafe void Initialize_VarOptionConfLimitOrder_1()
  {
    pt_VarOptionConfLimitOrder = GetStrRes(16396U);
  }

  internal static unsafe void Initialize_VarOptionConfOCOOrder_1()
  {
    pt_VarOptionConfOCOOrder = GetStrRes(48148U);
  }

  internal static unsafe void Initialize_VarOptionConfStopLimitOrder_1()
  {
    pt_VarOptionConfStopLimitOrder = GetStrRes(48149U);
  }

  /// <summary>
  /// True when the first pointer field is set.
  /// </summary>
  [return: MarshalAs(UnmanagedType.U1)]
  internal static unsafe Boolean CTLPropertiesNotEmpty(tslib.CTLProperties* pThis)
  {
    return *(void**)pThis != null;
  }

  /// <summary>
  /// Unlike its neighbours, this field is loaded through GetStringResource.
  /// </summary>
  internal static unsafe void Initialize_VarConfLimitStopOrder()
  {
    VarConfLimitStopOrder = GetStringResource(34345U);
  }

  internal static void ActionPropertiesToMarket(OrderAction action, Int32 assetType, ref char actionType, ref char openClose)
  {
    // Equities short and cover with their own action codes; every other asset type opens and
    // closes with buy and sell.
    Boolean bEquity = assetType == (Int32)AssetType.Equity;
    // An action outside these four cases leaves both ref outputs at whatever the caller passed in.
    switch (action)
    {
      // A plain buy opens a position ('B','O') and a plain sell closes one ('S','C'), whatever the
      // asset type.
      case OrderAction.Buy:
        actionType = 'B';
        openClose = 'O';
        break;
      case OrderAction.Sell:
        actionType = 'S';
        openClose = 'C';
        break;
      // Short sell maps to 'T' for equity and 'S' otherwise, always opening. Example: SellShort
      // for an equity gives actionType 'T', openClose 'O'.
      case OrderAction.SellShort:
        {
          char c;
          if (bEquity)
            c = 'T';
          else
            c = 'S';
          actionType = c;
          openClose = 'O';
        }
        break;
      // Buy to cover maps to 'C' for equity and 'B' otherwise, always closing.
      case OrderAction.BuyToCover:
        {
          char c;
          if (bEquity)
            c = 'C';
          else
            c = 'B';
          actionType = c;
          openClose = 'C';
        }
        break;
    }
  }

  internal static unsafe void HandleSymbolListReceived(SymbolAutoComplete.CWPFCallBackWrapper* wrapper, std.SymbolDescVector* symbolList)
  {
    // The wrapper keeps the target model pointer in its m_pModel field.
    UpdateSymbolAutoComplete(wrapper->m_pModel, symbolList);
  }

  /// <summary>
  /// Rebuilds the model's symbol auto-complete collection from a native vector, converting each
  /// native string to a managed string. The collection is cleared first, so an empty vector leaves
  /// it empty.
  /// </summary>
  internal static unsafe void UpdateSymbolAutoComplete(MixModeModel* pThis, std.SymbolDescVector* items)
  {
    CollectionProperty<SimpleClassProperty<SymbolInfo>> pAutoComplete = GetSymbolAutoComplete(pThis);
    // The batch update is started with true before the changes and ended with false after the last
    // Add.
    pAutoComplete.StartBatchUpdate(true);
    pAutoComplete.Clear();
    Int32 count = 0;
    // index is a byte offset from the vector's first entry. For a vector of three entries the loop
    // reads offsets 0, one entry size and two entry sizes.
    byte* begin = (byte*)items->_Myfirst;
    // The count is the byte distance between the vector's begin and end pointers divided by the
    // size of one symbol entry.
    if ((uint)(((byte*)items->_Mylast - begin) / sizeof(std.SymbolDesc)) > 0U)
    {
      Int32 index = 0;
      do
      {
        // Within an entry the symbol string comes first, then the description and the exchange
        // fields.
        String symbol = new String(GetStringChars((CTSString*)(begin + index)));
        SimpleClassProperty<SymbolInfo> symbolInfo = new SimpleClassProperty<SymbolInfo>("Value");
        symbolInfo.Value = new SymbolInfo();
        symbolInfo.Value.Symbol.Value = symbol;
        String exchange = new String(GetStringChars(&((std.SymbolDesc*)((byte*)items->_Myfirst + index))->m_strExchange));
        symbolInfo.Value.Exchange.Value = exchange;
        String description = new String(GetStringChars(&((std.SymbolDesc*)((byte*)items->_Myfirst + index))->m_strDescription));
        symbolInfo.Value.Description.Value = description;
        pAutoComplete.Add(symbolInfo);
        count++;
        // The entry count is recomputed from the vector on every pass, reloading begin each time,
        // rather than cached before the loop.
        index += sizeof(std.SymbolDesc);
        begin = (byte*)items->_Myfirst;
      } while ((uint)count < (uint)(((byte*)items->_Mylast - begin) / sizeof(std.SymbolDesc)));
    }
    pAutoComplete.StartBatchUpdate(false);
  }

  /// <summary>
  /// The model's second pointer field, at offset 4, is read as its customer interface, and the
  /// visibility flag is passed on only when one is present.
  /// </summary>
  internal static unsafe void SetIsVisible(MixModeModel* pThis, [MarshalAs(UnmanagedType.U1)] Boolean isVisible)
  {
    CCustomerInterface* pCustomer = *(CCustomerInterface**)((byte*)pThis + 4);
    if (pCustomer != null)
      CCustomerInterface_HandleWorkspacePanelVisibilityChanged(pCustomer, isVisible);
  }

  /// <summary>
  /// Creates the order bar properties on first use with a 1496-byte allocation, freed if the
  /// constructor throws. It then resets them, refreshes the order information, sets the STIB
  /// post-market flag to 1 or 0, and applies the order's market data.
  /// </summary>
  internal static unsafe void SetOrder(MixModeModel* pThis, Order order)
  {
    if (pThis->m_pOrderBarProperties == null)
    {
      COrderBarProperties* pMem = (COrderBarProperties*)@new(1496U);
      Boolean constructed = false;
      COrderBarProperties* pOBP;
      try
      {
        if (pMem != null)
          pOBP = COrderBarProperties_ctor(pMem, 0);
        else
          pOBP = null;
        constructed = true;
      }
      finally
      {
        if (!constructed)
          delete(pMem, 1496U);
      }
      pThis->m_pOrderBarProperties = pOBP;
    }
    ResetOrderBarProperties(pThis->m_pOrderBarProperties);
    // The order information holder is the model's m_OrderInformation field.
    OrderInformationHolder* orderInformation = &pThis->m_OrderInformation;
    RefreshOrderDetails(orderInformation, order);
    // The Int16 flag is 1 when STIB orders are allowed after the session close and 0 otherwise.
    GetOrderInformation(orderInformation).CanSupportPostMarketForSTIB.Value = (Int16)(IsSTIBOrderAllowedAfterSessionCloseOn() ? 1 : 0);
    SetMarketData(pThis, order.MarketData);
  }

  /// <summary>
  /// Empties the properties by removing the order at index 0 until none remain, then clears them if
  /// anything is still in use. It rebuilds the OSO tree before the OCO chain.
  /// </summary>
  internal static unsafe void UpdateOrderBarProperties(MixModeModel* pThis, COrderBarProperties* pOBP, Order order)
  {
    while (HasOrders(pOBP))
      RemoveOrder(pOBP, GetOrderAt(pOBP, 0U));
    if (GetUsed(pOBP) > 0)
      Clear(pOBP);
    UpdateOrderBarPropertiesOSO(pThis, pOBP, order);
    UpdateOrderBarPropertiesOCO(pThis, pOBP, order);
  }

  /// <summary>
  /// Depth-first: each OSO child gets its own order info, is added under pOBP, and then has its own
  /// children added under the new info. If A has child B and B has child C, then B sits under A and
  /// C under B.
  /// </summary>
  internal static unsafe void UpdateOrderBarPropertiesOSO(MixModeModel* pThis, COrderBarProperties* pOBP, Order order)
  {
    IEnumerator enumerator = order.OSOChildren.GetEnumerator();
    if (enumerator.MoveNext())
    {
      do
      {
        Order osoChild = (Order)enumerator.Current;
        COrderBarProperties* osoChildInfo = CreateOrderInfo(pThis, osoChild);
        COrderBarProperties* newChildInfo = AddChildOrder(pOBP, osoChildInfo);
        UpdateOrderBarPropertiesOSO(pThis, newChildInfo, osoChild);
      }
      while (enumerator.MoveNext());
    }
  }

  /// <summary>
  /// Links the OCO list as a chain rather than as siblings. For [X, Y, Z], X is added to pOBP, Y to
  /// X's info and Z to Y's info. A null or empty list adds nothing.
  /// </summary>
  internal static unsafe void UpdateOrderBarPropertiesOCO(MixModeModel* pThis, COrderBarProperties* pOBP, Order order)
  {
    LinkedListNode<Order> ocoNode;
    COrderBarProperties* parent, currentParent;
    if ((order.OCO != null) && (order.OCO.Count != 0))
    {
      ocoNode = order.OCO.First;
      if (ocoNode != null)
      {
        do
        {
          parent = CreateOrderInfo(pThis, ocoNode.Value);
          currentParent = AddOCOOrder(pOBP, parent);
          ocoNode = ocoNode.Next;
          // The break on the last node leaves pOBP on the previous parent, so the next pass is
          // never reached.
          if (ocoNode == null)
            break;
          pOBP = currentParent;
        }
        while (true);
      }
    }
  }

  internal static unsafe void SetClosePositionAction(MixModeModel* pThis, SimpleValueProperty<int> closeAction)
  {
    // The close-action holder is the model's m_ClosePositionAction; Enable is set only after the
    // property has been attached.
    IntPropertyHolder* closeActionHolder = &pThis->m_ClosePositionAction;
    // Attaches the property to the holder. GetPropertyIfSet then returns null when nothing was
    // attached, and the enable step is skipped.
    Initialize(closeActionHolder, closeAction);
    if (GetPropertyIfSet(closeActionHolder) != null)
      GetProperty(closeActionHolder).Enable = CanModifyOrder(pThis);
  }

  internal static unsafe void SetConnectionState(MixModeModel* pThis, SimpleValueProperty<int> connectionState)
  {
    // The connection-state holder is m_ConnectionState; its value is written only when a customer
    // interface is present, otherwise it keeps its previous value.
    IntPropertyHolder* connectionStateHolder = &pThis->m_ConnectionState;
    Initialize(connectionStateHolder, connectionState);
    if (GetPropertyIfSet(connectionStateHolder) != null)
    {
      GetProperty(connectionStateHolder).Enable = true;
      CCustomerInterface* pCustomer = pThis->m_pCustomer;
      if (pCustomer != null)
        GetProperty(connectionStateHolder).Value = CCustomerInterface_IsConnected(pCustomer) ? 1 : 0;
    }
  }

  /// <summary>
  /// The message is dropped when no last-message property is attached; otherwise it is copied into
  /// a managed string and set as the property value.
  /// </summary>
  internal static unsafe void SetLegacyWarningMessage(MixModeModel* pThis, char* szMessage)
  {
    StringPropertyHolder* lastMessageHolder = &pThis->m_LastMessage;
    if (GetPropertyIfSet(lastMessageHolder) != null)
    {
      String warning = new String(szMessage);
      GetProperty(lastMessageHolder).Value = warning;
    }
  }

  internal static unsafe void SetCancelAction(MixModeModel* pThis, SimpleValueProperty<int> cancelAction)
  {
    // The cancel-action holder is m_CancelAction; like the close action, it is enabled only when
    // the order can be modified.
    IntPropertyHolder* cancelActionHolder = &pThis->m_CancelAction;
    Initialize(cancelActionHolder, cancelAction);
    if (GetPropertyIfSet(cancelActionHolder) != null)
      GetProperty(cancelActionHolder).Enable = CanModifyOrder(pThis);
  }
}
