/*
 * Plain holder for one position row, which NewPosition fills and SetSortedPositions sorts by
 * symbol, then by account.
 */
namespace QuadaRo.Domain.OX.Managed
{
    /// <summary>
    /// A position; Account shows the alias while aliases are shown.
    /// </summary>
    public class PositionInfo
    {
        /// <summary>
        /// Unlike Order, it subscribes to nothing and raises no events, so changing a field after
        /// the list is filled raises nothing on the position.
        /// </summary>
        public PositionInfo()
        {
            Symbol = new SimpleClassProperty<string>("Symbol");
            Account = new SimpleClassProperty<string>("Account");
            Quantity = new SimpleValueProperty<double>("Quantity");
            OpenPL = new SimpleValueProperty<double>("OpenPL");
        }

        public SimpleClassProperty<string> Symbol { get; private set; }
        public SimpleClassProperty<string> Account { get; private set; }
        public SimpleValueProperty<double> Quantity { get; private set; }
        public SimpleValueProperty<double> OpenPL { get; private set; }
    }
}
