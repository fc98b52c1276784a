/*
 * Runs one example pay check through the U.S. and Canadian calculators and prints each withholding
 * in a ten-character column with two decimals and group separators.
 */
using System;
using Sage.VELNENIX.PayrollTax;

// The calling program's part: unlock each instance with the handshake PayrollTaxes.Init documents,
// then compute one biweekly salaried check of 2000.00 (single, one allowance).
class Program
{
    static void Main()
    {
        var us = new PayrollTaxes();
        us.Init("FUZZYSAUSAGE");
        // Computed first because both state calls below take this federal amount among their
        // arguments.
        decimal federal = us.ComputeFederalTax("06/30/2017", 1, 2000m, 0m, 26, 1, 1, 0m);
        Console.WriteLine("US federal        {0,10:N2}", federal);
        Console.WriteLine("US state NY       {0,10:N2}", us.ComputeStateTax("06/30/2017", 1, "NY", 2000m, 0m, federal, 0m, 0m, 26, 1, 1, 0, 0m, 0, 1m));
        Console.WriteLine("US state IA       {0,10:N2}", us.ComputeStateTax("06/30/2017", 1, "IA", 2000m, 0m, federal, 0m, 0m, 26, 1, 1, 0, 0m, 0, 1m));
        Console.WriteLine("New York City     {0,10:N2}", us.ComputeNewYorkCityTax("06/30/2017", true, 1, 2000m, 26, 1, 1));

        var ca = new PayrollTaxes_Canada();
        ca.Init("FUZZYSAUSAGE");
        decimal federalTax, provincialTax;
        // Both out variables are overwritten by the Quebec call below, so each pair is printed
        // right after its own call.
        ca.ComputeIncomeTaxes(26, 2000m, 0m, 0m, 0m, 0m, 0m, 0m, 0m, 0m, 92.34m, 32.60m, 0m, 0m, 0m, 1, 1, 0,
            0m, 0m, 0m, 0m, 0m, 0m, 0m, 2000m, 2000m, 0m, 0m, 0m, 0m, 0m, 0m, "ON", out federalTax, out provincialTax);
        Console.WriteLine("Canada ON federal {0,10:N2}  provincial {1,10:N2}", federalTax, provincialTax);
        ca.ComputeIncomeTaxes(26, 2000m, 0m, 0m, 0m, 0m, 0m, 0m, 0m, 0m, 100m, 25.40m, 10.96m, 0m, 0m, 1, 1, 0,
            11635m, 0m, 0m, 0m, 0m, 0m, 0m, 2000m, 2000m, 0m, 0m, 0m, 0m, 0m, ca.EmployeePPIPMaxDollars, "QC", out federalTax, out provincialTax);
        Console.WriteLine("Canada QC federal {0,10:N2}  provincial {1,10:N2}", federalTax, provincialTax);
    }
}
