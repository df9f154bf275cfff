namespace QuadaRo.Domain.OX.Managed
{
    /// <summary>
    /// Order bar preferences of one asset type: the defaults a new order takes, whether the limit
    /// price sticks or follows the last price, and whether accounts show their aliases.
    /// </summary>
    public class Preferences
    {
        public Preferences()
        {
            Quantity = new SimpleValueProperty<double>("Quantity");
            Duration = new SimpleClassProperty<string>("Duration");
            Route = new SimpleClassProperty<string>("Route");
            StickyPrice = new SimpleValueProperty<bool>("StickyPrice");
            ShowAccountAlias = new SimpleValueProperty<bool>("ShowAccountAlias");
        }

        public SimpleValueProperty<double> Quantity { get; private set; }
        public SimpleClassProperty<string> Duration { get; private set; }
        public SimpleClassProperty<string> Route { get; private set; }
        public SimpleValueProperty<bool> StickyPrice { get; private set; }
        public SimpleValueProperty<bool> ShowAccountAlias { get; private set; }

        /// <summary>
        /// Takes every value that other holds; values other lacks are kept.
        /// </summary>
        public void SetValue(Preferences other)
        {
            if (other.Quantity.HasValue) Quantity.Value = other.Quantity.Value;
            if (other.Duration.HasValue) Duration.Value = other.Duration.Value;
            if (other.Route.HasValue) Route.Value = other.Route.Value;
            if (other.StickyPrice.HasValue) StickyPrice.Value = other.StickyPrice.Value;
            if (other.ShowAccountAlias.HasValue) ShowAccountAlias.Value = other.ShowAccountAlias.Value;
        }
    }
}
