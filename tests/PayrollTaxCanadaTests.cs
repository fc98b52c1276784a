using Sage.VELNENIX.PayrollTax;
using Xunit;

// Expected amounts are worked by hand from the 2017 tables in TaxTables_Canada.cs. Every check is
// biweekly (26 periods), 2000.00 gross, claim code 1 federally and provincially, with no other
// deductions or credits. Common federal pieces: K1 = 15% × 11635 = 1745.25; K4 = 15% × 1178 = 176.70;
// at incomes from 45916 to 91831 the federal rate is 20.5% less K = 2525.
public class PayrollTaxCanadaTests
{
    static PayrollTaxes_Canada Unlocked()
    {
        var t = new PayrollTaxes_Canada();
        t.Init("FUZZYSAUSAGE");
        return t;
    }

    // cpp/ei/ppip are this check's contributions; quebecCredits is Quebec's personal credit amount (E).
    static (decimal, decimal) Regular(PayrollTaxes_Canada t, string province, decimal cpp, decimal ei, decimal ppip, decimal quebecCredits)
    {
        decimal federal, provincial;
        t.ComputeIncomeTaxes(26, 2000m, 0m, 0m, 0m, 0m, 0m, 0m, 0m, 0m, cpp, ei, ppip, 0m, 0m, 1, 1, 0,
            quebecCredits, 0m, 0m, 0m, 0m, 0m, 0m, 2000m, 2000m, 0m, 0m, 0m, 0m, 0m, t.EmployeePPIPMaxDollars, province, out federal, out provincial);
        return (federal, provincial);
    }

    // A 1000.00 bonus with year-to-date wages and PPIP premiums already at their maximums, so the
    // credit bases are the annual maximums.
    static (decimal, decimal) Bonus(PayrollTaxes_Canada t, string province)
    {
        decimal federal, provincial;
        t.ComputeIncomeTaxesOnBonus(26, 2000m, 0m, 0m, 0m, 0m, 0m, 1000m, 0m, 0m, 0m, 0m, 0m, 0m, 0m, 0m, 1, 1, 0,
            0m, 0m, 0m, 0m, 0m, 0m, 0m, 1000m, 1000m, 52000m, 55300m, 51300m, t.EmployeePPIPMaxDollars, t.EmployeePPIPMaxDollars, province, out federal, out provincial);
        return (federal, provincial);
    }

    [Theory]
    [InlineData(null)]
    [InlineData("fuzzysausage")]
    public void ComputeReturnsZeroUntilTheExactHandshakeAndStaysUnlocked(string wrong)
    {
        var t = new PayrollTaxes_Canada();
        t.Init(wrong);
        Assert.Equal((0m, 0m), Regular(t, "ON", 92.34m, 32.60m, 0m, 0m));
        Assert.Equal((0m, 0m), Bonus(t, "ON"));
        t.Init("FUZZYSAUSAGE");
        t.Init(wrong);
        Assert.Equal((220.29m, 113.50m), Regular(t, "ON", 92.34m, 32.60m, 0m, 0m));
    }

    // Ontario, A = 26 × 2000 = 52000. CPP base min(26 × 92.34, 2564.10) = 2400.84; EI base min(26 × 32.60, 836.19) = 836.19.
    // Federal: K2 = 360.13 + 125.43 = 485.56; T3 = 10660 − 2525 − 1745.25 − 485.56 − 176.70 = 5727.49 / 26 = 220.29.
    // Ontario: 9.15% less KP 1730; K1P = 5.05% × 10171 = 513.64; K2P = 5.05% × (2400.84 + 836.19) = 163.47;
    // T4 = 4758 − 1730 − 513.64 − 163.47 = 2350.89 (no surtax, reduction 470 − 2350.89 < 0);
    // health premium at 52000: min(600, 450 + 25% × 4000) = 600; 2950.89 / 26 = 113.50.
    [Fact]
    public void OntarioRegularPay()
    {
        Assert.Equal((220.29m, 113.50m), Regular(Unlocked(), "ON", 92.34m, 32.60m, 0m, 0m));
    }

    // Quebec. Federal on A = 52000 with QPP base 26 × 100 = 2600, Quebec EI base min(660.40, 651.51),
    // PPIP base 26 × 10.96 = 284.96: K2 = 390.00 + 97.73 + 42.74 = 530.47;
    // T3 = 10660 − 2525 − 1745.25 − 530.47 − 176.70 = 5682.58; abatement 16.5% = 937.63; 4744.95 / 26 = 182.50.
    // Provincial: F1 = min(6% × 2000, 1140 / 26) = 43.85; A = 26 × 1956.15 = 50859.90 → 20% less 1708;
    // E 11635 × 20% = 2327; 10171.98 − 1708 − 2327 = 6136.98 / 26 = 236.04.
    [Fact]
    public void QuebecRegularPay()
    {
        Assert.Equal((182.50m, 236.04m), Regular(Unlocked(), "QC", 100m, 25.40m, 10.96m, 11635m));
    }

    // Ontario bonus: tax on 53000 less tax on 52000, credit bases at the maxima:
    // K2 = 15% × 2564.10 + 15% × 836.19 = 384.62 + 125.43 = 510.05; K2P = 5.05% × 3400.29 = 171.71.
    // Federal: (10865 − 2525 − 1745.25 − 510.05 − 176.70 = 5908.00) − (10660 − … = 5703.00) = 205.00.
    // Ontario: (4849.50 − 1730 − 513.64 − 171.71 + 600 = 3034.15) − (4758 − … + 600 = 2942.65) = 91.50.
    [Fact]
    public void OntarioBonus()
    {
        Assert.Equal((205.00m, 91.50m), Bonus(Unlocked(), "ON"));
    }

    // Quebec bonus: K2 = 15% × (2797.20, 651.51, 397.30) = 419.58 + 97.73 + 59.60 = 576.91.
    // Federal with the 16.5% abatement: on 53000 T3 = 5841.14 − 963.79 = 4877.35; on 52000
    // T3 = 5636.14 − 929.96 = 4706.18; difference 171.17.
    // Provincial: A = 26 × (2000 − 43.85) + 1000 = 51859.90 → marginal 20% × 1000 = 200.00.
    [Fact]
    public void QuebecBonus()
    {
        Assert.Equal((171.17m, 200.00m), Bonus(Unlocked(), "QC"));
    }

    [Theory]
    [InlineData(2009, 0)]
    [InlineData(2010, 3500)]
    [InlineData(2017, 3500)]
    [InlineData(2018, 0)]
    public void CppAnnualBasicExemption(int year, int expected)
    {
        Assert.Equal(expected, new PayrollTaxes_Canada().CppAnnualBasicExemption(year));
    }
}
