// Stand-in for the C runtime, Win32, OLE (BSTR/VARIANT), MFC, ATL, the STL and the platform's
// string library, as the module calls them. Each does its work on this machine with managed or
// HGlobal memory; it is not the vendors' code.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

internal unsafe partial class Module1
{
  private static readonly List<IntPtr> s_exitFunctions = new List<IntPtr>();
  private static CRuntimeClass* s_pObjectClass;

  internal static void* @new(UInt32 size)
  {
    return (void*)Marshal.AllocHGlobal((IntPtr)(size == 0U ? 1U : size));
  }

  internal static void delete(void* p)
  {
    if (p != null)
      Marshal.FreeHGlobal((IntPtr)p);
  }

  internal static void delete(void* p, UInt32 size)
  {
    delete(p);
  }

  internal static void DeleteArray(sbyte* p)
  {
    delete(p);
  }

  /// <summary>
  /// When count exceeds destSize, the C runtime's memcpy_s zeroes the destination and returns
  /// ERANGE; here Buffer.MemoryCopy throws ArgumentOutOfRangeException instead, and every call that
  /// returns gives 0.
  /// </summary>
  internal static Int32 memcpy_s(void* dest, UInt32 destSize, void* src, UInt32 count)
  {
    Buffer.MemoryCopy(src, dest, destSize, count);
    return 0;
  }

  /// <summary>
  /// Keeps the function and runs every kept function, last first, when the process exits.
  /// </summary>
  internal static Int32 _atexit_m(delegate*<void> function)
  {
    lock (s_exitFunctions)
    {
      if (s_exitFunctions.Count == 0)
        AppDomain.CurrentDomain.ProcessExit += (sender, e) =>
        {
          for (int i = s_exitFunctions.Count - 1; i >= 0; i--)
            ((delegate*<void>)s_exitFunctions[i])();
        };
      s_exitFunctions.Add((IntPtr)function);
    }
    return 0;
  }

  internal static void ___CxxCallUnwindDelDtor(delegate*<void*, void> destructor, void* p)
  {
    destructor(p);
  }

  internal static void _invalid_parameter_noinfo_noreturn()
  {
    // The C runtime's default handler ends the process here; this stub throws ArgumentException,
    // which a caller can catch.
    throw new ArgumentException("Invalid parameter");
  }

  internal static void ThrowAllocationOverflow()
  {
    throw new OverflowException("Allocation size overflow");
  }

  internal static void _com_issue_error(Int32 hr)
  {
    throw new COMException("HRESULT 0x" + hr.ToString("X8"), hr);
  }

  // A BSTR is a length prefix (bytes, 4 bytes wide) followed by the characters and a NUL.
  internal static char* SysAllocStringByteLen(sbyte* psz, UInt32 len)
  {
    byte* block = (byte*)@new(len + 6U);
    *(UInt32*)block = len;
    if (psz != null)
      Buffer.MemoryCopy(psz, block + 4, len, len);
    block[4 + len] = 0;
    block[5 + len] = 0;
    return (char*)(block + 4);
  }

  internal static char* SysAllocString(char* s)
  {
    if (s == null)
      return null;
    return SysAllocStringByteLen((sbyte*)s, (UInt32)new String(s).Length * 2U);
  }

  internal static UInt32 SysStringByteLen(char* bstr)
  {
    return bstr == null ? 0U : *((UInt32*)bstr - 1);
  }

  internal static void SysFreeString(char* bstr)
  {
    if (bstr != null)
      delete((UInt32*)bstr - 1);
  }

  internal static char* ConvertStringToBSTR(sbyte* s)
  {
    if (s == null)
      return null;
    fixed (char* chars = new String(s))
      return SysAllocString(chars);
  }

  internal static void VariantInit(tagVARIANT* v)
  {
    v->vt = (UInt16)VarEnum.VT_EMPTY;
    v->value = 0;
  }

  internal static Int32 VariantClear(tagVARIANT* v)
  {
    // Only a BSTR is freed: unlike OLE's VariantClear, interface pointers are not released and
    // arrays are not destroyed; every other type is just reset to VT_EMPTY.
    if (v->vt == (UInt16)VarEnum.VT_BSTR)
      SysFreeString((char*)v->value);
    VariantInit(v);
    return 0;
  }

