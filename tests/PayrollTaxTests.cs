using Sage.VELNENIX.PayrollTax;
using Xunit;

// Expected amounts are worked by hand from the tables in TaxTables.cs. Unless stated otherwise a
// check is biweekly (26 periods), salaried (pay type 1), single (marital status 1).
public class PayrollTaxTests
{
    const string Date = "06/30/2017";

    static PayrollTaxes Unlocked()
    {
        var t = new PayrollTaxes();
        t.Init("FUZZYSAUSAGE");
        return t;
    }

    // Federal: fixed 100.00. PA: 1000 × 3.07% = 30.70. NYC hourly: 1000 × 4.25% = 42.50.
    // Yonkers non-resident hourly: 1000 × 0.5% = 5.00.
    static decimal[] ComputeAll(PayrollTaxes t) => new[]
    {
        t.ComputeFederalTax(Date, 1, 1000m, 100m, 26, 1, 0, 0m),
        t.ComputeStateTax(Date, 1, "PA", 1000m, 0m, 0m, 0m, 0m, 26, 1, 0, 0, 0m, 0, 1m),
        t.ComputeNewYorkCityTax(Date, true, 2, 1000m, 26, 1, 0),
        t.ComputeYonkersCityTax(Date, false, 2, 1000m, 26, 1, 0),
    };

    static decimal State(PayrollTaxes t, string state, int payType, decimal gross, decimal federal, int allowances, decimal additional = 0m)
        => t.ComputeStateTax(Date, payType, state, gross, 0m, federal, 0m, 0m, 26, 1, allowances, 0, additional, 0, 1m);

    [Theory]
    [InlineData(null)]
    [InlineData("")]
    [InlineData("fuzzysausage")]
    [InlineData("FUZZYSAUSAGE ")]
    public void ComputeReturnsZeroUntilTheExactHandshake(string handshake)
    {
        var t = new PayrollTaxes();
        Assert.All(ComputeAll(t), a => Assert.Equal(0m, a));
        t.Init(handshake);
        Assert.All(ComputeAll(t), a => Assert.Equal(0m, a));
    }

    [Fact]
    public void ExactHandshakeUnlocksAndAWrongOneAfterwardsDoesNotRelock()
    {
        var t = Unlocked();
        t.Init("wrong");
        Assert.Equal(new[] { 100m, 30.70m, 42.50m, 5.00m }, ComputeAll(t));
    }

    // 2000.00 with one allowance: annual 52000 − 4050 = 47950.
    // 2017 single:  5226.25 + (47950 − 40250) × 25% = 7151.25 / 26 = 275.048 → 275.05
    // 2017 married: 1865.00 + (47950 − 27300) × 15% = 4962.50 / 26 = 190.865 → 190.87
    // 2016 single:  5183.75 + (47950 − 39900) × 25% = 7196.25 / 26 = 276.778 → 276.78
    // 2016 married: 1855.00 + (47950 − 27100) × 15% = 4982.50 / 26 = 191.635 → 191.63
    [Theory]
    [InlineData("06/30/2017", 1, 275.05)]
    [InlineData("01/01/2017", 2, 190.87)]
    [InlineData("12/30/2016", 1, 276.78)]
    [InlineData("12/30/2016", 2, 191.63)]
    public void FederalTableIsChosenByCheckDate(string checkDate, int maritalStatus, double expected)
    {
        Assert.Equal((decimal)expected, Unlocked().ComputeFederalTax(checkDate, 1, 2000m, 0m, 26, maritalStatus, 1, 0m));
    }

    // Hourly: 1000 × 25% = 250.00; a fixed amount wins over the table: 80.00. Both + 12.34 additional.
    [Theory]
    [InlineData(2, 0, 262.34)]
    [InlineData(1, 80, 92.34)]
    public void FederalHourlyAndFixedAmountsAddTheAdditionalWithholding(int payType, double fixedRate, double expected)
    {
        Assert.Equal((decimal)expected, Unlocked().ComputeFederalTax(Date, payType, 1000m, (decimal)fixedRate, 26, 1, 1, 12.34m));
    }

    // Pennsylvania: flat 3.07% of the period's gross, nothing annualized: 1000 × 3.07% = 30.70.
    [Fact]
    public void PennsylvaniaIsAFlatRate()
    {
        Assert.Equal(30.70m, State(Unlocked(), "PA", 1, 1000m, 0m, 3));
    }

