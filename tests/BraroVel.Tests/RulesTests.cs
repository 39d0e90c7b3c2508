/*
 * Unit tests of rules that need no server. They cover watchlist entry formatting, alert thresholds
 * and data round trips, and stock search over the shipped list. They also cover conversion between
 * hex, RGB and HSB colours, phone number checks and the trading-session clock, which depends on
 * the static Constant.TradeDay.
 */
using BraroVel.Common;
using BraroVel.GalneTor.Common.Media;
using System;
using System.Linq;
using Xunit;

// Constant and APIConstant are static and shared by every test.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BraroVel.Tests
{
    public class RulesTests
    {
        [Fact]
        public void FollowerInfo_ShowsDashesUntilPricedThenPriceChangeAndPercent()
        {
            // Until a quote arrives the price holds Constant.UnKnowePrice and all three fields
            // show dashes. With price 9.5 and yesterday 10 the change is -0.50 and the percent is
            // -0.50 / 10 = -5.00%.
            var info = new FollowerInfo { price = Constant.UnKnowePrice, yesterdayPrice = 10 };
            Assert.Equal(new[] { "--", "--", "--" }, new[] { info.priceStr(), info.incremenStr(), info.incremenPerStr() });

            info.price = 9.5;
            Assert.Equal(new[] { "9.50", "-0.50", "-5.00%" }, new[] { info.priceStr(), info.incremenStr(), info.incremenPerStr() });
        }

        /// <summary>
        /// Price 11 against yesterday 10 is +10%. Each true row sets one threshold that this
        /// reaches: above 11 (equal counts), below 11.5, percent above 5, percent below 12. The
        /// false rows are either out of reach or all 0, which counts as unset.
        /// </summary>
        [Theory]
        [InlineData(11.0, 0, 0, 0, true)]    // price above
        [InlineData(0, 11.5, 0, 0, true)]    // price below
        [InlineData(0, 0, 5.0, 0, true)]     // percent above
        [InlineData(0, 0, 0, 12.0, true)]    // percent below
        [InlineData(12.0, 10.0, 20.0, -20.0, false)] // none reached
        [InlineData(0, 0, 0, 0, false)]      // none set
        public void FollowerInfo_ToAlert_OnASetThresholdThatThePriceReaches(double above, double below, double perAbove, double perBelow, bool alert)
        {
            var info = new FollowerInfo { code = "600000", name = "浦发银行", price = 11, yesterdayPrice = 10,
                priceAbove = above, priceBelow = below, percentAbove = perAbove, percentBelow = perBelow };

            Assert.Equal(alert, info.ToAlert());
            if (alert)
            {
                Assert.Contains("600000", info.NoticeTitle);
                Assert.False(string.IsNullOrEmpty(info.NoticeMsg));
            }
        }

        [Fact]
        public void FollowerInfo_NoAlertWhilePriceUnknown()
        {
            // An unknown price gives no alert even with a threshold set.
            var info = new FollowerInfo { price = Constant.UnKnowePrice, priceBelow = 10 };
            Assert.False(info.ToAlert());
        }

        [Fact]
        public void FollowerInfo_ToDataIsTheReverseOfToInfo()
        {
            // Only these eight fields are checked to survive ToData followed by ToInfo.
            var info = new FollowerInfo { id = "1", code = "000001", name = "平安银行", market = "sz", alias = "平安", index = 3, priceAbove = 12, percentBelow = -3 };
            var back = info.ToData().ToInfo();
            Assert.Equal(new object[] { "1", "000001", "平安银行", "sz", "平安", 3, 12.0, -3.0 },
                new object[] { back.id, back.code, back.name, back.market, back.alias, back.index, back.priceAbove, back.percentBelow });
        }

        [Fact]
        public void StockSearch_FindsEveryShippedCodeContainingTheKey()
        {
            // Every hit contains the key in its market plus code, and a code absent from the
            // shipped list finds nothing.
            var found = DataUtil.queryStock("600");
            Assert.Contains(found, s => s.code == "600000" && s.name == "浦发银行" && s.market == "sh");
            Assert.All(found, s => Assert.Contains("600", s.market + s.code));
            Assert.Empty(DataUtil.queryStock("999999"));
        }

        /// <summary>
        /// Hex is #AARRGGBB while the constructor takes red, green, blue, alpha, so "#8000FF00" is
        /// alpha 128 and green 255.
        /// </summary>
        [Theory]
        [InlineData("#FFFF0000", 255, 255, 0, 0)]
        [InlineData("#8000FF00", 128, 0, 255, 0)]
        public void RgbaColor_HexRoundTrip(string hex, int a, int r, int g, int b)
        {
            var color = new RgbaColor(hex);
            Assert.Equal(new[] { a, r, g, b }, new[] { color.A, color.R, color.G, color.B });
            Assert.Equal(hex, new RgbaColor(r, g, b, a).HexString);
        }

        [Fact]
        public void RgbaColor_ToHsbAndBack()
        {
            // Pure green is hue 120 with full saturation and brightness. For hue 210, saturation
            // 0.5, brightness 0.8: max is 0.8 × 255 = 204 (blue) and min is 204 × 0.5 = 102 (red).
            // Hue 210 lies midway between cyan and blue, giving green 153.
            var hsb = new RgbaColor(0, 255, 0, 255).HsbaColor;
            Assert.Equal(new[] { 120.0, 1, 1 }, new[] { hsb.H, hsb.S, hsb.B });

            var rgb = new HsbaColor(210, 0.5, 0.8, 1).RgbaColor;
            Assert.Equal(new[] { 102, 153, 204, 255 }, new[] { rgb.R, rgb.G, rgb.B, rgb.A });

            // RGB to HSB and back must return the same integers, with no drift.
            var back = new RgbaColor(30, 144, 255, 255).HsbaColor.RgbaColor;
            Assert.Equal(new[] { 30, 144, 255 }, new[] { back.R, back.G, back.B });
        }

        /// <summary>
        /// Only a bare eleven-digit number passes here. A 128 prefix or a +86 country code fails,
        /// and null gives false rather than an exception.
        /// </summary>
        [Theory]
        [InlineData("13812345678", true)]
        [InlineData("12812345678", false)]
        [InlineData("+8613812345678", false)]
        [InlineData(null, false)]
        public void StrUtil_IsTelPhone(string phone, bool valid)
        {
            Assert.Equal(valid, StrUtil.IsTelPhone(phone));
        }

        /// <summary>
        /// The rows fix both session edges to the second: 09:25:30 to 11:30:20 and 13:00:00 to
        /// 15:00:20, inclusive. Any time on a non-trade day is outside.
        /// </summary>
        [Theory]
        [InlineData(true, "09:25:29", false)]
        [InlineData(true, "09:25:30", true)]
        [InlineData(true, "11:30:20", true)]
        [InlineData(true, "11:30:21", false)]
        [InlineData(true, "12:59:59", false)]
        [InlineData(true, "13:00:00", true)]
        [InlineData(true, "15:00:20", true)]
        [InlineData(true, "15:00:21", false)]
        [InlineData(false, "10:00:00", false)]
        public void StockTradingTime_OnlyInTheSessionsOfATradeDay(bool tradeDay, string time, bool trading)
        {
            // The static flag is restored in finally, so a failed assertion does not leak this
            // row's value into other tests.
            bool saved = Constant.TradeDay;
            Constant.TradeDay = tradeDay;
            try
            {
                Assert.Equal(trading, StockTradingTimeHelper.IsStockTradingTime(DateTime.Today.Add(TimeSpan.Parse(time))));
            }
            finally
            {
                Constant.TradeDay = saved;
            }
        }
    }
}
