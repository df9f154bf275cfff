/*
 * Holds one order's fields as named property objects and turns a change to any of them into a
 * PropertyChanged on the order itself. The constructor creates each property once and subscribes
 * to it, and the private setters keep those instances for the order's life, so callers change a
 * field through its Value and never replace it. Scalar fields raise their own name through
 * Notifier.Child, while the symbol forwards its own event names. Market data and the OSO and OCO
 * collections raise nothing on the order.
 */
using System.Collections.Generic;

namespace QuadaRo.Domain.OX.Managed
{
    /// <summary>
    /// The bar's order, an order of the orders list, or an OSO child or OCO partner of another.
    /// A change to its symbol is raised as "Symbol".
    /// </summary>
    public class Order : Notifier
    {
        public Order()
        {
            // Child subscribes before it returns, so the string passed to each property is the
            // exact name the order raises when that property's Value changes.
            OrderId = Child(new SimpleClassProperty<string>("OrderId"));
            Symbol = new SymbolInfo();
            // The symbol's events are forwarded under whatever name the symbol raised, not passed
            // through Child.
            Symbol.PropertyChanged += (sender, e) => Raise(e.PropertyName);
            Account = Child(new SimpleClassProperty<string>("Account"));
            Quantity = Child(new SimpleValueProperty<double>("Quantity"));
            Action = Child(new SimpleValueProperty<OrderAction>("Action"));
            Type = Child(new SimpleValueProperty<OrderType>("Type"));
            LimitPrice = Child(new SimpleValueProperty<double>("LimitPrice"));
            StopPrice = Child(new SimpleValueProperty<double>("StopPrice"));
            Duration = Child(new SimpleClassProperty<string>("Duration"));
            Route = Child(new SimpleClassProperty<string>("Route"));
            FundSource = Child(new SimpleClassProperty<string>("FundSource"));
            TaxationMethod = Child(new SimpleClassProperty<string>("TaxationMethod"));
            PostMarketHoursOrder = Child(new SimpleValueProperty<int>("PostMarketHoursOrder"));
            CanSupportPostMarketForSTIB = Child(new SimpleValueProperty<short>("CanSupportPostMarketForSTIB"));
            // Market data is not subscribed, so price changes raise nothing on the order.
            MarketData = new MarketData();
            // Adding to or removing from these collections raises nothing on the order.
            OSOChildren = new List<Order>();
            OCO = new LinkedList<Order>();
        }

        public SimpleClassProperty<string> OrderId { get; private set; }
        public SymbolInfo Symbol { get; private set; }
        public SimpleClassProperty<string> Account { get; private set; }
        public SimpleValueProperty<double> Quantity { get; private set; }
        public SimpleValueProperty<OrderAction> Action { get; private set; }
        public SimpleValueProperty<OrderType> Type { get; private set; }
        public SimpleValueProperty<double> LimitPrice { get; private set; }
        public SimpleValueProperty<double> StopPrice { get; private set; }
        public SimpleClassProperty<string> Duration { get; private set; }
        public SimpleClassProperty<string> Route { get; private set; }
        public SimpleClassProperty<string> FundSource { get; private set; }
        public SimpleClassProperty<string> TaxationMethod { get; private set; }
        public SimpleValueProperty<int> PostMarketHoursOrder { get; private set; }
        public SimpleValueProperty<short> CanSupportPostMarketForSTIB { get; private set; }
        public MarketData MarketData { get; private set; }

        /// <summary>
        /// Orders sent when this one fills.
        /// </summary>
        public List<Order> OSOChildren { get; private set; }

        /// <summary>
        /// Orders that cancel each other with this one, each chained under the one before it.
        /// </summary>
        public LinkedList<Order> OCO { get; private set; }
    }
}