    // New York single: annual 52000 − 7400 − 1000 per allowance.
    // 1 allowance: 43600 → 1042 + (43600 − 21400) × 6.45% = 2473.90 / 26 = 95.15
    // 0 allowances: 44600 → 1042 + (44600 − 21400) × 6.45% = 2538.40 / 26 = 97.63
    // Hourly: flat 9.62%: 1000 × 9.62% = 96.20
    [Theory]
    [InlineData(1, 2000, 1, 95.15)]
    [InlineData(1, 2000, 0, 97.63)]
    [InlineData(2, 1000, 1, 96.20)]
    public void NewYorkUsesItsTableWithAllowances(int payType, double gross, int allowances, double expected)
    {
        Assert.Equal((decimal)expected, State(Unlocked(), "NY", payType, (decimal)gross, 0m, allowances));
    }

    // Iowa, 2 allowances: (2000 − federal) × 26 − 4060, then the table, less 40 per allowance,
    // per period rounded to whole dollars.
    // federal 275.05: 44848.70 − 4060 = 40788.70 → 2152.28 + 1788.70 × 7.92% = 2293.95 − 80 = 2213.95 / 26 = 85.15 → 85
    // federal 0:      52000 − 4060 = 47940 → 2152.28 + 8940 × 7.92% = 2860.33 − 80 = 2780.33 / 26 = 106.94 → 107
    [Theory]
    [InlineData(275.05, 85)]
    [InlineData(0, 107)]
    public void IowaDeductsFederalWithholding(double federal, int expected)
    {
        Assert.Equal(expected, State(Unlocked(), "IA", 1, 2000m, (decimal)federal, 2));
    }

    // Louisiana, 2000 biweekly: 42 + 1.6% × (2000 − 12500 / 26) + 1.35% × (2000 − 50000 / 26) = 67.35.
    // District of Columbia, 100 with 2 allowances: 2600 − 3550 is below 0, so no tax rather than −1.46.
    [Theory]
    [InlineData("LA", 2000, 0, 67.35)]
    [InlineData("DC", 100, 2, 0)]
    public void StateTaxKeepsFractionalThresholdsAndIsNeverNegative(string state, double gross, int allowances, double expected)
    {
        Assert.Equal((decimal)expected, State(Unlocked(), state, 1, (decimal)gross, 0m, allowances));
    }

    // An unlisted (or lowercase) code has no income tax; only the additional withholding is kept.
    [Theory]
    [InlineData("XX")]
    [InlineData("ny")]
    public void UnknownStateWithholdsOnlyTheAdditionalAmount(string state)
    {
        Assert.Equal(2.50m, State(Unlocked(), state, 1, 2000m, 0m, 1, 2.50m));
    }

    // NYC resident single: 52000 − 5000 − 1000 = 46000 → 833 + (46000 − 25000) × 4.35% = 1746.50 / 26 = 67.17.
    // A salaried non-resident owes nothing; hourly is 4.25% either way: 1000 × 4.25% = 42.50.
    [Theory]
    [InlineData(true, 1, 2000, 67.17)]
    [InlineData(false, 1, 2000, 0)]
    [InlineData(false, 2, 1000, 42.50)]
    public void NewYorkCityTax(bool resident, int payType, double gross, double expected)
    {
        Assert.Equal((decimal)expected, Unlocked().ComputeNewYorkCityTax(Date, resident, payType, (decimal)gross, 26, 1, 1));
    }

    // Yonkers resident: 16.75% of the New York amount: 95.15 × 16.75% = 15.937 → 15.94.
    // Non-resident: 0.5% of annual wages less the exclusion: 500 × 26 = 13000, exclusion 2000:
    // 11000 × 0.5% = 55 / 26 = 2.115 → 2.12. Hourly: 1000 × 1.61135% = 16.11; non-resident 1000 × 0.5% = 5.00.
    [Theory]
    [InlineData(true, 1, 2000, 15.94)]
    [InlineData(false, 1, 500, 2.12)]
    [InlineData(true, 2, 1000, 16.11)]
    [InlineData(false, 2, 1000, 5.00)]
    public void YonkersCityTax(bool resident, int payType, double gross, double expected)
    {
        Assert.Equal((decimal)expected, Unlocked().ComputeYonkersCityTax(Date, resident, payType, (decimal)gross, 26, 1, 1));
    }

    [Theory]
    [InlineData(2012, 0, 0)]
    [InlineData(2013, 0.9, 200000)]
    [InlineData(2017, 0.9, 200000)]
    [InlineData(2018, 0, 0)]
    public void AdditionalMedicareTaxAppliesFor2013To2017(int year, double rate, int threshold)
    {
        var t = new PayrollTaxes();
        Assert.Equal((decimal)rate, t.AdditionalMedicareTaxRate(year));
        Assert.Equal(threshold, t.AdditionalMedicareTaxThreshold(year));
    }
}
