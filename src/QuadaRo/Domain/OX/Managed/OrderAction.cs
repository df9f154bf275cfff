/*
 * Order sides; their names fill the action list and are parsed back.
 */
namespace QuadaRo.Domain.OX.Managed
{
    public enum OrderAction
    {
        Buy,
        Sell,
        SellShort,
        BuyToCover,
    }
}
