namespace QuadaRo.Domain.OX.Managed
{
    /// <summary>
    /// One leg of a multi-leg order; its changes go to the model's TsLegChanged.
    /// </summary>
    public class OrderLeg : Notifier
    {
    }
}