  internal static Int32 VariantCopy(tagVARIANT* dest, tagVARIANT* src)
  {
    VariantClear(dest);
    *dest = *src;
    // Only a BSTR is duplicated; any other payload, interfaces included, is copied bitwise with no
    // AddRef, unlike OLE's VariantCopy.
    if (src->vt == (UInt16)VarEnum.VT_BSTR)
    {
      char* copy = (char*)src->value;
      dest->value = (long)SysAllocStringByteLen((sbyte*)copy, SysStringByteLen(copy));
    }
    return 0;
  }

  internal static UInt32 GetTickCount()
  {
    return (UInt32)Environment.TickCount;
  }

  /// <summary>
  /// Win32 default metrics at 96 dpi; 21 is SM_CXHSCROLL, the width of a scroll-bar arrow.
  /// </summary>
  internal static Int32 GetSystemMetrics(Int32 index)
  {
    // Any index but 21 gives 0 here, where Win32 answers each defined metric.
    return index == 21 ? 17 : 0;
  }

  internal static String GetArialSubstituteFontName()
  {
    return "Arial";
  }

  internal static void Release(_bstr_t.Data_t* data)
  {
    if (--data->m_RefCount == 0)
    {
      Free(data);
      delete(data);
    }
  }

  internal static void DestroyString(ATL.CStringT* s)
  {
    delete(s->m_pszData);
    s->m_pszData = null;
  }

  internal static void AssignString(ATL.CStringT* s, char* value)
  {
    DestroyString(s);
    s->m_pszData = (char*)Marshal.StringToHGlobalUni(new String(value));
  }

  internal static char* GetStringChars(CTSString* s)
  {
    return ((ATL.CStringT*)s)->m_pszData;
  }

  internal static void FreeContainerProxy(void* proxy)
  {
    delete(proxy);
  }

  internal static CRuntimeClass* CObject_GetBaseClass()
  {
    if (s_pObjectClass == null)
    {
      s_pObjectClass = (CRuntimeClass*)@new((UInt32)sizeof(CRuntimeClass));
      s_pObjectClass->m_lpszClassName = (sbyte*)Marshal.StringToHGlobalAnsi("CObject");
      s_pObjectClass->m_nObjectSize = sizeof(CObject);
    }
    return s_pObjectClass;
  }

  /// <summary>
  /// The command target holds nothing of its own here, so its destructor has nothing to free.
  /// </summary>
  internal static void CCmdTarget_dtor(CCmdTarget* pThis)
  {
  }
}

internal unsafe struct _bstr_t
{
  internal Data_t* m_Data;

  internal struct Data_t
  {
    internal char* m_wstr;
    internal sbyte* m_str;
    internal UInt32 m_RefCount;
  }
}

internal struct tagVARIANT
{
  internal UInt16 vt;
  internal UInt16 wReserved1, wReserved2, wReserved3;
  internal long value;
}

internal struct _variant_t
{
  internal tagVARIANT m_variant;
}

internal struct CObject
{
  internal IntPtr m_pVTable;
}

internal unsafe struct CRuntimeClass
{
  internal sbyte* m_lpszClassName;
  internal Int32 m_nObjectSize;
}

internal struct CCmdTarget
{
  internal CObject m_base;
}

internal struct CException
{
  internal CObject m_base;
}

internal struct IDispatch
{
  internal IntPtr m_pVTable;
}

internal struct CTSString
{
  internal ATL.CStringT m_string;
}

namespace ATL
{
  internal unsafe struct CStringT
  {
    internal char* m_pszData;
  }
}

namespace tslib
{
  internal unsafe struct auto_bstr
  {
    internal char* m_bstr;
  }

  internal unsafe struct CTLProperties
  {
    internal void* m_pProperties;
  }
}

namespace std
{
  internal unsafe struct IteratorBase
  {
    internal void* m_pContainer;
    internal void* m_pProxy;
  }

  internal unsafe struct ConstIterator
  {
    internal IteratorBase m_base;
  }

  internal unsafe struct Iterator
  {
    internal IteratorBase m_base;
  }

  internal struct Allocator
  {
  }

  internal struct StringVal
  {
    internal unsafe struct _Bxty
    {
      internal fixed char _Buf[8];
    }
  }

  /// <summary>
  /// One entry of a symbol lookup answer.
  /// </summary>
  internal struct SymbolDesc
  {
    internal CTSString m_strSymbol;
    internal CTSString m_strDescription;
    internal CTSString m_strExchange;
  }

  internal unsafe struct SymbolDescVector
  {
    internal SymbolDesc* _Myfirst;
    internal SymbolDesc* _Mylast;
    internal SymbolDesc* _Myend;
  }
}
