// The host's part: fills the platform stand-in, composes the order bar's data model with MEF as
// the host's locator does, and uses it as the bar would.
using System;
using System.ComponentModel.Composition.Hosting;
using QuadaRo.Domain.OX;
using QuadaRo.Domain.OX.Managed;

internal static class Program
{
    private static void Main()
    {
        TradingPlatform.AddAccount("ACC1", "Main", AssetType.Equity, "BRK");
        PlatformSymbol msft = TradingPlatform.AddSymbol("MSFT", "Microsoft Corp", "NASDAQ");
        msft.Category = (int)AssetType.Equity;
        msft.Bid = 410.25; msft.Ask = 410.3; msft.Last = 410.27;
        TradingPlatform.UserName = "trader";

        // The catalog covers only the domain assembly, so the model is whichever part there
        // exports IOXDataModel.
        using (CompositionContainer container = new CompositionContainer(new AssemblyCatalog(typeof(IOXDataModel).Assembly)))
        {
            IOXDataModel model = container.GetExportedValue<IOXDataModel>();
            Order order;
            model.InitOrder(out order);
            Console.WriteLine("Model: {0}; order: symbol '{1}', quantity {2}", model.GetType().Name, order.Symbol.Symbol.Value, order.Quantity.Value);
            Console.WriteLine("Logon: {0}", model.GetLogonInfo().Value.UserName.Value);

            // The state and the buy button are read after connecting, so they show the connected
            // case.
            TradingPlatform.Connect(1);
            Console.WriteLine("Connection state: {0}; buy enabled: {1}", model.ConnectionState().Value, model.IsBuyButtonEnabled());

            order.Symbol.Symbol.Value = "MSFT";
            msft.Last = 410.5;
            TradingPlatform.Publish("MSFT");
            Console.WriteLine("MSFT bid {0} ask {1} last {2}", order.MarketData.Bid.StringValue, order.MarketData.Ask.StringValue, order.MarketData.Last.StringValue);

            order.Account.Value = "ACC1";
            order.Quantity.Value = 100;
            order.Type.Value = OrderType.Limit;
            // This price goes through FillOrderInfo, which snaps it onto the quote's tick grid
            // only when PriceScale and MinMove are both non-zero.
            order.LimitPrice.Value = 410.123;
            string error;
            Console.WriteLine("Sent: {0} {1}", model.SendOrder(out error), error);
            foreach (PlatformOrder sent in TradingPlatform.Orders)
                Console.WriteLine("Platform order: {0}", ((OrderDataModel)model).GetOrderString(sent.Id));

            ((IDisposable)model).Dispose();
        }
    }
}
