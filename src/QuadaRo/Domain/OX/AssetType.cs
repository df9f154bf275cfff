/*
 * Enumerates asset kinds; default value zero is Future, not Unknown.
 */
namespace QuadaRo.Domain.OX
{	
	public enum AssetType
	{
		Future = 0,
		Equity = 2,
		StockOption = 3,
		IndexOption = 8,
		Spread=11,
		Forex= 12, 
		Unknown  =0xFE,
	};
}//namespace
