/*
 * Declares callbacks for a reset and for toggling alias display, the lot-selection list and the
 * sell and buy buttons, each bool crossing interop as one byte.
 */
using System.Runtime.InteropServices;

namespace QuadaRo.Domain.OX
{
	public interface IBridgeManaged
	{		
		void FireReset();	
		void ShowAliasChanged([MarshalAs(UnmanagedType.U1)] bool m_bShowAlias);
		void EnableLotSelectionList([MarshalAs(UnmanagedType.U1)] bool bEnable);
		void EnableSellButton([MarshalAs(UnmanagedType.U1)] bool bEnable);
		void EnableBuyButton([MarshalAs(UnmanagedType.U1)] bool bEnable);
	}
}
