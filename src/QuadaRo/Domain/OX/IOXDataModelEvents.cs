using System;
using System.Runtime.InteropServices;

namespace QuadaRo.Domain.OX
{
    //must have event matching this signature
    public delegate void OnReset(object sender, EventArgs e);

    /// <summary>
    /// The bool marshals as one byte to match the bridge calls that raise these events.
    /// </summary>
    public delegate void OnShowAliasChanged(object sender, [MarshalAs(UnmanagedType.U1)] bool show);
    public delegate void OnSellStatusChanged(object sender, [MarshalAs(UnmanagedType.U1)] bool value);
    public delegate void OnBuyStatusChanged(object sender, [MarshalAs(UnmanagedType.U1)] bool value);


    //controller/manager class should implement this interface and subscribe to above events
    public interface IOXDataModelEvents
    {        
        event OnReset Reset;
        event OnShowAliasChanged AliasChanged;
        event OnSellStatusChanged SellStatusChanged;
        event OnBuyStatusChanged BuyStatusChanged;
    }
}
