/*
 * Limit and StopLimit carry a limit price; Stop and StopLimit a trigger.
 */
namespace QuadaRo.Domain.OX.Managed
{
    public enum OrderType
    {
        Market,
        Limit,
        Stop,
        StopLimit,
    }
}
