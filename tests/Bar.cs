using System;
using System.ComponentModel.Composition.Hosting;
using QuadaRo.Domain.OX;
using QuadaRo.Domain.OX.Managed;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace QuadaRo.Domain.OX.Tests
{
    /// <summary>
    /// A platform with one equity account and symbol, and the model as MEF composes it.
    /// </summary>
    public class Bar : IDisposable
    {
        public readonly CompositionContainer Container = new CompositionContainer(new AssemblyCatalog(typeof(IOXDataModel).Assembly));
        public readonly OrderDataModel Model;
        public readonly PlatformSymbol Msft;
        public Order Order;

        public Bar()
        {
            TradingPlatform.Reset();
            TradingPlatform.AddAccount("ACC1", "Zulu", AssetType.Equity, "BRK");
            Msft = TradingPlatform.AddSymbol("MSFT", "Microsoft", "NASDAQ");
            Msft.Category = (int)AssetType.Equity;
            Msft.Bid = 10.25;
            Msft.Ask = 10.5;
            Msft.Last = 10.4;
            Model = (OrderDataModel)Container.GetExportedValue<IOXDataModel>();
            Model.InitOrder(out Order);
        }

        /// <summary>
        /// Connected, with a limit buy of 100 MSFT for ACC1 on the bar.
        /// </summary>
        public Bar Ready()
        {
            TradingPlatform.Connect(1);
            Order.Symbol.Symbol.Value = "MSFT";
            Order.Account.Value = "ACC1";
            Order.Quantity.Value = 100;
            Order.Type.Value = OrderType.Limit;
            Order.LimitPrice.Value = 10.25;
            return this;
        }

        /// <summary>
        /// The model behind OrderDataModel, for the rules that the bar reaches only inside it.
        /// </summary>
        internal unsafe MixModeModel* Native
        {
            get { return ((CCustomerInterface*)TradingPlatform.s_clients[0])->m_pMixModeModel; }
        }

        public void Dispose()
        {
            Container.Dispose();
        }
    }
}
