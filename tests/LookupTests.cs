/*
 * Checks symbol lookup: StartLookup fills the symbols info list obtained earlier with the platform
 * symbols that match the typed text, regardless of case.
 */
using System.Linq;
using QuadaRo.Domain.OX.Managed;
using Xunit;

namespace QuadaRo.Domain.OX.Tests
{
    public class LookupTests
    {
        [Fact]
        public void LookupFillsTheSymbolsInfoListMostRecentlyUsedFirst()
        {
            using (Bar bar = new Bar())
            {
                TradingPlatform.AddSymbol("MSTR", "MicroStrategy", "NASDAQ");
                TradingPlatform.AddSymbol("MS", "Morgan Stanley", "NYSE");
                TradingPlatform.AddSymbol("AAPL", "Apple", "NASDAQ");
                CollectionProperty<SimpleClassProperty<SymbolInfo>> symbols;
                bar.Model.GetSymbolsInfo(out symbols);
                bar.Model.StartLookup("ms");
                // With no recent symbols, the matches come out in alphabetical order.
                Assert.Equal(new[] { "MS Morgan Stanley NYSE", "MSFT Microsoft NASDAQ", "MSTR MicroStrategy NASDAQ" },
                    symbols.Value.Select(s => s.Value.Symbol.Value + " " + s.Value.Description.Value + " " + s.Value.Exchange.Value));
                bar.Model.AddToMRU("MSTR");
                bar.Model.StartLookup("MS");
                // After AddToMRU, MSTR comes first and the rest stay alphabetical.
                Assert.Equal(new[] { "MSTR", "MS", "MSFT" }, symbols.Value.Select(s => s.Value.Symbol.Value));
                bar.Model.StartLookup("ZZ");
                // Text with no match empties the same list.
                Assert.Empty(symbols.Value);
            }
        }
    }
}
