/*
 * Writes quote, contract and symbol fields into objects reached through Mix(pThis) and
 * Symbol(pThis), and keeps collections of accounts, account info, preferences and symbol info
 * keyed by AssetType. Most setters return without effect when the target object or property is
 * null, so values that arrive before the model is bound are dropped. Lookup methods create and
 * insert an empty collection the first time a key is asked for, then fill it through
 * SetSortedAccounts while it has no value. MarketDataChanged responds to a changed market-data
 * property by re-rendering display strings with the symbol's basecode, or by re-running
 * preference, account and category setup. ReverseRoundPrice snaps a price onto the tick grid,
 * choosing the rounding direction from the order action, the order type and the reverse flag.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace QuadaRo.Domain.OX.Managed
{
    unsafe internal partial class MixModeModelAll
    {
        /// <summary>
        /// The value goes into Bid; there is no separate base-quote field here, and a null Mix
        /// object makes the call do nothing.
        /// </summary>
        internal static void SetBaseQuoteInfo(MixModeModel* pThis, double d)
        {
            if(Mix(pThis)==null)return;
            Mix(pThis).Bid.Value=d;
        }
        internal static void SetBasecode(MixModeModel* pThis, short basecode)
        {
            if(Mix(pThis)==null)return;
            Mix(pThis).Basecode.Value=basecode;
        }
        internal static void SetExchange(MixModeModel* pThis, int nExchange)
        {
            if( Mix(pThis)==null)return;
            Mix(pThis).Exchange.Value=nExchange;
        }
        internal static void SetAsk(MixModeModel* pThis, double d)
        {
            if(Mix(pThis)==null )return;
            Mix(pThis).Ask.Value=d;
        }
        internal static void SetLast(MixModeModel* pThis, double d)
        {
            if(Mix(pThis)==null )return;
            Mix(pThis).Last.Value=d;
        }
        internal static void SetCategory(MixModeModel* pThis, int l)
        {
            // Only the asset types future, equity, stock option, index option and forex are
            // stored. Any other value is dropped and keeps the previous category.
            switch(l)
            {
                case (int)AssetType.Equity:
                case (int)AssetType.StockOption:
                case (int)AssetType.IndexOption:
                case (int)AssetType.Future:
                case (int)AssetType.Forex:
                    // The null check runs only inside the accepted cases, so an unsupported
                    // category returns before Mix is looked at.
                    if(Mix(pThis)==null)return;
                    Mix(pThis).Category.Value=l;
                   break;

            }
        }
        /// <summary>
        /// The cast truncates toward zero, so 2.9 is stored as 2 and -1.5 as -1.
        /// </summary>
        internal static void SetMinMove(MixModeModel* pThis,double d)
        {
            if(Mix(pThis)==null)return;
            Mix(pThis).MinMove.Value=(int)d;
        }
        internal static void SetDayHigh(MixModeModel* pThis,double d)
        {
            if(Mix(pThis)==null)return;
            Mix(pThis).High.Value=d;
        }
        internal static void SetDayLow(MixModeModel* pThis,double d)
        {
            if(Mix(pThis)==null)return;
            Mix(pThis).Low.Value=d;
        }
        internal static void SetBidDirection(MixModeModel* pThis,short sDir)
        {
            if(Mix(pThis)==null)return;
            Mix(pThis).BidDirection.Value=sDir;
        }
        internal static void SetPriceScale(MixModeModel* pThis,double dVal)
        {
            if(Mix(pThis)==null)return;
            Mix(pThis).PriceScale.Value=dVal;
        }
        internal static void SetPointValue(MixModeModel* pThis,double dVal)
        {
            if(Mix(pThis)==null)return;
            Mix(pThis).PointValue.Value=dVal;
        }
        internal static void SetBidSize(MixModeModel* pThis,int vol)
        {
            if(Mix(pThis)==null)return;
            Mix(pThis).BidSize.Value=vol;
        }
        internal static void SetPrevious(MixModeModel* pThis,double previous)
        {
            if(Mix(pThis)==null)return;
            Mix(pThis).Previous.Value=previous;
        }
        internal static void SetAskSize(MixModeModel* pThis,int vol)
        {
            if(Mix(pThis)==null)return;
            Mix(pThis).AskSize.Value=vol;
        }
        internal static void SetAskDirection(MixModeModel* pThis,short sDir)
        {
            if(Mix(pThis)==null)return;
            Mix(pThis).AskDirection.Value=sDir;
        }
        internal static void SetSymbolRoot(MixModeModel* pThis, string symbolRoot)
        {
            if(Mix(pThis)==null)return;
            Mix(pThis).SymbolRoot.Value=symbolRoot;
        }
        internal static void SetBaseSymbol(MixModeModel* pThis,string baseSymbol)
        {
            if(Mix(pThis)==null)return;
            Mix(pThis).BaseSymbol.Value=baseSymbol;
        }
        internal static void SetOptionType(MixModeModel* pThis, int optionType)
        {
            if(Mix(pThis)==null)return;
            Mix(pThis).OptionType.Value=optionType;
        }
        internal static void SetStrikePrice(MixModeModel* pThis, double strikePrice)
        {
            if(Mix(pThis)==null)return;
            Mix(pThis).StrikePrice.Value=strikePrice;
        }
        /// <summary>
        /// Every link from Symbol down to the property must exist; a null anywhere drops the
        /// description. The four setters below follow the same pattern for their own properties.
        /// </summary>
        internal static void SetSymbolDesc(MixModeModel* pThis, string symbolDesc)
        {
            if ( Symbol(pThis) != null && Symbol(pThis).Symbol != null && Symbol(pThis).Symbol.SymbolDesc !=null )
            {
                Symbol(pThis).Symbol.SymbolDesc.Value = symbolDesc;
            }          
        }
        internal static void SetWinningFactor(MixModeModel* pThis, double val)
        {
            if(Symbol(pThis) != null && Symbol(pThis).Symbol != null && Symbol(pThis).Symbol.SymbolWinningFactor !=null)
            {
                Symbol(pThis).Symbol.SymbolWinningFactor.Value = val;
            }
        }
        internal static void SetLoosingFactor(MixModeModel* pThis, double val)
        {
            if(Symbol(pThis) != null && Symbol(pThis).Symbol != null && Symbol(pThis).Symbol.SymbolLoosingFactor !=null)
            {
                Symbol(pThis).Symbol.SymbolLoosingFactor.Value = val;
            }
        }
        internal static void SetMinLot(MixModeModel* pThis, double minLot)
        {
            if(Symbol(pThis) != null && Symbol(pThis).Symbol != null && Symbol(pThis).Symbol.MinLot !=null)
            {
                Symbol(pThis).Symbol.MinLot.Value = minLot;
            }
        }
        internal static void SetSymbolFullname(MixModeModel* pThis, string symbolFull)
        {
            if(Symbol(pThis) != null && Symbol(pThis).Symbol != null && Symbol(pThis).Symbol.SymbolName !=null)
            {
                Symbol(pThis).Symbol.SymbolName.Value = symbolFull;
            }
        }

        /// <summary>
        /// The value is written only when both the MarketData object and its NetChangePct property
        /// exist.
        /// </summary>
        internal static void SetNetChangePct(MixModeModel* pThis,double dNetChangePct)
        {
            if( Symbol(pThis).MarketData != null && Symbol(pThis).MarketData.NetChangePct != null  )
                Symbol(pThis).MarketData.NetChangePct.Value = dNetChangePct;
        }

        /// <summary>
        /// Removing the old entry first means the Unknown slot ends up holding exactly the passed
        /// collection. The accounts are then re-sorted.
        /// </summary>
        internal static void SetAccountCollection(MixModeModel* pThis, CollectionProperty<SimpleClassProperty<string>> accounts)
        {
            Accounts(pThis).Remove(AssetType.Unknown);
            Accounts(pThis).Add(AssetType.Unknown, accounts);

            SetSortedAccounts(pThis, false);
        }

        /// <summary>
        /// Although it is named as a setter, this overload only delegates to GetAccountCollection.
        /// That call replaces the caller's ref value with the stored collection for assetType,
        /// creating the collection if it is missing.
        /// </summary>
        internal static void SetAccountCollection(MixModeModel* pThis, ref CollectionProperty<SimpleClassProperty<string>> accounts, AssetType assetType)
        {
            GetAccountCollection(pThis, ref accounts, assetType);
        }

        /// <summary>
        /// Follows the same pattern as GetAccountCollection but for AccountInfo collections.
        /// SetSortedAccounts receives null for the string collection and this collection for the
        /// info slot.
        /// </summary>
        internal static void SetAccountCollectionEx( MixModeModel* pThis, ref CollectionProperty<SimpleClassProperty<AccountInfo>> accountsInfo,AssetType assetType)
        {
            // TryGetValue writes its out argument, so whatever the caller passed in through the
            // ref parameter is discarded.
            if (!accountInfoList(pThis).TryGetValue(assetType, out accountsInfo))
            {
                accountsInfo = new CollectionProperty<SimpleClassProperty<AccountInfo>>("AccountsInfo");
                accountInfoList(pThis).Add(assetType, accountsInfo);
            }
            // Only a collection without a value is populated. One that already holds a value is
            // returned as it is, so repeated calls do not re-sort it.
            if (!accountsInfo.HasValue)
            {
                SetSortedAccounts(pThis, null, accountsInfo, assetType);
            }
        }

        /// <summary>
        /// Returns the collection stored under AssetType.Unknown, which SymbolInfoList creates on
        /// first use.
        /// </summary>
        internal static void GetSymbolInfoList(MixModeModel* pThis, ref CollectionProperty<SimpleClassProperty<SymbolInfo>> symbolsInfo)
        {
            symbolsInfo = SymbolInfoList(pThis);
        }

        internal static void GetAccountCollection(MixModeModel* pThis, ref CollectionProperty<SimpleClassProperty<string>> accounts, AssetType assetType)
        {
            if (!Accounts(pThis).TryGetValue(assetType, out accounts))
            {
                accounts = new CollectionProperty<SimpleClassProperty<string>>("Accounts");
                Accounts(pThis).Add(assetType, accounts);
            }
            if (!accounts.HasValue)
            {
                SetSortedAccounts(pThis,accounts,null, assetType);
            }
        }

        internal static void SetPositions( MixModeModel* pThis, CollectionPropertyEx<PositionInfo> positions)
        {
            // The assignment comes first so that the sort works on the new positions. SetOrders
            // below follows the same order.
            AssignPositions(pThis, positions);
            SetSortedPositions(pThis);
        }

        internal static void SetOrders(MixModeModel* pThis, CollectionPropertyEx<Order> orders)
        {
            AssignOrders(pThis, orders);
            SetSortedOrders(pThis);
        }

        internal static void GetOrderActions(MixModeModel* pThis, ref CollectionProperty<SimpleClassProperty<string>> orderactions)
        {
            // The order-action list is built lazily. On the first call it is built and
            // SetOrderActions runs with 0; later calls reuse the same object.
            if (OrderActions(pThis) == null)
            {
                UpdateOrderActionList(pThis);
                SetOrderActions(pThis, 0);
            }
            orderactions=OrderActions(pThis);
        }
        internal static void InitPrefs(MixModeModel* pThis)
        {
            // Passing false matters: GetPrefs with true calls InitPrefs on a newly created entry,
            // and that would loop back here.
            Preferences p = GetPrefs(pThis, false);
            if (p != null)
            {
                Preferences fetched = GetPrefsEx(pThis, AssetType.Unknown, false);
                if (fetched != null)
                {
                    // Copies the values fetched through GetPrefsEx into the cached Unknown
                    // preferences object, so holders of that object see the refreshed values.
                    p.SetValue(fetched);
                }
            }
        }

        internal static Preferences GetPrefs(MixModeModel* pThis, [MarshalAs(UnmanagedType.U1)] bool bUpdate)
        {
            Preferences prefs = null;
            if (!PreferencesList(pThis).TryGetValue(AssetType.Unknown, out prefs))
            {
                prefs=new Preferences();
                // The entry is added before InitPrefs runs, so InitPrefs's own GetPrefs call finds
                // this object instead of creating a second one.
                PreferencesList(pThis).Add(AssetType.Unknown,prefs);
                if (bUpdate) InitPrefs(pThis);
            }
            return prefs;
        }
        /// <summary>
        /// The Unknown type goes through the cached path with update enabled. Any other type goes
        /// straight to GetPrefsEx and is not cached here. The result reports whether preferences
        /// were found.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        internal static bool GetPrefs(MixModeModel* pThis, ref Preferences prefs,AssetType assetType)
        {
            if (assetType == AssetType.Unknown)
            {
                prefs = GetPrefs(pThis, true);
            }
            else
            {
                prefs = GetPrefsEx(pThis, assetType, false);
            }
            return prefs != null;
        }
              
        internal static void MarketDataChanged(MixModeModel* pThis, string propName)
        {
            if (Symbol(pThis) == null) return;
            sbyte basecode = 109; // 'm'
            // A stored Basecode overrides the default. Narrowing to sbyte wraps values outside
            // -128..127, so 200 becomes -56.
            if (Symbol(pThis).MarketData.Basecode.HasValue)
                basecode = (sbyte)(short)Symbol(pThis).MarketData.Basecode;
            // A new basecode changes how every price renders, so each of the nine price fields
            // that holds a value is formatted again. Property names not handled in this chain are
            // ignored.
            if (propName == "Basecode")
            {
                sbyte basecode2 = (sbyte)(short)Symbol(pThis).MarketData.Basecode;

                if (Symbol(pThis).MarketData.Ask.HasValue)
                    Symbol(pThis).MarketData.Ask.StringValue = GetString(pThis, Symbol(pThis).MarketData.Ask, basecode2);
                if (Symbol(pThis).MarketData.Bid.HasValue)
                    Symbol(pThis).MarketData.Bid.StringValue = GetString(pThis, Symbol(pThis).MarketData.Bid, basecode2);
                if (Symbol(pThis).MarketData.Last.HasValue)
                    Symbol(pThis).MarketData.Last.StringValue = GetString(pThis, Symbol(pThis).MarketData.Last, basecode2);
                if (Symbol(pThis).MarketData.High.HasValue)
                    Symbol(pThis).MarketData.High.StringValue = GetString(pThis, Symbol(pThis).MarketData.High, basecode2);
                if (Symbol(pThis).MarketData.Low.HasValue)
                    Symbol(pThis).MarketData.Low.StringValue = GetString(pThis, Symbol(pThis).MarketData.Low, basecode2);
                if (Symbol(pThis).MarketData.Change.HasValue)
                    Symbol(pThis).MarketData.Change.StringValue = GetString(pThis, Symbol(pThis).MarketData.Change, basecode2);
                if (Symbol(pThis).MarketData.PriceScale.HasValue)
                    Symbol(pThis).MarketData.PriceScale.StringValue = GetString(pThis, Symbol(pThis).MarketData.PriceScale, basecode2);
                if (Symbol(pThis).MarketData.StrikePrice.HasValue)
                    Symbol(pThis).MarketData.StrikePrice.StringValue = GetString(pThis, Symbol(pThis).MarketData.StrikePrice, basecode2);
                if (Symbol(pThis).MarketData.Previous.HasValue)
                    Symbol(pThis).MarketData.Previous.StringValue = GetString(pThis, Symbol(pThis).MarketData.Previous, basecode2);
            }
            else if (propName == "Ask")             
                Symbol(pThis).MarketData.Ask.StringValue = GetString(pThis, Symbol(pThis).MarketData.Ask, basecode);
            else if (propName == "Bid")             
                 Symbol(pThis).MarketData.Bid.StringValue = GetString(pThis, Symbol(pThis).MarketData.Bid, basecode);
            else if (propName == "Last")             
                Symbol(pThis).MarketData.Last.StringValue = GetString(pThis, Symbol(pThis).MarketData.Last, basecode);
            else if (propName == "High")             
                Symbol(pThis).MarketData.High.StringValue = GetString(pThis, Symbol(pThis).MarketData.High, basecode);
            else if (propName == "Low")             
                Symbol(pThis).MarketData.Low.StringValue = GetString(pThis, Symbol(pThis).MarketData.Low, basecode);
            else if (propName == "Change")             
                 Symbol(pThis).MarketData.Change.StringValue = GetString(pThis, Symbol(pThis).MarketData.Change, basecode);
            else if (propName == "PriceScale")             
                Symbol(pThis).MarketData.PriceScale.StringValue = GetString(pThis, Symbol(pThis).MarketData.PriceScale, basecode);
            else if (propName == "StrikePrice")
                Symbol(pThis).MarketData.StrikePrice.StringValue = GetString(pThis, Symbol(pThis).MarketData.StrikePrice, basecode);
            else if (propName == "Previous")
                Symbol(pThis).MarketData.Previous.StringValue = GetString(pThis, Symbol(pThis).MarketData.Previous, basecode);
            else if (propName == "Category")
            {
                // A category change reloads the Unknown preferences before the accounts are
                // re-sorted and the category preferences are applied. An exchange change only
                // reapplies the category preferences.
                InitPrefs(pThis);
                SetSortedAccounts(pThis, false);
                SetPrefsCategory(pThis);
            }
            else if (propName == "Exchange")
            {
                SetPrefsCategory(pThis);
            }
        }

        internal static void TsLegChanged(MixModeModel* pThis,OrderLeg sender,string PropertyName)
        {
        }

        /// <summary>
        /// Performs a linear search with string equality and returns the first matching entry. A
        /// null list or a missing value gives null.
        /// </summary>
        internal static SimpleClassProperty<string> GetItem(MixModeModel* pThis, CollectionProperty<SimpleClassProperty<string>> list, string value)
        {
            if (list != null)
            {
                foreach (SimpleClassProperty<string> account in list.Value)
                {
                    if (account.Value == value)
                    {
                        return account;
                    }
                }
            }
            return null;
        }

        internal static void SetUpPrefs(MixModeModel* pThis)
        {
            // Forwards the model handle together with the Symbol and Mix objects to the overload
            // that does the work.
            SetUpPrefs(pThis, pThis->ModelHandle, Symbol(pThis), Mix(pThis));
        }

        internal static string GetString(MixModeModel* pThis, double dVal, sbyte bBaseCode)
        {
            // The buffer is pinned while Pieces2String writes into it. A new array starts zeroed,
            // and new string(char*) stops at the first null character, so unused slots do not
            // reach the result.
            char[] acBuf = new char[200];
            fixed(char* ac = acBuf)
            {
                // The sbyte basecode is passed as a char. Decimal2Pieces produces an intermediate
                // value, and Pieces2String turns that value into text.
                int lBypass = Decimal2Pieces(dVal, (char)bBaseCode);
                Pieces2String((char)bBaseCode, lBypass, ac, 0, 0);
                return new string(ac);
            }
        }

        internal static void PriceChanged(MixModeModel* pThis)
        {
            // After a price change the category preferences, sticking and trigger-stop state are
            // recomputed in that order.
            SetPrefsCategory(pThis);
            ProcessSticking(pThis);          
            SetupTriggerStopPrice(pThis);
        }

        internal static void SetupTriggerStopPrice(MixModeModel* pThis)
        {
            // The trigger-stop property is updated only when it exists; its Enable flag follows
            // IsTriggerStopEnabled.
            if(TriggerStopPrice(pThis)!=null)
            TriggerStopPrice(pThis).Enable = IsTriggerStopEnabled(pThis);
        }

        internal static double ReverseRoundPrice(MixModeModel* pThis, double dPrice, double dPriceScale, double dMinMove, OrderAction action, OrderType type, [MarshalAs(UnmanagedType.U1)] bool bReverse)
        {
            double dRetPrice = dPrice;
            
            double tick;

            // One tick is the price scale times the minimum move; for example, 0.01 times 5 gives
            // 0.05. A zero tick makes the division produce infinity, and the result becomes NaN
            // instead of an exception being raised.
            tick = dPriceScale * dMinMove;          

            // For a limit order that is not reversed, Buy and BuyToCover round down and Sell and
            // SellShort round up. With a 0.05 tick, 1.23 gives 1.20 for a buy and 1.25 for a sell.
            // Every other case uses the opposite direction.
            if(type == OrderType.Limit && !bReverse)
            {
                switch (action)
                {
                    case OrderAction.Buy:
                        // Floating division can land slightly off a whole number, for example 1.25
                        // / 0.05 may not be exactly 25. For that reason the quotient passes
                        // through RoundOffDbl before Floor or Ceiling, which keeps an on-grid
                        // price from shifting by one tick.
                        dRetPrice = Math.Floor(RoundOffDbl(dPrice / tick, 7)) * tick;
                        break;
                    case OrderAction.Sell:
                        dRetPrice = Math.Ceiling(RoundOffDbl(dPrice / tick, 7)) * tick;
                        break;
                    case OrderAction.SellShort:
                        dRetPrice = Math.Ceiling(RoundOffDbl(dPrice / tick, 7)) * tick;
                        break;
                    case OrderAction.BuyToCover:
                        dRetPrice = Math.Floor(RoundOffDbl(dPrice / tick, 7)) * tick;
                        break;
                }                
            }
            else
            {
                // Non-limit or reversed orders round the other way, so a Buy here goes up to the
                // next tick.
                switch (action)
                {
                    case OrderAction.Buy:
                        dRetPrice = Math.Ceiling(RoundOffDbl(dPrice / tick, 7)) * tick;
                        break;
                    // On this path a sell at 1.23 with a 0.05 tick drops to 1.20.
                    case OrderAction.Sell:
                        dRetPrice = Math.Floor(RoundOffDbl(dPrice / tick, 7)) * tick;
                        break;
                    case OrderAction.SellShort:
                        dRetPrice = Math.Floor(RoundOffDbl(dPrice / tick, 7)) * tick;
                        break;
                    case OrderAction.BuyToCover:
                        dRetPrice = Math.Ceiling(RoundOffDbl(dPrice / tick, 7)) * tick;
                        break;
                }            
            }
            // An action outside the four cases leaves the input price unrounded.
            return dRetPrice;
        }

        internal static string GetAccountNameByAlias(MixModeModel* pThis, string strAlias)
        {
            // A null or empty alias yields an empty string before the alias setting is checked.
            if(string.IsNullOrEmpty(strAlias))
            {
                return "";
            }
           
            // When alias display is off, the input is already the account name and is returned as
            // it is.
            if(pThis->ShowAccountAlias == false)
            {
                return strAlias;
            }

            // The lookup is by key, and the mapped value is returned. An alias with no entry gives
            // an empty string, not the alias.
            int index = AccountList(pThis).IndexOfKey(strAlias);
            if (index != -1)
            {
                return (string)AccountList(pThis).GetByIndex(index);
            }
            else
            {
                return "";
            }
        }

        internal static void UpdateAccountNameAlias(MixModeModel* pThis)
        {
            // Only the map is cleared. Lookups return an empty string until something refills
            // AccountList.
            AccountList(pThis).Clear();
        }

        internal static void SetShowAccountAlias(MixModeModel* pThis, [MarshalAs(UnmanagedType.U1)] bool bShow)
        {
             // Nothing happens unless the flag actually changes. A change is saved to preferences,
             // then accounts and positions are re-sorted, and only then is the callback notified.
             if( bShow != pThis->ShowAccountAlias )
            {
                pThis->ShowAccountAlias = bShow;

                SetPrefs(pThis, false);
                SetSortedAccounts(pThis, false);
                SetSortedPositions(pThis);

                IBridgeManaged pCallback = Callback(pThis);
                
                if(pCallback != null)
                {
                    pCallback.ShowAliasChanged(pThis->ShowAccountAlias);
                }
            }
            
        }

        internal static AssetType GetAccountTypeToLookup(MixModeModel* pThis, AssetType assetType)
        {
            // An explicit asset type wins. Unknown falls back to the Mix category, so a category
            // set to Future returns Future, and no category returns Unknown.
            if (assetType != AssetType.Unknown)
            {
                return assetType;
            }

            if (Mix(pThis) != null && Mix(pThis).Category.HasValue)
            {
                return (AssetType)(int)Mix(pThis).Category;
            }
            else
            {
                return AssetType.Unknown;
            }
        }

        internal static void ClearRiskManagemenView(MixModeModel* pThis)
        {
            // The reset is sent only when a callback is registered.
            IBridgeManaged pCallback = Callback(pThis);
                if (pCallback != null)
                {
                    pCallback.FireReset();
                }
        }

        internal static void SetBracketInfoEnabled(MixModeModel* pThis, [MarshalAs(UnmanagedType.U1)] bool bEnabled)
        {
            pThis->BracketInfoEnabled = bEnabled;
        }

        internal static void SetCustomSymbolAttribute(MixModeModel* pThis, short attribute)
        {
            // Writes straight into the nested Symbol property; unlike the setters above, this
            // method has no null checks.
            Symbol(pThis).Symbol.CustomSymbolAttribute.Value=attribute;
        }
        
        internal static void setTradingSessionIndicatorMixMode(MixModeModel* pThis, int v)
        {
            // The int is narrowed to short, so 70000 is stored as 4464. The getter below widens
            // the stored short back to int.
            Symbol(pThis).Symbol.TradingSessionIndicator.Value=(short)v;
        }

        internal static int getTradingSessionIndicatorMixMode(MixModeModel* pThis)
        {
            return Symbol(pThis).Symbol.TradingSessionIndicator.Value;
        }

        internal static void SetPostMarketHoursOrder(MixModeModel* pThis, int v)
        {
            Symbol(pThis).PostMarketHoursOrder.Value=v;
        }

        internal static CollectionProperty<SimpleClassProperty<SymbolInfo>> SymbolInfoList(MixModeModel *pThis)
        {   
            CollectionProperty<SimpleClassProperty<SymbolInfo>> symbolInfos = null;
            // All symbol info is kept under the Unknown key. A collection named SymbolInfo is
            // created and stored on the first call.
            if (!Symbols(pThis).TryGetValue(AssetType.Unknown, out symbolInfos))
            {
                symbolInfos = new CollectionProperty<SimpleClassProperty<SymbolInfo>>("SymbolInfo");
                Symbols(pThis).Add(AssetType.Unknown, symbolInfos);
            }
            return symbolInfos;
        }
    }
}
