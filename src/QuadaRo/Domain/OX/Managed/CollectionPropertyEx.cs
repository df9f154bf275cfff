namespace QuadaRo.Domain.OX.Managed
{
    /// <summary>
    /// A list of whole domain objects (positions, orders) rather than of single properties.
    /// </summary>
    public class CollectionPropertyEx<T> : CollectionProperty<T>
    {
        public CollectionPropertyEx(string name) : base(name)
        {
        }
    }
}
