/*
 * Holds the quote fields of one symbol as named bindable properties. Each one is created in the
 * constructor, passed through Notifier's Child and stored. Prices are doubles; directions and
 * basecode are shorts; exchange, category, tick, sizes and option type are ints; root and base
 * symbol are strings. Module1 reads Category to map the order's action and reads PriceScale and
 * MinMove to snap prices. MixModeModel.MarketDataPropertyChanged reprices only on the names "Bid",
 * "Ask" and "Last".
 */
namespace QuadaRo.Domain.OX.Managed
{
    /// <summary>
    /// The live quote of the order's symbol, as the platform pushes it.
    /// </summary>
    public class MarketData : Notifier
    {
        public MarketData()
        {
            // "Bid", "Ask" and "Last" are the strings that MarketDataPropertyChanged tests before
            // calling PriceChanged.
            Bid = Child(new SimpleValueProperty<double>("Bid"));
            Ask = Child(new SimpleValueProperty<double>("Ask"));
            Last = Child(new SimpleValueProperty<double>("Last"));
            High = Child(new SimpleValueProperty<double>("High"));
            Low = Child(new SimpleValueProperty<double>("Low"));
            Change = Child(new SimpleValueProperty<double>("Change"));
            Previous = Child(new SimpleValueProperty<double>("Previous"));
            // PriceScale is a double while MinMove is an int. SnapPrice leaves prices unsnapped
            // when either one is 0.
            PriceScale = Child(new SimpleValueProperty<double>("PriceScale"));
            StrikePrice = Child(new SimpleValueProperty<double>("StrikePrice"));
            PointValue = Child(new SimpleValueProperty<double>("PointValue"));
            NetChangePct = Child(new SimpleValueProperty<double>("NetChangePct"));
            Basecode = Child(new SimpleValueProperty<short>("Basecode"));
            BidDirection = Child(new SimpleValueProperty<short>("BidDirection"));
            AskDirection = Child(new SimpleValueProperty<short>("AskDirection"));
            Exchange = Child(new SimpleValueProperty<int>("Exchange"));
            // Category is an int. FillOrderInfo passes it on to map the order's action, and hosts
            // set it from the AssetType enum cast to int.
            Category = Child(new SimpleValueProperty<int>("Category"));
            MinMove = Child(new SimpleValueProperty<int>("MinMove"));
            BidSize = Child(new SimpleValueProperty<int>("BidSize"));
            AskSize = Child(new SimpleValueProperty<int>("AskSize"));
            OptionType = Child(new SimpleValueProperty<int>("OptionType"));
            SymbolRoot = Child(new SimpleClassProperty<string>("SymbolRoot"));
            BaseSymbol = Child(new SimpleClassProperty<string>("BaseSymbol"));
        }

        /// <summary>
        /// Every setter is private, so each property object is fixed after construction and only
        /// its value changes.
        /// </summary>
        public SimpleValueProperty<double> Bid { get; private set; }
        public SimpleValueProperty<double> Ask { get; private set; }
        public SimpleValueProperty<double> Last { get; private set; }
        public SimpleValueProperty<double> High { get; private set; }
        public SimpleValueProperty<double> Low { get; private set; }
        public SimpleValueProperty<double> Change { get; private set; }
        public SimpleValueProperty<double> Previous { get; private set; }
        public SimpleValueProperty<double> PriceScale { get; private set; }
        public SimpleValueProperty<double> StrikePrice { get; private set; }
        public SimpleValueProperty<double> PointValue { get; private set; }
        public SimpleValueProperty<double> NetChangePct { get; private set; }
        public SimpleValueProperty<short> Basecode { get; private set; }
        public SimpleValueProperty<short> BidDirection { get; private set; }
        public SimpleValueProperty<short> AskDirection { get; private set; }
        public SimpleValueProperty<int> Exchange { get; private set; }
        public SimpleValueProperty<int> Category { get; private set; }
        public SimpleValueProperty<int> MinMove { get; private set; }
        public SimpleValueProperty<int> BidSize { get; private set; }
        public SimpleValueProperty<int> AskSize { get; private set; }
        public SimpleValueProperty<int> OptionType { get; private set; }
        public SimpleClassProperty<string> SymbolRoot { get; private set; }
        public SimpleClassProperty<string> BaseSymbol { get; private set; }
    }
}
