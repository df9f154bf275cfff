/*
 * Collects one symbol's texts and numbers as bindable properties, each created unset by the
 * constructor and passed through Child before it is stored. Description hands back the SymbolDesc
 * object itself, so a value set through either name is read through both.
 */
namespace QuadaRo.Domain.OX.Managed
{
    /// <summary>
    /// A symbol with its texts: the order's symbol, and an entry of the symbols-info list.
    /// </summary>
    public class SymbolInfo : Notifier
    {
        public SymbolInfo()
        {
            Symbol = Child(new SimpleClassProperty<string>("Symbol"));
            SymbolDesc = Child(new SimpleClassProperty<string>("SymbolDesc"));
            SymbolName = Child(new SimpleClassProperty<string>("SymbolName"));
            Exchange = Child(new SimpleClassProperty<string>("Exchange"));
            // The double and short properties read 0 while unset, so HasValue is what tells a
            // factor or lot of 0 apart from one never sent.
            SymbolWinningFactor = Child(new SimpleValueProperty<double>("SymbolWinningFactor"));
            SymbolLoosingFactor = Child(new SimpleValueProperty<double>("SymbolLoosingFactor"));
            MinLot = Child(new SimpleValueProperty<double>("MinLot"));
            CustomSymbolAttribute = Child(new SimpleValueProperty<short>("CustomSymbolAttribute"));
            TradingSessionIndicator = Child(new SimpleValueProperty<short>("TradingSessionIndicator"));
        }

        /// <summary>
        /// Each setter is private, so the property objects are fixed after construction and callers
        /// change only their Value.
        /// </summary>
        public SimpleClassProperty<string> Symbol { get; private set; }
        public SimpleClassProperty<string> SymbolDesc { get; private set; }
        public SimpleClassProperty<string> SymbolName { get; private set; }
        public SimpleClassProperty<string> Exchange { get; private set; }
        public SimpleValueProperty<double> SymbolWinningFactor { get; private set; }
        public SimpleValueProperty<double> SymbolLoosingFactor { get; private set; }
        public SimpleValueProperty<double> MinLot { get; private set; }
        public SimpleValueProperty<short> CustomSymbolAttribute { get; private set; }
        public SimpleValueProperty<short> TradingSessionIndicator { get; private set; }

        /// <summary>
        /// The symbol's description: the same property as SymbolDesc.
        /// </summary>
        public SimpleClassProperty<string> Description
        {
            get { return SymbolDesc; }
        }
    }
}
