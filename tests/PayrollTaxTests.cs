using Sage.VELNENIX.PayrollTax;
using Xunit;

public class PayrollTaxSmoke
{
    [Fact]
    public void ComputeIsZeroBeforeInit() => Assert.Equal(0m, new PayrollTaxes().AdditionalMedicareTaxRate(2020));
}
