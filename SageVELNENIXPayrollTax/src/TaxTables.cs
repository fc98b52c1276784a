/*
 * Computes one pay period's income-tax withholding for many jurisdictions, with one static method
 * per jurisdiction and no shared fields. Most methods follow the same path: multiply per-period
 * gross pay by the number of pay periods to get annual wages, subtract a standard deduction and a
 * per-allowance amount, find the remainder in a bracket ladder of base amount plus marginal rate,
 * subtract any credits, floor a negative result at zero and divide by the pay-period count.
 * Arizona, Pennsylvania, Massachusetts and Louisiana compute on the per-period amount instead.
 * Some methods pass the per-period figure through PayrollTaxes.RoundNumber and others return it
 * unrounded. YonkersCity reuses NewYork, Maryland gets a local rate from
 * Maryland_GetLocalTaxRateForCounty and can show a message box, and each method gives the
 * maritalStatus and tableNumber codes its own meaning.
 */
using System;
using System.Windows.Forms;

namespace Sage.VELNENIX.PayrollTax
{
    /// <summary>
    /// Every member is internal static and no field is declared, so a call depends only on its
    /// arguments and, in some methods, on PayrollTaxes.RoundNumber. Callers must pass a nonzero
    /// pay-period count wherever a method reaches a division by it, because decimal division by
    /// zero throws DivideByZeroException.
    /// </summary>
    class TaxTables
    {
        #region Computation of 2015 tax sets

        /// <summary>
        /// Annualizes gross pay and federal withholding, then subtracts a wage-dependent base
        /// amount, the annual federal withholding, a per-table allowance amount and a per-dependent
        /// exemption. It applies a three-step 2%/4%/5% ladder and divides the annual tax back to
        /// one period. tableNumber picks both the base-amount schedule and the bracket widths.
        /// Worked example, table 1, 52 periods, gross 500, federal 40, two allowances: annual
        /// 26000, base 2225, federal 2080, allowance 1500, exemptions 1000, taxable 19195, annual
        /// tax 110 + 16195 × 0.05 = 919.75, per period 17.6875.
        /// </summary>
        internal static decimal Alabama(decimal grossPay, int annualNumberPayPeriods, int tableNumber, int numberStateAllowances, decimal federalWithholding)
        {
            decimal stateTax = 0;
            decimal baseAmount = 0;
            decimal dependentMaximum = 0;
            decimal dependentMinimum = 0;
            decimal allowanceAmount = 0;

            // Any table outside 1 to 4, including 0 itself, becomes table 0. Table 0 shares table
            // 1's base-amount schedule and brackets, but later it gets no allowance amount and its
            // dependent count is forced to zero.
            if ((tableNumber > 4) || (tableNumber < 1))
                tableNumber = 0;

            // This is annual gross before any deduction. The exemption tier test further down
            // reads this value before Step 2 overwrites it, so the 1000/500/300 choice depends on
            // gross wages, not on taxable wages.
            decimal annualTaxableWages = grossPay * annualNumberPayPeriods;

            //Step 1:  compute baseAmount
            if ((tableNumber == 0) || (tableNumber == 1))
            {
                // Tables 0 and 1 shrink the base amount from 2500 by 25 for each started 500 of
                // wages above 20500, stopping at 2000. At 21000 the floor term is 0, the step
                // count 1 and the base 2475. At 25000 the count is Math.Floor(4499 / 500) + 1 = 9
                // steps, so the base is 2275. From 30000 up the base is the 2000 minimum.
                dependentMaximum = 2500;
                dependentMinimum = 2000;
                if (annualTaxableWages < 20501)
                    baseAmount = dependentMaximum;
                else
                    if (annualTaxableWages < 30000)
                    {
                        baseAmount = dependentMaximum - 25 * (Math.Floor((annualTaxableWages - 20501) / 500) + 1);
                        if ( baseAmount < dependentMinimum )
                            baseAmount = dependentMinimum;
                    }
                    else
                        baseAmount = dependentMinimum;
            }
            if (tableNumber == 2)
            {
                // Table 2 uses the same shape with a 7500 maximum, a 4000 minimum and 175 per
                // step. At 29999 there are 19 steps, so the base is 7500 − 3325 = 4175.
                dependentMaximum = 7500;
                dependentMinimum = 4000;
                if (annualTaxableWages < 20501)
                    baseAmount = dependentMaximum;
                else
                    if (annualTaxableWages < 30000)
                    {
                        baseAmount = dependentMaximum - 175 * (Math.Floor((annualTaxableWages - 20501) / 500) + 1);
                        if (baseAmount < dependentMinimum)
                            baseAmount = dependentMinimum;
                    }
                    else
                        baseAmount = dependentMinimum;
            }
            if (tableNumber == 3)
            {
                // Table 3 falls from 4700 by 135 per step toward a 2000 minimum. At 25000 the 9
                // steps give 4700 − 1215 = 3485.
                dependentMaximum = 4700;
                dependentMinimum = 2000;
                if (annualTaxableWages < 20501)
                    baseAmount = dependentMaximum;
                else
                    if (annualTaxableWages < 30000)
                    {
                        baseAmount = dependentMaximum - 135 * (Math.Floor((annualTaxableWages - 20501) / 500) + 1);
                        if (baseAmount < dependentMinimum)
                            baseAmount = dependentMinimum;
                    }
                    else
                        baseAmount = dependentMinimum;
            }
            if (tableNumber == 4)
            {
                // Table 4 halves the wage scale: the phase-down starts above 10250, counts
                // 250-wide steps of 88 each and ends at 15000. At 12000, Math.Floor(1749 / 250) +
                // 1 = 7 steps, so the base is 3750 − 616 = 3134.
                dependentMaximum = 3750;
                dependentMinimum = 2000;
                if (annualTaxableWages < 10251)
                    baseAmount = dependentMaximum;
                else
                    if (annualTaxableWages < 15000)
                    {
                        baseAmount = dependentMaximum - 88 * (Math.Floor((annualTaxableWages - 10251) / 250) + 1);
                        if (baseAmount < dependentMinimum)
                            baseAmount = dependentMinimum;
                    }
                    else
                        baseAmount = dependentMinimum;
            }

            // Per-period federal withholding is annualized with the same period count so that Step
            // 2 can subtract it as a deduction. A large enough amount can push taxable wages below
            // zero on its own, and that ends in a zero result.
            decimal annualFederalWithholding = federalWithholding * annualNumberPayPeriods;

            // Allowance amount by table: 1500 for tables 1 and 4, 3000 for tables 2 and 3. Table 0
            // gets no allowance amount and also has its dependent count zeroed, so the exemption
            // step below adds nothing for it.
            switch (tableNumber)
            {
                case 0:
                    allowanceAmount = 0;
                    numberStateAllowances = 0;
                    break;

                case 1:
                case 4:
                    allowanceAmount = 1500;
                    break;

                case 2:
                case 3:
                    allowanceAmount = 3000;
                    break;
            }

            // Per-dependent exemption tiers on gross annual wages: 1000 each up to 20000, 500 each
            // up to 100000 and 300 each above. Two dependents at 26000 give 1000; the same two at
            // 120000 give 600.
            decimal exemptionAllowances = 0;
            if (annualTaxableWages <= 20000)
                exemptionAllowances = numberStateAllowances * 1000;
            else
                if (annualTaxableWages <= 100000)
                    exemptionAllowances = numberStateAllowances * 500;
                else
                    exemptionAllowances = numberStateAllowances * 300;

            //Step 2: Compute annualTaxableWages after deductions

            annualTaxableWages = annualTaxableWages
                                 - baseAmount
                                 - annualFederalWithholding
                                 - allowanceAmount
                                 - exemptionAllowances;

            //Step 3: Compute tax from Tax from tax tables 1,2.3 and 4

            if ((tableNumber == 0) || (tableNumber == 1) || (tableNumber == 3) || (tableNumber == 4))
            {
                // Tables 0, 1, 3 and 4 share these brackets: 2% to 500, then 10 plus 4% to 3000,
                // then 110 plus 5%. Each base is the tax at the top of the band below it (500 × 2%
                // = 10; 10 + 2500 × 4% = 110), so the ladder is continuous. A negative taxable
                // amount produces a negative tax here, which the final check handles.
                if (annualTaxableWages <= 500)
                    stateTax = annualTaxableWages * (decimal)0.02;
                else
                    if (annualTaxableWages <= 3000)
                        stateTax = 10 + (annualTaxableWages - 500) * (decimal)0.04;
                    else
                        stateTax = 110 + (annualTaxableWages - 3000) * (decimal)0.05;
            }
            else
                if (tableNumber == 2)
                {
                    // Table 2 doubles every breakpoint of the other ladder (1000 and 6000) and
                    // every base (20 and 220), keeping the same rates.
                    if (annualTaxableWages <= 1000)
                        stateTax = annualTaxableWages * (decimal)0.02;
                    else
                        if (annualTaxableWages <= 6000)
                            stateTax = 20 + (annualTaxableWages - 1000) * (decimal)0.04;
                        else
                            stateTax = 220 + (annualTaxableWages - 6000) * (decimal)0.05;
                }
            
            // Only a positive annual tax is divided by the period count; zero or a negative value
            // becomes 0. For a positive period count the result is therefore never negative.
            if (stateTax > 0)
                stateTax = stateTax / annualNumberPayPeriods;
            else
                stateTax = 0;

            return stateTax;
        }
        
        /// <summary>
        /// Returns a per-period amount directly from per-period gross pay, with no annualizing,
        /// deductions or rounding. fixedRate is a percentage: six specific values are replaced by
        /// other percentages, and any other value is used as given.
        /// </summary>
        internal static decimal Arizona(decimal grossPay, decimal fixedRate)
        {
            decimal rate = 0;
            decimal tax = 0;

            // decimal equality ignores trailing zeros, so 10.70 matches the first test just as
            // 10.7 does. A value such as 10.71 falls through to the final else and is used
            // unchanged as the rate.
            if (fixedRate == (decimal)10.7) rate = (decimal)1.3;
            else if (fixedRate == (decimal)20.3) rate = (decimal)1.8;
            else if (fixedRate == (decimal)24.5) rate = (decimal)2.7;
            else if (fixedRate == (decimal)26.7) rate = (decimal)3.6;
            else if (fixedRate == (decimal)33.1) rate = (decimal)4.2;
            else if (fixedRate == (decimal)39.5) rate = (decimal)5.1;
            else rate = fixedRate;

            // The rate is a percent, hence the division by 100: a mapped rate of 1.3 on a gross of
            // 1000 gives 13. Nothing floors the result, so a negative rate or gross passes
            // straight through.
            tax = rate / 100 * grossPay;
            return tax;
        }
        
        /// <summary>
        /// Annualizes gross pay, subtracts a fixed 2200 deduction, applies the rate-less-constant
        /// ladder listed above, rounds the annual figure, subtracts a 26 credit per allowance and
        /// divides back to one period. Worked example, 52 periods of 600 and two allowances: annual
        /// 31200, less 2200 gives 29000. The tax is 29000 × 0.059 − 589.45 = 1121.55 before
        /// rounding, then 52 comes off for the allowances before the division.
        /// </summary>
        internal static decimal Arkansas(decimal grossPay, int annualNumberPayPeriods, int numberStateAllowances)
        {
            decimal incomeTax = 0;

            //         Income Not Over   Tax Is
            //            $4,300           0.9%
            //        $4,301 - $8,399     2.4%, less $ 64.49
            //        $8,400 - $12,599    3.4%, less $148.48
            //       $12,600 - $20,999    4.4%, less $274.47
            //       $21,000 - $35,099    5.9%, less $589.45
            //    $35,100 and Over        6.9%, less $940.44

            decimal annualTaxableWages = grossPay * annualNumberPayPeriods;

            // The 2200 deduction applies to everyone regardless of allowances. Wages under 2200
            // leave a negative amount, and the negative tax it produces is cleared by the final
            // floor.
            annualTaxableWages -= 2200;

            // Band edges are written as 4299, 8399 and so on, and each band subtracts a constant
            // instead of adding a base. The constants keep the ladder continuous: 4299 × 0.009 =
            // 38.69 in the first band, while 4300 in the second band gives 103.20 − 64.49 = 38.71.
            if (annualTaxableWages <= 4299)
                incomeTax = annualTaxableWages * (decimal).009;
            else
                if (annualTaxableWages <= 8399)
                    incomeTax = (annualTaxableWages * (decimal).024) - 64.49M;
                else
                    if (annualTaxableWages <= 12599)
                        incomeTax = (annualTaxableWages * (decimal).034) - 148.48M;
                    else
                        if (annualTaxableWages <= 20999)
                            incomeTax = (annualTaxableWages * (decimal).044) - 274.47M;
                        else
                            if (annualTaxableWages <= 35099)
                                incomeTax = (annualTaxableWages * (decimal).059) - 589.45M;
                            else
                                incomeTax = (annualTaxableWages * (decimal).069) - 940.44M;
            
            // Rounding is applied to the annual tax before the allowance credit and before the
            // division. The division afterwards is not rounded again.
            incomeTax = PayrollTaxes.RoundNumber(incomeTax, 0); //Bug #7447

            // The credit comes off the tax, not the wages: three allowances remove 78 from the
            // annual figure.
            incomeTax = incomeTax - (numberStateAllowances * 26);

            // A credit larger than the tax leaves a negative value, which becomes 0 rather than a
            // refund. Otherwise the annual figure is spread evenly over the periods.
            if (incomeTax > 0)
                incomeTax = incomeTax / (decimal)annualNumberPayPeriods;
            else
                incomeTax = 0;

            return incomeTax;
        }

        /// <summary>
        /// Handles three groups of maritalStatus codes, each with its own low-income threshold,
        /// standard deduction and bracket ladder. numberAdditionalAllows lowers wages by 1000 each
        /// before the ladder, while numberStateAllowances works afterwards as a 122.10 credit on
        /// the annual tax. Codes outside 1 to 5 produce zero. Worked example, code 1, 26 periods of
        /// 2000, one allowance: annual 52000, less 4129 gives 47871. The tax is 1581.57 + (47871 −
        /// 41629) × 0.088 = 2130.866; less 122.10 gives 2008.766, about 77.26 per period.
        /// </summary>
        internal static decimal California(decimal grossPay, int annualNumberPayPeriods, int maritalStatus, int numberStateAllowances, int numberAdditionalAllows)
        {
            // CALIFORNIA STATE INCOME TAX COMPUTATIONS
            //
            // Wages are annualized, the standard deduction and additional
            // allowances are subtracted, the tax is computed from the bracket
            // table for the filing status and the allowance credit is subtracted.

            decimal stateTax = 0;
            decimal annualTaxableWages = grossPay * annualNumberPayPeriods;

            switch (maritalStatus)
            {
                case 1: // single
                case 4: // married
                case 5: // head of household
                    // Codes 1, 4 and 5 pay nothing at or below 13687 of annual wages. Above that,
                    // the 4129 deduction and the additional allowances come off; these can still
                    // leave a negative amount whose negative tax the final floor clears.
                    if (annualTaxableWages > 13687)
                    {
                        annualTaxableWages -= 4129;
                        annualTaxableWages -= numberAdditionalAllows * 1000;
                        // Single ladder: each base is the previous base plus the band width times
                        // its rate, e.g. 8015 × 0.011 = 88.165, carried as 88.17. The 1.1% band
                        // runs from zero on the already-reduced wages.
                        if (annualTaxableWages <= 8015)
                            stateTax = annualTaxableWages * (decimal).011;
                        else if (annualTaxableWages <= 19001)
                            stateTax = 88.17M + ((annualTaxableWages - 8015) * (decimal).022);
                        else if (annualTaxableWages <= 29989)
                            stateTax = 329.86M + ((annualTaxableWages - 19001) * (decimal).044);
                        else if (annualTaxableWages <= 41629)
                            stateTax = 813.33M + ((annualTaxableWages - 29989) * (decimal).066);
                        else if (annualTaxableWages <= 52612)
                            stateTax = 1581.57M + ((annualTaxableWages - 41629) * (decimal).088);
                        else if (annualTaxableWages <= 268750)
                            stateTax = 2548.07M + ((annualTaxableWages - 52612) * (decimal).1023);
                        else if (annualTaxableWages <= 322499)
                            stateTax = 24658.99M + ((annualTaxableWages - 268750) * (decimal).1133);
                        else if (annualTaxableWages <= 537498)
                            stateTax = 30748.75M + ((annualTaxableWages - 322499) * (decimal).1243);
                        else if (annualTaxableWages <= 1000000)
                            stateTax = 57473.13M + ((annualTaxableWages - 537498) * (decimal).1353);
                        else 
                            stateTax = 120049.65M + ((annualTaxableWages - 1000000) * (decimal).1463);
                    }
                    else
                        stateTax = 0;
                    break;
                case 2: // married
                    // For code 2 the allowance count picks the deduction: 0 or 1 allowance use the
                    // 13687 threshold and 4129 deduction, two or more use 27373 and 8258. Wages at
                    // or under the chosen threshold are set to 0 rather than skipped, so the
                    // married ladder still runs and yields 0.
                    switch (numberStateAllowances)
                    {
                        case 0:
                        case 1:
                            if (annualTaxableWages > 13687)
                            {
                                annualTaxableWages -= 4129;
                                annualTaxableWages -= numberAdditionalAllows * 1000;
                            }
                            else
                                annualTaxableWages = 0;
                            break;
                        default:
                            if (annualTaxableWages > 27373)
                            {
                                annualTaxableWages -= 8258;
                                annualTaxableWages -= numberAdditionalAllows * 1000;
                            }
                            else
                                annualTaxableWages = 0;
                            break;
                    }
                    // Married ladder: its lower breakpoints are about twice the single ladder's
                    // (16030 against 8015, 38002 against 19001), with the same rates from 1.1% to
                    // 14.63%.
                    if (annualTaxableWages <= 16030)
                        stateTax = annualTaxableWages * (decimal).011;
                    else if (annualTaxableWages <= 38002)
                        stateTax = 176.33M + ((annualTaxableWages - 16030) * (decimal).022);
                    else if (annualTaxableWages <= 59978)
                        stateTax = 659.71M + ((annualTaxableWages - 38002) * (decimal).044);
                    else if (annualTaxableWages <= 83258)
                        stateTax = 1626.65M + ((annualTaxableWages - 59978) * (decimal).066);
                    else if (annualTaxableWages <= 105224)
                        stateTax = 3163.13M + ((annualTaxableWages - 83258) * (decimal).088);
                    else if (annualTaxableWages <= 537500)
                        stateTax = 5096.14M + ((annualTaxableWages - 105224) * (decimal).1023);
                    else if (annualTaxableWages <= 644998)
                        stateTax = 49317.97M + ((annualTaxableWages - 537500) * (decimal).1133);
                    else if (annualTaxableWages <= 1000000)
                        stateTax = 61497.49M + ((annualTaxableWages - 644998) * (decimal).1243);
                    else if (annualTaxableWages <= 1074996)
                        stateTax = 105624.24M + ((annualTaxableWages - 1000000) * (decimal).1353);
                    else
                        stateTax = 115771.20M + ((annualTaxableWages - 1074996) * (decimal).1463);
                    break;
                case 3: // head of household
                    // Code 3 uses the higher 27373 threshold and the 8258 deduction regardless of
                    // allowance count. It then applies its own ladder, whose bands differ from
                    // both other ladders after the first two.
                    if (annualTaxableWages > 27373)
                    {
                        annualTaxableWages -= 8258;
                        annualTaxableWages -= numberAdditionalAllows * 1000;

                        if (annualTaxableWages <= 16040)
                            stateTax = annualTaxableWages * (decimal).011;
                        else if (annualTaxableWages <= 38003)
                            stateTax = 176.44M + ((annualTaxableWages - 16040) * (decimal).022);
                        else if (annualTaxableWages <= 48990)
                            stateTax = 659.63M + ((annualTaxableWages - 38003) * (decimal).044);
                        else if (annualTaxableWages <= 60630)
                            stateTax = 1143.06M + ((annualTaxableWages - 48990) * (decimal).066);
                        else if (annualTaxableWages <= 71615)
                            stateTax = 1911.30M + ((annualTaxableWages - 60630) * (decimal).088);
                        else if (annualTaxableWages <= 365499)
                            stateTax = 2877.98M + ((annualTaxableWages - 71615) * (decimal).1023);
                        else if (annualTaxableWages <= 438599)
                            stateTax = 32942.31M + ((annualTaxableWages - 365499) * (decimal).1133);
                        else if (annualTaxableWages <= 730997)
                            stateTax = 41224.54M + ((annualTaxableWages - 438599) * (decimal).1243);
                        else if (annualTaxableWages <= 1000000)
                            stateTax = 77569.61M + ((annualTaxableWages - 730997) * (decimal).1353);
                        else
                            stateTax = 113965.72M + ((annualTaxableWages - 1000000) * (decimal).1463);
                    }
                    else
                        stateTax = 0;
                    break;
                // Any other code leaves stateTax at 0. The credit below then makes it negative,
                // and the floor returns 0.
                default:
                    stateTax = 0;
                    break;
            }

            // Credit of 122.10 per allowance against the annual tax; two allowances remove 244.20.
            stateTax -= (decimal)numberStateAllowances * 122.10M;

            // A positive annual tax is spread over the periods without rounding; anything else
            // returns 0.
            if (stateTax > 0)
                stateTax /= annualNumberPayPeriods;
            else
                stateTax = 0;

            return stateTax;
        }
        
        /// <summary>
        /// Flat 4.63% on annual wages after the per-allowance amount and the status deduction,
        /// rounded per period. Worked example, code 1, 24 periods of 2500, two allowances: 60000 −
        /// 8100 = 51900, less 2300 gives 49600. The annual tax is 2296.48, about 95.69 per period
        /// before rounding.
        /// </summary>
        internal static decimal Colorado(decimal grossPay, int annualNumberPayPeriods, int maritalStatus, int numberStateAllowances)
        {
            decimal stateTax = 0;

            //The annual single and head of household standard deduction is 
            //$2,300; the annual married-filing-joint standard deduction is $8,650.
            //The exemption allowance for each exemption is $4,050.
            //These amounts are subject to an annual adjustment.
            //This method computes the state tax.

            decimal annualTaxableWages = grossPay * annualNumberPayPeriods;

            // Allowances come off before the status deduction. Wages can already go negative here,
            // which gives a negative tax that the floor later clears.
            annualTaxableWages -= numberStateAllowances * 4050;
            // Codes 1, 3 and 4 use the smaller deduction and codes 2 and 5 the larger one. Any
            // other code matches neither case and leaves the tax at 0.
            switch (maritalStatus)
            {
                case 1:
                case 3:
                case 4:
                    stateTax = (annualTaxableWages - 2300) * (decimal).0463;
                    break;
                case 2:
                case 5:
                    stateTax = (annualTaxableWages - 8650) * (decimal).0463;
                    break;
            }

            // Rounding is applied to the per-period figure through PayrollTaxes.RoundNumber with 0
            // as its second argument. A non-positive tax bypasses it and returns 0.
            if (stateTax > 0)
            {
                stateTax = PayrollTaxes.RoundNumber(stateTax / annualNumberPayPeriods, 0);
            }
            else
                stateTax = 0;


            return stateTax;
        }
        
        /// <summary>
        /// tableNumber 1 to 5 selects every schedule: a personal exemption that shrinks as wages
        /// rise, a credit multiplier looked up on gross wages, the bracket ladder, a phase-out
        /// add-back and a benefit recapture. The annual tax is (ladder + add-back + recapture) × (1
        /// − multiplier), divided by the period count. A tableNumber outside 1 to 5 matches no
        /// case, so every part stays 0. Worked example, table 1, annual 30000: exemption 6000,
        /// multiplier 0.10, taxable 24000, ladder 1000, annual tax 900.
        /// </summary>
        internal static decimal Connecticut(decimal grossPay, int annualNumberPayPeriods, int tableNumber)
        {
            decimal stateTax = 0;
            decimal exemptionAmount = 0;
            decimal taxCreditMultiplier = 0;
            decimal addBackAmount = 0;
            decimal recaptureAmount = 0;
            bool recaptureFound = false;

            // This gross annual figure drives both the exemption loop and the credit multiplier
            // ladder. It is reduced by the exemption only afterwards, so those two lookups see
            // wages before any deduction.
            decimal annualTaxableWages = grossPay * annualNumberPayPeriods;

            // Loop counters for the exemption searches. tableS and tableM are reused later as
            // counters for the recapture loops.
            int tableN;
            int tableS;
            int tableM;
            int tableH;

            //Exemption amounts are reduced for taxable wages
            //above certain thresholds.

            switch (tableNumber)
            {
                case 1:

                    // Table 1 exemption: 12000 at or below 24000 of wages, then 1000 less for each
                    // started 1000 above that, reaching 0 at 36000. At 25500 the first passing
                    // test is 24000 + 2 × 1000 = 26000, so the exemption is 10000. Above 36000 no
                    // iteration matches and exemptionAmount keeps its initial 0.
                    for (tableN = 0; tableN <= 12; tableN++)
                    {
                        if (annualTaxableWages <= ((decimal)24000 + (decimal)tableN * (decimal)1000))
                        {
                            exemptionAmount = (decimal)12000 - (decimal)tableN * (decimal)1000;
                            break;
                        }
                    }

                    // The credit multiplier reads the same gross figure. It is 0 at or below 12000
                    // and 0.75 just above, then falls in steps through plateaus at 0.35, 0.15 and
                    // 0.10 down to 0 above 52500. At 16200 the multiplier is 0.60, so 60% of the
                    // computed tax is removed at the end.
                    if (annualTaxableWages <= (decimal)12000)
                        taxCreditMultiplier = (decimal)0;
                    else if (annualTaxableWages <= (decimal)15000)
                        taxCreditMultiplier = (decimal)0.75;
                    else if (annualTaxableWages <= (decimal)15500)
                        taxCreditMultiplier = (decimal)0.7;
                    else if (annualTaxableWages <= (decimal)16000)
                        taxCreditMultiplier = (decimal)0.65;
                    else if (annualTaxableWages <= (decimal)16500)
                        taxCreditMultiplier = (decimal)0.6;
                    else if (annualTaxableWages <= (decimal)17000)
                        taxCreditMultiplier = (decimal)0.55;
                    else if (annualTaxableWages <= (decimal)17500)
                        taxCreditMultiplier = (decimal)0.5;
                    else if (annualTaxableWages <= (decimal)18000)
                        taxCreditMultiplier = (decimal)0.45;
                    else if (annualTaxableWages <= (decimal)18500)
                        taxCreditMultiplier = (decimal)0.4;
                    else if (annualTaxableWages <= (decimal)20000)
                        taxCreditMultiplier = (decimal)0.35;
                    else if (annualTaxableWages <= (decimal)20500)
                        taxCreditMultiplier = (decimal)0.3;
                    else if (annualTaxableWages <= (decimal)21000)
                        taxCreditMultiplier = (decimal)0.25;
                    else if (annualTaxableWages <= (decimal)21500)
                        taxCreditMultiplier = (decimal)0.2;
                    else if (annualTaxableWages <= (decimal)25000)
                        taxCreditMultiplier = (decimal)0.15;
                    else if (annualTaxableWages <= (decimal)25500)
                        taxCreditMultiplier = (decimal)0.14;
                    else if (annualTaxableWages <= (decimal)26000)
                        taxCreditMultiplier = (decimal)0.13;
                    else if (annualTaxableWages <= (decimal)26500)
                        taxCreditMultiplier = (decimal)0.12;
                    else if (annualTaxableWages <= (decimal)27000)
                        taxCreditMultiplier = (decimal)0.11;
                    else if (annualTaxableWages <= (decimal)48000)
                        taxCreditMultiplier = (decimal)0.1;
                    else if (annualTaxableWages <= (decimal)48500)
                        taxCreditMultiplier = (decimal)0.09;
                    else if (annualTaxableWages <= (decimal)49000)
                        taxCreditMultiplier = (decimal)0.08;
                    else if (annualTaxableWages <= (decimal)49500)
                        taxCreditMultiplier = (decimal)0.07;
                    else if (annualTaxableWages <= (decimal)50000)
                        taxCreditMultiplier = (decimal)0.06;
                    else if (annualTaxableWages <= (decimal)50500)
                        taxCreditMultiplier = (decimal)0.05;
                    else if (annualTaxableWages <= (decimal)51000)
                        taxCreditMultiplier = (decimal)0.04;
                    else if (annualTaxableWages <= (decimal)51500)
                        taxCreditMultiplier = (decimal)0.03;
                    else if (annualTaxableWages <= (decimal)52000)
                        taxCreditMultiplier = (decimal)0.02;
                    else if (annualTaxableWages <= (decimal)52500)
                        taxCreditMultiplier = (decimal)0.01;
                    else
                        taxCreditMultiplier = (decimal)0;
                    break;

                case 2:

                    // Table 2 follows the same pattern scaled up: a 19000 exemption at or below
                    // 38000, 1000 less per started 1000 above that, and zero from 57000 on. Its
                    // multiplier ladder runs from 0.75 just above 19000 to 0 above 78500.
                    for (tableS = 0; tableS <= 19; tableS++)
                    {
                        if (annualTaxableWages <= ((decimal)38000 + (decimal)tableS * (decimal)1000))
                        {
                            exemptionAmount = (decimal)19000 - (decimal)tableS * (decimal)1000;
                            break;
                        }
                    }

                    if (annualTaxableWages <= (decimal)19000)
                        taxCreditMultiplier = (decimal)0;
                    else if (annualTaxableWages <= (decimal)24000)
                        taxCreditMultiplier = (decimal)0.75;
                    else if (annualTaxableWages <= (decimal)24500)
                        taxCreditMultiplier = (decimal)0.7;
                    else if (annualTaxableWages <= (decimal)25000)
                        taxCreditMultiplier = (decimal)0.65;
                    else if (annualTaxableWages <= (decimal)25500)
                        taxCreditMultiplier = (decimal)0.6;
                    else if (annualTaxableWages <= (decimal)26000)
                        taxCreditMultiplier = (decimal)0.55;
                    else if (annualTaxableWages <= (decimal)26500)
                        taxCreditMultiplier = (decimal)0.5;
                    else if (annualTaxableWages <= (decimal)27000)
                        taxCreditMultiplier = (decimal)0.45;
                    else if (annualTaxableWages <= (decimal)27500)
                        taxCreditMultiplier = (decimal)0.4;
                    else if (annualTaxableWages <= (decimal)34000)
                        taxCreditMultiplier = (decimal)0.35;
                    else if (annualTaxableWages <= (decimal)34500)
                        taxCreditMultiplier = (decimal)0.3;
                    else if (annualTaxableWages <= (decimal)35000)
                        taxCreditMultiplier = (decimal)0.25;
                    else if (annualTaxableWages <= (decimal)35500)
                        taxCreditMultiplier = (decimal)0.2;
                    else if (annualTaxableWages <= (decimal)44000)
                        taxCreditMultiplier = (decimal)0.15;
                    else if (annualTaxableWages <= (decimal)44500)
                        taxCreditMultiplier = (decimal)0.14;
                    else if (annualTaxableWages <= (decimal)45000)
                        taxCreditMultiplier = (decimal)0.13;
                    else if (annualTaxableWages <= (decimal)45500)
                        taxCreditMultiplier = (decimal)0.12;
                    else if (annualTaxableWages <= (decimal)46000)
                        taxCreditMultiplier = (decimal)0.11;
                    else if (annualTaxableWages <= (decimal)74000)
                        taxCreditMultiplier = (decimal)0.1;
                    else if (annualTaxableWages <=(decimal) 74500)
                        taxCreditMultiplier = (decimal)0.09;
                    else if (annualTaxableWages <=(decimal) 75000)
                        taxCreditMultiplier = (decimal)0.08;
                    else if (annualTaxableWages <= (decimal)75500)
                        taxCreditMultiplier = (decimal)0.07;
                    else if (annualTaxableWages <= (decimal)76000)
                        taxCreditMultiplier = (decimal)0.06;
                    else if (annualTaxableWages <= (decimal)76500)
                        taxCreditMultiplier = (decimal)0.05;
                    else if (annualTaxableWages <= (decimal)77000)
                        taxCreditMultiplier = (decimal)0.04;
                    else if (annualTaxableWages <= (decimal)77500)
                        taxCreditMultiplier = (decimal)0.03;
                    else if (annualTaxableWages <= (decimal)78000)
                        taxCreditMultiplier = (decimal)0.02;
                    else if (annualTaxableWages <= (decimal)78500)
                        taxCreditMultiplier = (decimal)0.01;
                    else
                        taxCreditMultiplier = (decimal)0;
                    break;

                case 3:

                    // Table 3: a 24000 exemption at or below 48000, reaching 0 at 72000. At 50000,
                    // for example, the first passing index is 2, giving 22000. Its multiplier
                    // ladder ends above 100500.
                    for (tableM = 0; tableM <= 24; tableM++)
                    {
                        if (annualTaxableWages <= ((decimal)48000 + (decimal)tableM * (decimal)1000))
                        {
                            exemptionAmount = (decimal)24000 - (decimal)tableM * (decimal)1000;
                            break;
                        }
                    }

                    if (annualTaxableWages <= (decimal)24000)
                        taxCreditMultiplier = (decimal)0;
                    else if (annualTaxableWages <= (decimal)30000)
                        taxCreditMultiplier = (decimal)0.75;
                    else if (annualTaxableWages <= (decimal)30500)
                        taxCreditMultiplier = (decimal)0.7;
                    else if (annualTaxableWages <= (decimal)31000)
                        taxCreditMultiplier = (decimal)0.65;
                    else if (annualTaxableWages <= (decimal)31500)
                        taxCreditMultiplier = (decimal)0.6;
                    else if (annualTaxableWages <= (decimal)32000)
                        taxCreditMultiplier = (decimal)0.55;
                    else if (annualTaxableWages <= (decimal)32500)
                        taxCreditMultiplier = (decimal)0.5;
                    else if (annualTaxableWages <= (decimal)33000)
                        taxCreditMultiplier = (decimal)0.45;
                    else if (annualTaxableWages <= (decimal)33500)
                        taxCreditMultiplier = (decimal)0.4;
                    else if (annualTaxableWages <= (decimal)40000)
                        taxCreditMultiplier = (decimal)0.35;
                    else if (annualTaxableWages <= (decimal)40500)
                        taxCreditMultiplier = (decimal)0.3;
                    else if (annualTaxableWages <= (decimal)41000)
                        taxCreditMultiplier = (decimal)0.25;
                    else if (annualTaxableWages <= (decimal)41500)
                        taxCreditMultiplier = (decimal)0.2;
                    else if (annualTaxableWages <= (decimal)50000)
                        taxCreditMultiplier = (decimal)0.15;
                    else if (annualTaxableWages <= (decimal)50500)
                        taxCreditMultiplier = (decimal)0.14;
                    else if (annualTaxableWages <= (decimal)51000)
                        taxCreditMultiplier = (decimal)0.13;
                    else if (annualTaxableWages <= (decimal)51500)
                        taxCreditMultiplier = (decimal)0.12;
                    else if (annualTaxableWages <= (decimal)52000)
                        taxCreditMultiplier = (decimal)0.11;
                    else if (annualTaxableWages <= (decimal)96000)
                        taxCreditMultiplier = (decimal)0.1;
                    else if (annualTaxableWages <= (decimal)96500)
                        taxCreditMultiplier = (decimal)0.09;
                    else if (annualTaxableWages <= (decimal)97000)
                        taxCreditMultiplier = (decimal)0.08;
                    else if (annualTaxableWages <= (decimal)97500)
                        taxCreditMultiplier = (decimal)0.07;
                    else if (annualTaxableWages <= (decimal)98000)
                        taxCreditMultiplier = (decimal)0.06;
                    else if (annualTaxableWages <= (decimal)98500)
                        taxCreditMultiplier = (decimal)0.05;
                    else if (annualTaxableWages <= (decimal)99000)
                        taxCreditMultiplier = (decimal)0.04;
                    else if (annualTaxableWages <= (decimal)99500)
                        taxCreditMultiplier = (decimal)0.03;
                    else if (annualTaxableWages <= (decimal)100000)
                        taxCreditMultiplier = (decimal)0.02;
                    else if (annualTaxableWages <= (decimal)100500)
                        taxCreditMultiplier = (decimal)0.01;
                    else
                        taxCreditMultiplier = 0;
                    break;

                // Table 4 has no exemption and no credit multiplier, so its tax is the full ladder
                // amount plus add-back and recapture.
                case 4:
                    exemptionAmount = (decimal)0;
                    taxCreditMultiplier = (decimal)0;
                    break;

                case 5:

                    // Table 5: a 15000 exemption at or below 30000 and zero from 45000 on. Its
                    // multiplier ladder runs from 0.75 just above 15000 to 0 above 64500.
                    for (tableH = 0; tableH <= 15; tableH++)
                    {
                        if (annualTaxableWages <= ((decimal)30000 + (decimal)tableH * (decimal)1000))
                        {
                            exemptionAmount = (decimal)15000 - (decimal)tableH * (decimal)1000;
                            break;
                        }
                    }

                    if (exemptionAmount < (decimal)0)
                    {
                        exemptionAmount = (decimal)0;
                    }

                    if (annualTaxableWages <= (decimal)15000)
                        taxCreditMultiplier = (decimal)0;
                    else if (annualTaxableWages <= (decimal)18800)
                        taxCreditMultiplier = (decimal)0.75;
                    else if (annualTaxableWages <= (decimal)19300)
                        taxCreditMultiplier = (decimal)0.7;
                    else if (annualTaxableWages <= (decimal)19800)
                        taxCreditMultiplier = (decimal)0.65;
                    else if (annualTaxableWages <= (decimal)20300)
                        taxCreditMultiplier = (decimal)0.6;
                    else if (annualTaxableWages <= (decimal)20800)
                        taxCreditMultiplier = (decimal)0.55;
                    else if (annualTaxableWages <= (decimal)21300)
                        taxCreditMultiplier = (decimal)0.5;
                    else if (annualTaxableWages <=(decimal) 21800)
                        taxCreditMultiplier = (decimal)0.45;
                    else if (annualTaxableWages <=(decimal) 22300)
                        taxCreditMultiplier = (decimal)0.4;
                    else if (annualTaxableWages <= (decimal)25000)
                        taxCreditMultiplier = (decimal)0.35;
                    else if (annualTaxableWages <= (decimal)25500)
                        taxCreditMultiplier = (decimal)0.3;
                    else if (annualTaxableWages <= (decimal)26000)
                        taxCreditMultiplier = (decimal)0.25;
                    else if (annualTaxableWages <= (decimal)26500)
                        taxCreditMultiplier = (decimal)0.2;
                    else if (annualTaxableWages <= (decimal)31300)
                        taxCreditMultiplier = (decimal)0.15;
                    else if (annualTaxableWages <= (decimal)31800)
                        taxCreditMultiplier = (decimal)0.14;
                    else if (annualTaxableWages <= (decimal)32300)
                        taxCreditMultiplier = (decimal)0.13;
                    else if (annualTaxableWages <= (decimal)32800)
                        taxCreditMultiplier = (decimal)0.12;
                    else if (annualTaxableWages <=(decimal) 33300)
                        taxCreditMultiplier = (decimal)0.11;
                    else if (annualTaxableWages <= (decimal)60000)
                        taxCreditMultiplier = (decimal)0.1;
                    else if (annualTaxableWages <= (decimal)60500)
                        taxCreditMultiplier = (decimal)0.09;
                    else if (annualTaxableWages <= (decimal)61000)
                        taxCreditMultiplier = (decimal)0.08;
                    else if (annualTaxableWages <=(decimal) 61500)
                        taxCreditMultiplier = (decimal)0.07;
                    else if (annualTaxableWages <= (decimal)62000)
                        taxCreditMultiplier = (decimal)0.06;
                    else if (annualTaxableWages <= (decimal)62500)
                        taxCreditMultiplier = (decimal)0.05;
                    else if (annualTaxableWages <= (decimal)63000)
                        taxCreditMultiplier = (decimal)0.04;
                    else if (annualTaxableWages <= (decimal)63500)
                        taxCreditMultiplier = (decimal)0.03;
                    else if (annualTaxableWages <= (decimal)64000)
                        taxCreditMultiplier = (decimal)0.02;
                    else if (annualTaxableWages <= (decimal)64500)
                        taxCreditMultiplier = (decimal)0.01;
                    else
                        taxCreditMultiplier = (decimal)0;
                    break;
            }

            // From here annualTaxableWages means wages after the exemption. The ladder, add-back
            // and recapture lookups below all read this reduced value.
            annualTaxableWages -= exemptionAmount;

            // An exemption larger than wages would otherwise give the ladder a negative input.
            // Clamping at 0 keeps every later lookup in its lowest band.
            if (annualTaxableWages < (decimal)0)
            {
                annualTaxableWages = (decimal)0;
            }

            //Logic for computing state tax depends on
            //whether the tax tables are tax tables are phased
            switch (tableNumber)
            {
                // Tables 1, 4 and 5 share one ladder: 3% to 10000, then 5%, 5.5%, 6%, 6.5%, 6.9%
                // and 6.99%. Each base is the tax at the edge below it (10000 × 3% = 300; 300 +
                // 40000 × 5% = 2300).
                case 1:
                case 4:
                case 5:
                    if (annualTaxableWages <= (decimal)10000)
                        stateTax = (annualTaxableWages) * (decimal).03;
                    else if (annualTaxableWages <= (decimal)50000)
                        stateTax = (annualTaxableWages - (decimal)10000) * (decimal).05 + (decimal)300;
                    else if (annualTaxableWages <= (decimal)100000)
                        stateTax = (annualTaxableWages - (decimal)50000) * (decimal).055 + (decimal)2300;
                    else if (annualTaxableWages <= (decimal)200000)
                        stateTax = (annualTaxableWages - (decimal)100000) * (decimal).06 + (decimal)5050;
                    else if (annualTaxableWages <= (decimal)250000)
                        stateTax = (annualTaxableWages - (decimal)200000) * (decimal).065 + (decimal)11050;
                    else if (annualTaxableWages <= (decimal)500000)
                        stateTax = (annualTaxableWages - (decimal)250000) * (decimal).069 + (decimal)14300;
                    else
                        stateTax = (annualTaxableWages - (decimal)500000) * (decimal)0.0699 + (decimal)31550;
                    break;

                // Table 2's ladder multiplies table 1's edges by 1.6 (16000, 80000, 160000 …) and
                // its bases likewise (480, 3680, 8080 …), with the same rates.
                case 2:
                    if (annualTaxableWages <= (decimal)16000)
                        stateTax = (annualTaxableWages) * (decimal).03;
                    else if (annualTaxableWages <= (decimal)80000)
                        stateTax = (annualTaxableWages - (decimal)16000) * (decimal).05 + (decimal)480;
                    else if (annualTaxableWages <= (decimal)160000)
                        stateTax = (annualTaxableWages - (decimal)80000) * (decimal).055 + (decimal)3680;
                    else if (annualTaxableWages <= (decimal)320000)
                        stateTax = (annualTaxableWages - (decimal)160000) * (decimal).06 + (decimal)8080;
                    else if (annualTaxableWages <= (decimal)400000)
                        stateTax = (annualTaxableWages - (decimal)320000) * (decimal).065 + (decimal)17680;
                    else if (annualTaxableWages <= (decimal)800000)
                        stateTax = (annualTaxableWages - (decimal)400000) * (decimal).069 + (decimal)22880;
                    else
                        stateTax = (annualTaxableWages - (decimal)800000) * (decimal)0.0699 + (decimal)50480;
                    break;

                // Table 3's ladder doubles table 1's edges (20000, 100000 …) and bases (600, 4600,
                // 10100 …).
                case 3:
                    if (annualTaxableWages <= (decimal)20000)
                        stateTax = (annualTaxableWages) * (decimal).03;
                    else if (annualTaxableWages <= (decimal)100000)
                        stateTax = (annualTaxableWages - (decimal)20000) * (decimal).05 + (decimal)600;
                    else if (annualTaxableWages <= (decimal)200000)
                        stateTax = (annualTaxableWages - (decimal)100000) * (decimal).055 + (decimal)4600;
                    else if (annualTaxableWages <= (decimal)400000)
                        stateTax = (annualTaxableWages - (decimal)200000) * (decimal).06 + (decimal)10100;
                    else if (annualTaxableWages <= (decimal)500000)
                        stateTax = (annualTaxableWages - (decimal)400000) * (decimal).065 + (decimal)22100;
                    else if (annualTaxableWages <= (decimal)1000000)
                        stateTax = (annualTaxableWages - (decimal)500000) * (decimal).069 + (decimal)28600;
                    else
                        stateTax = (annualTaxableWages - (decimal)1000000) * (decimal)0.0699 + (decimal)63100;
                    break;
            }

            //Phase-out add-back amount depends on the table
            switch (tableNumber)
            {
                case 1:
                case 4:
                    // Add-back for tables 1 and 4: nothing at or below 50250, then 20 more for
                    // each 2500 band, capped at 200 above 72750. At 60000 the add-back is 80.
                    if (annualTaxableWages <= (decimal)50250)
                        addBackAmount = (decimal)0;
                    else if (annualTaxableWages <=(decimal) 52750)
                        addBackAmount = (decimal)20;
                    else if (annualTaxableWages <=(decimal) 55250)
                        addBackAmount = (decimal)40;
                    else if (annualTaxableWages <= (decimal)57750)
                        addBackAmount = (decimal)60;
                    else if (annualTaxableWages <= (decimal)60250)
                        addBackAmount = (decimal)80;
                    else if (annualTaxableWages <= (decimal)62750)
                        addBackAmount = (decimal)100;
                    else if (annualTaxableWages <=(decimal) 65250)
                        addBackAmount = (decimal)120;
                    else if (annualTaxableWages <= (decimal)67750)
                        addBackAmount = (decimal)140;
                    else if (annualTaxableWages <= (decimal)70250)
                        addBackAmount = (decimal)160;
                    else if (annualTaxableWages <= (decimal)72750)
                        addBackAmount = (decimal)180;
                    else
                        addBackAmount = (decimal)200;
                    break;

                case 2:
                    // Table 2 adds 32 per 4000 band above 78500, capped at 320 above 114500. For
                    // example, 90000 falls in the band ending at 90500 and adds 96.
                    if (annualTaxableWages <= (decimal)78500)
                        addBackAmount = (decimal)0;
                    else if (annualTaxableWages <= (decimal)82500)
                        addBackAmount = (decimal)32;
                    else if (annualTaxableWages <= (decimal)86500)
                        addBackAmount = (decimal)64;
                    else if (annualTaxableWages <= (decimal)90500)
                        addBackAmount = (decimal)96;
                    else if (annualTaxableWages <= (decimal)94500)
                        addBackAmount = (decimal)128;
                    else if (annualTaxableWages <= (decimal)98500)
                        addBackAmount = (decimal)160;
                    else if (annualTaxableWages <= (decimal)102500)
                        addBackAmount = (decimal)192;
                    else if (annualTaxableWages <= (decimal)106500)
                        addBackAmount = (decimal)224;
                    else if (annualTaxableWages <= (decimal)110500)
                        addBackAmount = (decimal)256;
                    else if (annualTaxableWages <= (decimal)114500)
                        addBackAmount = (decimal)288;
                    else
                        addBackAmount = (decimal)320;
                    break;

                case 3:
                    // Table 3 adds 40 per 5000 band above 100500, capped at 400 above 145500.
                    if (annualTaxableWages <= (decimal)100500)
                        addBackAmount = (decimal)0;
                    else if (annualTaxableWages <= (decimal)105500)
                        addBackAmount = (decimal)40;
                    else if (annualTaxableWages <= (decimal)110500)
                        addBackAmount = (decimal)80;
                    else if (annualTaxableWages <= (decimal)115500)
                        addBackAmount = (decimal)120;
                    else if (annualTaxableWages <= (decimal)120500)
                        addBackAmount = (decimal)160;
                    else if (annualTaxableWages <= (decimal)125500)
                        addBackAmount = (decimal)200;
                    else if (annualTaxableWages <= (decimal)130500)
                        addBackAmount = (decimal)240;
                    else if (annualTaxableWages <= (decimal)135500)
                        addBackAmount = (decimal)280;
                    else if (annualTaxableWages <= (decimal)140500)
                        addBackAmount = (decimal)320;
                    else if (annualTaxableWages <= (decimal)145500)
                        addBackAmount = (decimal)360;
                    else
                        addBackAmount = (decimal)400;
                    break;

                case 5:
                    // Table 5 adds 20 per 5000 band above 56500, capped at 200 above 101500.
                    if (annualTaxableWages <= (decimal)56500)
                        addBackAmount = (decimal)0;
                    else if (annualTaxableWages <= (decimal)61500)
                        addBackAmount = (decimal)20;
                    else if (annualTaxableWages <= (decimal)66500)
                        addBackAmount = (decimal)40;
                    else if (annualTaxableWages <= (decimal)71500)
                        addBackAmount = (decimal)60;
                    else if (annualTaxableWages <= (decimal)76500)
                        addBackAmount = (decimal)80;
                    else if (annualTaxableWages <= (decimal)81500)
                        addBackAmount = (decimal)100;
                    else if (annualTaxableWages <= (decimal)86500)
                        addBackAmount = (decimal)120;
                    else if (annualTaxableWages <= (decimal)91500)
                        addBackAmount = (decimal)140;
                    else if (annualTaxableWages <= (decimal)96500)
                        addBackAmount = (decimal)160;
                    else if (annualTaxableWages <= (decimal)101500)
                        addBackAmount = (decimal)180;
                    else
                        addBackAmount = (decimal)200;
                    break;
            }

            //Benefit recapture amount depends on the table
            switch (tableNumber)
            {
                case 1:
                case 4:
                case 5:
                    // Recapture for tables 1, 4 and 5 is 0 up to 200000. Above that it is 90 for
                    // each started 5000, through 345000, where the last index, 29, gives 2610.
                    // recaptureFound records whether a band matched, so the next schedule is tried
                    // only when none did.
                    for (tableS = 0; tableS <= 29; tableS++)
                    {
                        if (annualTaxableWages <= ((decimal)200000 + (decimal)tableS * (decimal)5000))
                        {
                            recaptureAmount = (decimal)tableS * (decimal)90;
                            recaptureFound = true;
                            break;
                        }
                    }
                    // The second schedule starts at 2700 and adds 50 per started 5000 above
                    // 500000. Wages between 345000 and 500000 match its first iteration and get
                    // 2700; at 520000 the first passing index is 4, giving 2900.
                    if (!recaptureFound)
                    {
                        for (tableM = 0; tableM <= 8; tableM++)
                        {
                            if (annualTaxableWages <= ((decimal)500000 + (decimal)tableM * (decimal)5000))
                            {
                                recaptureAmount = (decimal)tableM * (decimal)50 + (decimal)2700;
                                recaptureFound = true;
                                break;
                            }
                        }
                    }
                    // Wages above 540000, beyond both loops, take the flat 3150.
                    if (!recaptureFound)
                        recaptureAmount = (decimal)3150;
                    break;
                case 2:
                    // Table 2 scales the same design: 140 per started 8000 above 320000 through
                    // 552000, then 4200 plus 80 per started 8000 above 800000 through 864000, and
                    // 4920 beyond that.
                    for (tableS = 0; tableS <= 29; tableS++)
                    {
                        if (annualTaxableWages <= ((decimal)320000 + (decimal)tableS * (decimal)8000))
                        {
                            recaptureAmount = (decimal)tableS * (decimal)140;
                            recaptureFound = true;
                            break;
                        }
                    }
                    if (!recaptureFound)
                    {
                        for (tableM = 0; tableM <= 8; tableM++)
                        {
                            if (annualTaxableWages <= ((decimal)800000 + (decimal)tableM * (decimal)8000))
                            {
                                recaptureAmount = (decimal)tableM * (decimal)80 + (decimal)4200;
                                recaptureFound = true;
                                break;
                            }
                        }
                    }
                    if (!recaptureFound)
                        recaptureAmount = (decimal)4920;
                    break;
                case 3:
                    // Table 3: 180 per started 10000 above 400000 through 690000, then 5400 plus
                    // 100 per started 10000 above 1000000 through 1080000, and 6300 beyond that.
                    for (tableS = 0; tableS <= 29; tableS++)
                    {
                        if (annualTaxableWages <= ((decimal)400000 + (decimal)tableS * (decimal)10000))
                        {
                            recaptureAmount = (decimal)tableS * (decimal)180;
                            recaptureFound = true;
                            break;
                        }
                    }
                    if (!recaptureFound)
                    {
                        for (tableM = 0; tableM <= 8; tableM++)
                        {
                            if (annualTaxableWages <= ((decimal)1000000 + (decimal)tableM * (decimal)10000))
                            {
                                recaptureAmount = (decimal)tableM * (decimal)100 + (decimal)5400;
                                recaptureFound = true;
                                break;
                            }
                        }
                    }
                    if (!recaptureFound)
                        recaptureAmount = (decimal)6300;
                    break;
            }

            // Add-back and recapture are added to the ladder tax before the credit multiplier is
            // applied, so the credit reduces them too. A multiplier of 0.10 keeps 90% of the sum,
            // and 0 keeps all of it.
            stateTax = stateTax + addBackAmount + recaptureAmount;
            stateTax *= (decimal)1 - taxCreditMultiplier;

            // Only a positive result is divided. Zero wages and out-of-range tables reach this
            // point with 0 and return 0.
            if (stateTax > 0)
                stateTax = stateTax / annualNumberPayPeriods;
            else
                stateTax = 0;

            return stateTax;
        }

        /// <summary>
        /// Annualizes wages, subtracts a deduction chosen by code, applies a ladder that is zero up
        /// to 2000, subtracts a 110 credit per allowance and divides. Worked example, code 1, 52
        /// periods of 800, one allowance: 41600 − 3250 = 38350. The tax is 1001 + 13350 × 0.0555 =
        /// 1741.925; less 110 gives 1631.925, about 31.38 per period.
        /// </summary>
        internal static decimal Delaware(decimal grossPay, int annualNumberPayPeriods, int maritalStatus, int numberStateAllowances)
        {
            decimal stateTax = 0;

            // "... is $2,000 [for married filing jointly] or $1,000 in other 
            // cases." "... [the standard deductions for single, married filing 
            // separately and head of households are] $3,250 and $6,500 
            // respectively." "... [the Personal Exemption is] $110."

            decimal annualTaxableWages = grossPay * annualNumberPayPeriods;

            // Codes 1, 3 and 4 subtract 3250 and codes 2 and 5 subtract 6500. Any other code
            // subtracts nothing, so its wages reach the ladder without a deduction.
            switch (maritalStatus)
            {
                case 1:
                case 3:
                case 4:
                    annualTaxableWages -= 3250;  //[$1,750 + $1,500]
                    break;
                case 2:
                case 5:
                    annualTaxableWages -= 6500;  //[3,500 + $3,000]
                    break;
            }

            // The first 2000 is untaxed. Each later base is the tax at the edge below it: 3000 ×
            // 2.2% = 66, then 66 + 5000 × 3.9% = 261.
            if (annualTaxableWages <= 2000)
                stateTax = (decimal)0.0;
            else
                if (annualTaxableWages <= 5000)
                    stateTax = (annualTaxableWages - 2000) * (decimal).022;
                else
                    if (annualTaxableWages <= 10000)
                        stateTax = 66 + (annualTaxableWages - 5000) * (decimal).039;
                    else
                        if (annualTaxableWages <= 20000)
                            stateTax = 261 + (annualTaxableWages - 10000) * (decimal).048;
                        else
                            if (annualTaxableWages <= 25000)
                                stateTax = 741 + (annualTaxableWages - 20000) * (decimal).052;
                            else
                                if (annualTaxableWages <= 60000)
                                    stateTax = 1001 + (annualTaxableWages - 25000) * (decimal).0555;
                                else
                                    stateTax = 2943.50M + (annualTaxableWages - 60000) * (decimal).066;

            // Allowances reduce the tax, not the wages: two allowances take 220 off the annual
            // figure. A credit larger than the tax ends in 0 after the check below.
            stateTax = stateTax - (numberStateAllowances * 110);

            if (stateTax > 0)
                stateTax /= annualNumberPayPeriods;
            else
                stateTax = 0;

            return stateTax;
        }

        /// <summary>
        /// Applies one ladder to annual wages less 1775 per allowance. Worked example, 26 periods
        /// of 3000, one allowance: 78000 − 1775 = 76225. The tax is 3500 + 16225 × 0.085 =
        /// 4879.125, about 187.66 per period, unrounded.
        /// </summary>
        internal static decimal DistrictOfColumbia(decimal grossPay, int annualNumberPayPeriods, int maritalStatus, int numberStateAllowances)
        {
            decimal stateTax = 0;

            // "Over->       Rate     Limited
            //  $    -  $10,000 4.00%  $     --
            //  $10,000 - $40,000 6.00%  $400.  
            //  $40,000 - $60,000 6.50%  $2,200.00
            //  $60,000 - $350,000 8.50% $3,500.00  
            //  $350,000 - - $1,000,000 8.75% $28,150.00
            //  $1,000,000 - - $999,999,999 8.95% $85,025.00"

            decimal annualTaxableWages;

            //Compute annualTaxableWages
            annualTaxableWages = grossPay * annualNumberPayPeriods;

            //Subtract state allowances for all cases
            annualTaxableWages -= numberStateAllowances * 1775;

            //Compute taxes: for all cases
            if (annualTaxableWages <= 10000)
                stateTax = annualTaxableWages * (decimal).04;
            else
                if (annualTaxableWages <= 40000)
                    stateTax = 400 + (annualTaxableWages - 10000) * (decimal).06;
                else
                    if (annualTaxableWages <= 60000)
                        stateTax = 2200 + (annualTaxableWages - 40000) * (decimal).065;
                    else
                        if (annualTaxableWages <= 350000)
                            stateTax = 3500 + (annualTaxableWages - 60000) * (decimal).085;
                        else
                            if (annualTaxableWages <= 1000000)
                                stateTax = 28150 + (annualTaxableWages - 350000) * (decimal).0875;
                            else
                                stateTax = 85025 + (annualTaxableWages - 1000000) * (decimal).0895;

            //Convert stateTax to a per payperiod value
            stateTax /= annualNumberPayPeriods;
            // Division happens before the sign check here, so a negative annual tax from negative
            // wages first becomes a negative per-period value and is then replaced by 0.
            if (stateTax < 0)
                stateTax = 0;

            return stateTax;
        }

        /// <summary>
        /// Computes federal withholding with the same annualize, deduct, ladder and divide pattern;
        /// the variable named stateTax holds the federal amount. Codes 1, 3 and 4 use the single
        /// ladder, taxed above 2300, and codes 2 and 5 the married ladder, taxed above 8650; other
        /// codes return 0. Worked example, code 1, 52 periods of 1000, one allowance: 52000 − 4050
        /// = 47950. The tax is 5226.25 + 7700 × 0.25 = 7151.25, about 137.52 per period.
        /// </summary>
        internal static decimal Federal_CurrentTable(decimal grossPay, int annualNumberPayPeriods, int maritalStatus, int numberAllowances)
        {
            decimal stateTax = 0;
            decimal taxableAmount;
            decimal annualTaxableAmount = 0;

            annualTaxableAmount = grossPay * annualNumberPayPeriods;

            // 4050 per allowance. When allowances exceed wages the amount goes negative, which
            // lands in the zero band of either ladder, so no separate floor is needed.
            annualTaxableAmount -= (numberAllowances * 4050);

            switch (maritalStatus)
            {
                case 1:
                case 3:
                case 4://Single person (single)
                    // Each band's base is the tax at its lower edge: (11625 − 2300) × 10% =
                    // 932.50, then 932.50 + 28625 × 15% = 5226.25.
                    if (annualTaxableAmount <= 2300)
                        stateTax = (decimal)0;
                    else
                    if (annualTaxableAmount <= 11625)
                    {
                        taxableAmount = annualTaxableAmount - 2300;
                        stateTax = taxableAmount * (decimal).10;
                    }
                    else
                        if (annualTaxableAmount <= 40250)
                        {
                            taxableAmount = annualTaxableAmount - 11625;
                            stateTax = (decimal)932.50 + (taxableAmount * (decimal).15);
                        }
                        else
                            if (annualTaxableAmount <= 94200)
                            {
                                taxableAmount = annualTaxableAmount - 40250;
                                stateTax = (decimal)5226.25 + (taxableAmount * (decimal).25);
                            }
                            else
                                if (annualTaxableAmount <= 193950)
                                {
                                    taxableAmount = annualTaxableAmount - 94200;
                                    stateTax = (decimal)18713.75 + (taxableAmount * (decimal).28);
                                }
                                else
                                    if (annualTaxableAmount <= 419000)
                                    {
                                        taxableAmount = annualTaxableAmount - 193950;
                                        stateTax = (decimal)46643.75 + (taxableAmount * (decimal).33);
                                    }
                                    else
                                        if (annualTaxableAmount <= 420700)
                                        {
                                            taxableAmount = annualTaxableAmount - 419000;
                                            stateTax = (decimal)120910.25 + (taxableAmount * (decimal).35);
                                        }
                                        else
                                        {
                                            taxableAmount = annualTaxableAmount - 420700;
                                            stateTax = (decimal)121505.25 + (taxableAmount * (decimal).396);
                                        }
                    break;

                case 2:
                case 5:
                    // Married ladder: (27300 − 8650) × 10% = 1865, then 1865 + 57250 × 15% =
                    // 10452.50, and so on up to 39.6% above 479350.
                    if (annualTaxableAmount <= 8650)
                        stateTax = (decimal)0;
                    else
                        if (annualTaxableAmount <= 27300)
                            stateTax = (annualTaxableAmount - 8650) * (decimal).10;
                        else
                            if (annualTaxableAmount <= 84550)
                                stateTax = (decimal)1865.00 + ((annualTaxableAmount - 27300) * (decimal).15);
                            else
                                if (annualTaxableAmount <= 161750)
                                    stateTax = (decimal)10452.50 + ((annualTaxableAmount - 84550) * (decimal).25);
                                else
                                    if (annualTaxableAmount <= 242000)
                                        stateTax = (decimal)29752.50 + ((annualTaxableAmount - 161750) * (decimal).28);
                                    else
                                        if (annualTaxableAmount <= 425350)
                                            stateTax = (decimal)52222.50 + ((annualTaxableAmount - 242000) * (decimal).33);
                                        else
                                            if (annualTaxableAmount <= 479350)
                                                stateTax = (decimal)112728.00 + ((annualTaxableAmount - 425350) * (decimal).35);
                                            else
                                                stateTax = (decimal)131628.00 + ((annualTaxableAmount - 479350) * (decimal).396);
                    break;
            }
            // There is no rounding and no sign check. Every path above yields 0 or more, so the
            // quotient is never negative for a positive period count.
            stateTax = stateTax / annualNumberPayPeriods;

            return stateTax;
        }

        /// <summary>
        /// Same structure and allowance amount as Federal_CurrentTable, with a different set of
        /// thresholds and bases. Worked example, code 2, 26 periods of 3000, two allowances: 78000
        /// − 8100 = 69900. The tax is 1855 + 42800 × 0.15 = 8275, about 318.27 per period.
        /// </summary>
        internal static decimal Federal_PreviousTable(decimal grossPay, int annualNumberPayPeriods, int maritalStatus, int numberAllowances)
        {
            decimal stateTax = 0;
            decimal taxableAmount;
            decimal annualTaxableAmount = 0;

            annualTaxableAmount = grossPay * annualNumberPayPeriods;

            annualTaxableAmount -= (numberAllowances * 4050);

            switch (maritalStatus)
            {
                case 1:
                case 3:
                case 4:
                    // The single ladder starts above 2250; (11525 − 2250) × 10% = 927.50 becomes
                    // the next band's base.
                    if (annualTaxableAmount <= 2250)
                        stateTax = (decimal)0;
                    else
                    if (annualTaxableAmount <= 11525)
                    {
                        taxableAmount = annualTaxableAmount - 2250;
                        stateTax = taxableAmount * (decimal).10;
                    }
                    else
                        if (annualTaxableAmount <= 39900)
                        {
                            taxableAmount = annualTaxableAmount - 11525;
                            stateTax = (decimal)927.50 + (taxableAmount * (decimal).15);
                        }
                        else
                            if (annualTaxableAmount <= 93400)
                            {
                                taxableAmount = annualTaxableAmount - 39900;
                                stateTax = (decimal)5183.75 + (taxableAmount * (decimal).25);
                            }
                            else
                                if (annualTaxableAmount <= 192400)
                                {
                                    taxableAmount = annualTaxableAmount - 93400;
                                    stateTax = (decimal)18558.75 + (taxableAmount * (decimal).28);
                                }
                                else
                                    if (annualTaxableAmount <= 415600)
                                    {
                                        taxableAmount = annualTaxableAmount - 192400;
                                        stateTax = (decimal)46278.75 + (taxableAmount * (decimal).33);
                                    }
                                    else
                                        if (annualTaxableAmount <= 417300)
                                        {
                                            taxableAmount = annualTaxableAmount - 415600;
                                            stateTax = (decimal)119934.75 + (taxableAmount * (decimal).35);
                                        }
                                        else
                                        {
                                            taxableAmount = annualTaxableAmount - 417300;
                                            stateTax = (decimal)120529.75 + (taxableAmount * (decimal).396);
                                        }
                    break;

                case 2:
                case 5:
                    // The married ladder starts above 8550; (27100 − 8550) × 10% = 1855 becomes
                    // the next band's base.
                    if (annualTaxableAmount <= 8550)
                        stateTax = (decimal)0;
                    else
                        if (annualTaxableAmount <= 27100)
                            stateTax = (annualTaxableAmount - 8550) * (decimal).10;
                        else
                            if (annualTaxableAmount <= 83850)
                                stateTax = (decimal)1855.00 + ((annualTaxableAmount - 27100) * (decimal).15);
                            else
                                if (annualTaxableAmount <= 160450)
                                    stateTax = (decimal)10367.50 + ((annualTaxableAmount - 83850) * (decimal).25);
                                else
                                    if (annualTaxableAmount <= 240000)
                                        stateTax = (decimal)29517.50 + ((annualTaxableAmount - 160450) * (decimal).28);
                                    else
                                        if (annualTaxableAmount <= 421900)
                                            stateTax = (decimal)51791.50 + ((annualTaxableAmount - 240000) * (decimal).33);
                                        else
                                            if (annualTaxableAmount <= 475500)
                                                stateTax = (decimal)111818.50 + ((annualTaxableAmount - 421900) * (decimal).35);
                                            else
                                                stateTax = (decimal)130578.50 + ((annualTaxableAmount - 475500) * (decimal).396);
                    break;
            }
            stateTax = stateTax / annualNumberPayPeriods;

            return stateTax;
        }

        /// <summary>
        /// Subtracts a status-dependent standard deduction, a fixed personal amount when at least
        /// one allowance is claimed, and 3000 per additional allowance. It then applies one of
        /// three ladders chosen by code. Worked example, code 1, 52 periods of 700, one allowance:
        /// 36400 − 2300 − 2700 = 31400. The tax is 230 + 24400 × 0.06 = 1694, about 32.58 per
        /// period.
        /// </summary>
        internal static decimal Georgia(decimal grossPay, int annualNumberPayPeriods, int maritalStatus, int numberStateAllowances, int numberAdditionalAllows)
        {
            decimal stateTax = 0;

            // NOTE: No Updating available for Georgia.  Uses same withholding 
            // matrix as before (1992)

            decimal annualTaxableWages = grossPay * annualNumberPayPeriods;

            //Step 1: Compute adjustedAnnualWages

            switch (maritalStatus)
            {
                // The personal amount is all or nothing: one allowance or ten give the same 2700
                // here, 7400 for code 2 and 3700 for codes 4 and 5. Codes outside 1 to 5 get no
                // deduction here and no ladder below, so they return 0.
                case 1:
                case 3:
                    annualTaxableWages -= 2300;
                    if (numberStateAllowances > 0)
                        annualTaxableWages -= 2700;
                    break;
                case 2:
                    annualTaxableWages -= 3000;
                    if (numberStateAllowances > 0)
                        annualTaxableWages -= 7400;
                    break;
                case 4:
                case 5:
                    annualTaxableWages -= 1500;
                    if (numberStateAllowances > 0)
                        annualTaxableWages -= 3700;
                    break;
            }

            // Additional allowances are the only per-count deduction: two of them remove 6000.
            annualTaxableWages -= (decimal)(numberAdditionalAllows * 3000);

            //Step 2: Compute stateTax by phases.
            if (maritalStatus == 1)
            {
                // Code 1's ladder runs from 1% to 750, rising one point per band to 6% above 7000.
                // Its bases are cumulative (750 × 1% = 7.50).
                if (annualTaxableWages <= 750)
                    stateTax = annualTaxableWages * (decimal).010;
                else
                    if (annualTaxableWages <= 2250)
                        stateTax = (decimal)7.50 + (annualTaxableWages - 750) * (decimal).020;
                    else
                        if (annualTaxableWages <= 3750)
                            stateTax = (decimal)37.50 + (annualTaxableWages - 2250) * (decimal).030;
                        else
                            if (annualTaxableWages <= 5250)
                                stateTax = (decimal)82.50 + (annualTaxableWages - 3750) * (decimal).040;
                            else
                                if (annualTaxableWages <= 7000)
                                    stateTax = (decimal)142.50 + (annualTaxableWages - 5250) * (decimal).050;
                                else
                                    stateTax = (decimal)230 + (annualTaxableWages - 7000) * (decimal).060;
            }
            else
                if ((maritalStatus == 2) || (maritalStatus == 3))
                {
                    // Codes 2 and 3 share this wider ladder, even though code 3 took code 1's
                    // deductions above.
                    if (annualTaxableWages <= 1000)
                        stateTax = annualTaxableWages * (decimal).01;
                    else
                        if (annualTaxableWages <= 3000)
                            stateTax = (decimal)10 + (annualTaxableWages - 1000) * (decimal).02;
                        else
                            if (annualTaxableWages <= 5000)
                                stateTax = (decimal)50 + (annualTaxableWages - 3000) * (decimal).030;
                            else
                                if (annualTaxableWages <= 7000)
                                    stateTax = (decimal)110 + (annualTaxableWages - 5000) * (decimal).040;
                                else
                                    if (annualTaxableWages <= 10000)
                                        stateTax = (decimal)190 + (annualTaxableWages - 7000) * (decimal).050;
                                    else
                                        stateTax = (decimal)340 + (annualTaxableWages - 10000) * (decimal).060;
                }
                else
                    if ((maritalStatus == 4) || (maritalStatus == 5))
                    {
                        // Codes 4 and 5 use the narrowest ladder, reaching 6% above 5000.
                        if (annualTaxableWages <= 500)
                            stateTax = annualTaxableWages * (decimal).010;
                        else
                            if (annualTaxableWages <= 1500)
                                stateTax = (decimal)5 + (annualTaxableWages - 500) * (decimal).020;
                            else
                                if (annualTaxableWages <= 2500)
                                    stateTax = (decimal)25 + (annualTaxableWages - 1500) * (decimal).030;
                                else
                                    if (annualTaxableWages <= 3500)
                                        stateTax = (decimal)55 + (annualTaxableWages - 2500) * (decimal).040;
                                    else
                                        if (annualTaxableWages <= 5000)
                                            stateTax = (decimal)95 + (annualTaxableWages - 3500) * (decimal).050;
                                        else
                                            stateTax = (decimal)170 + (annualTaxableWages - 5000) * (decimal).060;
                    }
            //Step 3: Compute stateTax for the pay period.
            if (stateTax > 0)
                stateTax /= annualNumberPayPeriods;
            else
                stateTax = 0;

            return stateTax;
        }

        /// <summary>
        /// Subtracts 1144 for each state and additional allowance together. Codes 1, 3, 4 and 5
        /// then use one ladder and code 2 a double-width ladder; other codes return 0. Worked
        /// example, code 2, 12 periods of 5000, two allowances: 60000 − 2288 = 57712. The tax is
        /// 2707 + 9712 × 0.076 = 3445.112, about 287.09 per period.
        /// </summary>
        internal static decimal Hawaii(decimal grossPay, int annualNumberPayPeriods, int maritalStatus, int numberStateAllowances, int numberAdditionalAllows)
        {
            decimal stateTax = 0;

            // $1144  PERSONAL EXEMPTION ALLOWANCE PER EXEMPTION

            decimal annualTaxableWages = grossPay * annualNumberPayPeriods;

            // Both kinds of allowance are summed before multiplying, so one of each removes 2288.
            annualTaxableWages -= ((numberStateAllowances + numberAdditionalAllows) * 1144);

            switch (maritalStatus)
            {
                case 1:
                case 3:
                case 4:
                case 5:
                    // Bases in this ladder are rounded cumulative amounts: 2400 × 1.4% = 33.60,
                    // carried as 34.
                    if (annualTaxableWages <= 2400)
                        stateTax = (annualTaxableWages) * (decimal).014;
                    else
                        if (annualTaxableWages <= 4800)
                            stateTax = (decimal)34 + (annualTaxableWages - 2400) * (decimal).032;
                        else
                            if (annualTaxableWages <= 9600)
                                stateTax = (decimal)110 + (annualTaxableWages - 4800) * (decimal).055;
                            else
                                if (annualTaxableWages <= 14400)
                                    stateTax = (decimal)374 + (annualTaxableWages - 9600) * (decimal).064;
                                else
                                    if (annualTaxableWages <= 19200)
                                        stateTax = (decimal)682 + (annualTaxableWages - 14400) * (decimal).068;
                                    else
                                        if (annualTaxableWages <= 24000)
                                            stateTax = (decimal)1008 + (annualTaxableWages - 19200) * (decimal).072;
                                        else
                                            if (annualTaxableWages <= 36000)
                                                stateTax = (decimal)1354 + (annualTaxableWages - 24000) * (decimal).076;
                                            else
                                                stateTax = (decimal)2266 + (annualTaxableWages - 36000) * (decimal).079;
                    break;
                case 2:
                    // The code 2 ladder doubles every edge of the single one (4800, 9600, 19200 …)
                    // and keeps the same rates.
                    if (annualTaxableWages <= 4800)
                        stateTax = (annualTaxableWages) * (decimal).014;
                    else
                        if (annualTaxableWages <= 9600)
                            stateTax = (decimal)67 + (annualTaxableWages - 4800) * (decimal).032;
                        else
                            if (annualTaxableWages <= 19200)
                                stateTax = (decimal)221 + (annualTaxableWages - 9600) * (decimal).055;
                            else
                                if (annualTaxableWages <= 28800)
                                    stateTax = (decimal)749 + (annualTaxableWages - 19200) * (decimal).064;
                                else
                                    if (annualTaxableWages <= 38400)
                                        stateTax = (decimal)1363 + (annualTaxableWages - 28800) * (decimal).068;
                                    else
                                        if (annualTaxableWages <= 48000)
                                            stateTax = (decimal)2016 + (annualTaxableWages - 38400) * (decimal).072;
                                        else
                                            if (annualTaxableWages <= 72000)
                                                stateTax = (decimal)2707 + (annualTaxableWages - 48000) * (decimal).076;
                                            else
                                                stateTax = (decimal)4531 + (annualTaxableWages - 72000) * (decimal).079;
                    break;
            }

            if (stateTax > 0)
                stateTax /= annualNumberPayPeriods;
            else
                stateTax = 0;

            return stateTax;
        }

        /// <summary>
        /// Subtracts 4050 per allowance and applies a ladder whose rates are written per thousand
        /// (16 per 1000 is 1.6%), with strict less-than edges; the per-period result is rounded.
        /// Codes 1, 3 and 4 start at 2300, codes 2 and 5 at 8650, and other codes return 0. Worked
        /// example, code 1, 52 periods of 900, one allowance: 46800 − 4050 = 42750. The tax is 563
        /// + 74 × 29407 / 1000 = 2739.118, about 52.68 per period before rounding.
        /// </summary>
        internal static decimal Idaho(decimal grossPay, int annualNumberPayPeriods, int maritalStatus, int numberStateAllowances)
        {
            decimal stateTax = 0;

            // FACE VALUE OF EXEMPTION IS $ 4050.00

            decimal annualTaxableWages = grossPay * annualNumberPayPeriods;

            annualTaxableWages -= numberStateAllowances * 4050;

            switch (maritalStatus)
            {
                case 1:// 'SINGLE
                case 3:// 'HEAD-OF-HOUSEHOLD
                case 4:// 'MARRIED
                    // Edges are exclusive: exactly 3772 already belongs to the second band, where
                    // the formula gives 24 + 36 × 0 / 1000 = 24.
                    if (annualTaxableWages < 2300)
                        stateTax = 0;
                    else
                        if (annualTaxableWages < 3772)
                            stateTax = (decimal)(16 * ((annualTaxableWages - 2300) / 1000));
                        else
                            if (annualTaxableWages < 5245)
                                stateTax = (decimal)(24 + (decimal)(36 * (annualTaxableWages - 3772) / 1000));
                            else
                                if (annualTaxableWages < 6717)
                                    stateTax = (decimal)(77 + (decimal)(41 * (annualTaxableWages - 5245) / 1000));
                                else
                                    if (annualTaxableWages < 8190)
                                        stateTax = (decimal)(137 + (decimal)(51 * (annualTaxableWages - 6717) / 1000));
                                    else
                                        if (annualTaxableWages < 9662)
                                            stateTax = (decimal)(212 + (decimal)(61 * (annualTaxableWages - 8190) / 1000));
                                        else
                                            if (annualTaxableWages < 13343)
                                                stateTax = (decimal)(302 + (decimal)(71 * (annualTaxableWages - 9662) / 1000));
                                            else
                                                stateTax = (decimal)(563 + (decimal)(74 * (annualTaxableWages - 13343) / 1000));
                    break;
                case 2: // married filing joint returns
                case 5:

                    if (annualTaxableWages < 8650)
                        stateTax = 0;
                    else
                        if (annualTaxableWages < 11594)
                            stateTax = (decimal)(16 * ((annualTaxableWages - 8650) / 1000));
                        else
                            if (annualTaxableWages < 14540)
                                stateTax = (decimal)(47 + (decimal)(36 * (annualTaxableWages - 11594) / 1000));
                            else
                                if (annualTaxableWages < 17484)
                                    stateTax = (decimal)(153 + (decimal)(41 * (annualTaxableWages - 14540) / 1000));
                                else
                                    if (annualTaxableWages < 20430)
                                        stateTax = (decimal)(274 + (decimal)(51 * (annualTaxableWages - 17484) / 1000));
                                    else
                                        if (annualTaxableWages < 23374)
                                            stateTax = (decimal)(424 + (decimal)(61 * (annualTaxableWages - 20430) / 1000));
                                        else
                                            if (annualTaxableWages < 30736)
                                                stateTax = (decimal)(604 + (decimal)(71 * (annualTaxableWages - 23374) / 1000));
                                            else
                                                stateTax = (decimal)(1127 + (decimal)(74 * (annualTaxableWages - 30736) / 1000));
                    break;
            }

           // Rounding here is unconditional. Wages under the first edge, including negative ones,
           // produced 0, so no negative tax reaches this point for a positive period count.
           stateTax=PayrollTaxes.RoundNumber(stateTax / annualNumberPayPeriods,0); 
            return stateTax;
        }

        /// <summary>
        /// Flat 4.95% of annual wages after 2175 per allowance and 1000 per additional allowance.
        /// Worked example, 26 periods of 2000, two allowances and one additional: 52000 − 4350 −
        /// 1000 = 46650. The tax is 2309.175, about 88.81 per period, unrounded.
        /// </summary>
        internal static decimal Illinois(decimal grossPay, int annualNumberPayPeriods, int numberStateAllowances, int numberAdditionalAllows)
        {
            decimal stateTax = 0;

            // Flat rate tax on gross wages minus $2175 per allowance claimed
            // and $1000 per additional allowance.  The tax percentage changes
            // periodically and is subject to legislative action.

            decimal annualTaxableWages = grossPay * annualNumberPayPeriods;

            annualTaxableWages -= (numberStateAllowances*2175);
            annualTaxableWages -= (decimal)numberAdditionalAllows*1000; 

            stateTax = annualTaxableWages * (decimal).0495;

            if (stateTax > 0)
                stateTax /= annualNumberPayPeriods;
            else
                stateTax = 0;

            return stateTax;
        }

        /// <summary>
        /// Flat 3.23% of annual wages after 1000 per allowance and 1500 per additional allowance.
        /// Worked example, 52 periods of 800, two allowances: 41600 − 2000 = 39600. The tax is
        /// 1279.08, about 24.60 per period.
        /// </summary>
        internal static decimal Indiana(decimal grossPay, int annualNumberPayPeriods, int numberStateAllowances, int numberAdditionalAllows)
        {
            decimal stateTax = 0;

            // Flat rate tax on gross wages minus $1000 per exemption times number
            // of exemptions claimed.
            //(Changed from 500 per exemption to 1,000 per exemption)

            decimal annualTaxableWages = grossPay * annualNumberPayPeriods;

            annualTaxableWages -= (numberStateAllowances * 1000);
            annualTaxableWages -= (numberAdditionalAllows * 1500);

            //the following change was made to correct the rounding error
            //rate has been changed from .0333 to .0323
            stateTax = annualTaxableWages * (decimal).0323;

            if (stateTax > 0)
                stateTax /= annualNumberPayPeriods;
            else
                stateTax = 0;

            return stateTax;
        }

        /// <summary>
        /// Federal withholding comes off each period's gross before annualizing. Then come the
        /// standard deduction, a ladder from 0.36% to 8.98%, the allowance credit and per-period
        /// rounding. Worked example, 26 periods of 2000 with 200 federal and two allowances: 1800 ×
        /// 26 = 46800, less 4060 gives 42740. The tax is 2152.28 + 3740 × 0.0792 = 2448.488; less
        /// 80 gives 2368.488, about 91.10 per period before rounding.
        /// </summary>
        internal static decimal Iowa(decimal grossPay, int annualNumberPayPeriods, int numberStateAllowances, decimal federalWithholding)
        {
            decimal stateTax = 0;

            // The standard deduction is $1,650 with zero or one allowance and
            // $4,060 with two or more allowances.  A credit of $40 per allowance
            // is subtracted from the computed tax.

            //COMPUTING THE TAX USING CURRENT TABLES
            decimal annualTaxableWages = (grossPay-federalWithholding) * annualNumberPayPeriods;

            // Zero or one allowance uses the first case. Every other count, including a negative
            // one, falls to default.
            switch (numberStateAllowances)
            {
                case 0:
                case 1:
                    annualTaxableWages -= (decimal)1650;
                    break;
                default:
                    annualTaxableWages -= (decimal)4060;
                    break;
            }

            // Non-positive wages are caught first, so withholding larger than gross cannot produce
            // a negative ladder tax.
            if (annualTaxableWages <= (decimal)0)
                stateTax = (decimal)0;
            else
                if (annualTaxableWages <= (decimal)1300)
                    stateTax = (annualTaxableWages * (decimal).0036);
                else
                    if (annualTaxableWages <= (decimal)2600)
                        stateTax = (decimal)4.68 + ((annualTaxableWages - (decimal)1300) * (decimal).0072);
                    else
                        if (annualTaxableWages <= (decimal)5200)
                            stateTax = (decimal)14.04 + ((annualTaxableWages - (decimal)2600) * (decimal).0243);
                        else
                            if (annualTaxableWages <= (decimal)11700)
                                stateTax = (decimal)77.22 + ((annualTaxableWages - (decimal)5200) * (decimal).0450);
                            else
                                if (annualTaxableWages <= (decimal)19500)
                                    stateTax = (decimal)369.72 + ((annualTaxableWages - (decimal)11700) * ((decimal).0612));
                                else
                                    if (annualTaxableWages <= (decimal)26000)
                                        stateTax = (decimal)847.08 + ((annualTaxableWages - (decimal)19500) * (decimal).0648);
                                    else
                                        if (annualTaxableWages <= (decimal)39000)
                                            stateTax = (decimal)1268.28 + ((annualTaxableWages - (decimal)26000) * (decimal).068);
                                        else
                                            if (annualTaxableWages <= (decimal)58500)
                                                stateTax = (decimal)2152.28 + ((annualTaxableWages - (decimal)39000) * (decimal).0792);
                                            else
                                                stateTax = (decimal)3696.68 + ((annualTaxableWages - (decimal)58500) * (decimal).0898);

            // The credit can push the figure below zero, and the next check turns that into 0.
            stateTax=stateTax-(numberStateAllowances*40);

            if (stateTax > (decimal)0)
            {
                stateTax = PayrollTaxes.RoundNumber(stateTax / annualNumberPayPeriods, 0); 
            }
            else
                stateTax = (decimal)0;

            return stateTax;
        }

        /// <summary>
        /// Subtracts 2250 per allowance, then applies a three-rate ladder with per-period rounding.
        /// Codes 1, 3 and 4 are taxed above 3000; every other code, including codes outside 1 to 5,
        /// uses the wider ladder taxed above 7500. Worked example, code 2, 12 periods of 6000, two
        /// allowances: 72000 − 4500 = 67500. The tax is 930 + 30000 × 0.0525 = 2505, or 208.75 per
        /// period before rounding.
        /// </summary>
        internal static decimal Kansas(decimal grossPay, int annualNumberPayPeriods, int maritalStatus, int numberStateAllowances)
        {
            decimal stateTax = 0;

            // $2250.00 PER EXEMPTION OR ALLOWANCE

            decimal annualTaxableWages = grossPay * annualNumberPayPeriods;

            annualTaxableWages -= numberStateAllowances*2250;

            switch (maritalStatus)
            {
                case 1:
                case 3:
                case 4:// single
                    // Bases are cumulative: 15000 × 3.1% = 465, and 465 + 15000 × 5.25% = 1252.50.
                    if (annualTaxableWages <= 3000)
                        stateTax = (decimal)0.0;
                    else
                    if (annualTaxableWages <= 18000)
                        stateTax = (decimal).031 * (annualTaxableWages - 3000);
                    else
                    if (annualTaxableWages <= 33000)
                        stateTax = (decimal)465 + (decimal).0525 * (annualTaxableWages - 18000);
                    else
                        stateTax = (decimal)1252.50 + (decimal).057 * (annualTaxableWages - 33000);
                    break;
                default:
                    // Default ladder with edges at 7500, 37500 and 67500; its bases are 930 (30000
                    // × 3.1%) and 2505 (930 + 30000 × 5.25%).
                    if (annualTaxableWages <= 7500)
                        stateTax = (decimal)0.0;
                    else
                        if (annualTaxableWages <= 37500)
                            stateTax = (decimal).031 * (annualTaxableWages - 7500);
                        else
                            if (annualTaxableWages <= 67500)
                                stateTax = (decimal)930 + (decimal).0525 * (annualTaxableWages - 37500);
                            else
                                stateTax = (decimal)2505.00 + (decimal).057 * (annualTaxableWages - 67500);
                    break;

            }

            if (stateTax > (decimal)0)
            {
                stateTax = PayrollTaxes.RoundNumber(stateTax / annualNumberPayPeriods, 0); 
            }
            else
                stateTax = (decimal)0;

            return stateTax;
        }

        /// <summary>
        /// Subtracts a fixed 2480 for everyone, applies a ladder from 2% to 6%, takes a credit per
        /// allowance off the tax and divides without rounding. Worked example, 52 periods of 1000,
        /// one allowance: 52000 − 2480 = 49520. The tax is 280 + 41520 × 0.058 = 2688.16; less 10
        /// gives 2678.16, about 51.50 per period.
        /// </summary>
        internal static decimal Kentucky(decimal grossPay, int annualNumberPayPeriods, int numberStateAllowances)
        {
            decimal stateTax = 0;

            //   Income not over  Tax is
            //         $3,000              2%
            //    $3,001 - $4,000       3% less 30.00
            //    $4,001 - $5,000       4% less 70.00
            //    $5,001 - $8,000       5% less 120.00
            //    $8,001 - $75,000      5.8% less 184.00
            //    $75,001 and over      6% less 334.00
            //
            //Exemption = $10.

            decimal annualTaxableWages = grossPay * annualNumberPayPeriods;

            annualTaxableWages -= 2480;

            // Written as base plus marginal rate, this matches the rate-less-constant table above:
            // at 4500, 90 + 500 × 4% = 110, and 4500 × 4% − 70 = 110.
            if (annualTaxableWages <= 3000)
                stateTax = annualTaxableWages * (decimal).02;
            else
                if (annualTaxableWages <= 4000)
                    stateTax = (decimal)60 + (annualTaxableWages - 3000) * (decimal).03;
                else
                    if (annualTaxableWages <= 5000)
                        stateTax = (decimal)90 + (annualTaxableWages - 4000) * (decimal).04;
                    else
                        if (annualTaxableWages <= 8000)
                            stateTax = (decimal)130 + (annualTaxableWages - 5000) * (decimal).05;
                        else
                            if (annualTaxableWages <= 75000)
                                stateTax = (decimal)280 + (annualTaxableWages - 8000) * (decimal).058;
                            else
                                stateTax = (decimal)4166 + (annualTaxableWages - 75000) * (decimal).06;

            // Negative wages left by the 2480 deduction give a negative tax, which the credit
            // lowers further and the check below turns into 0.
            stateTax = stateTax - (numberStateAllowances * 10);

            if (stateTax > (decimal)0)
                stateTax /= annualNumberPayPeriods;
            else
                stateTax = (decimal)0;

            return stateTax;
        }

        /// <summary>
        /// Works on the per-period amount and uses annual gross only to choose bands. fedwh and
        /// maxTax are first loaded with the additional-allowance count and the allowance count, and
        /// maxTax is later overwritten with a computed reduction. Counts under 2 use bands at 12500
        /// and 50000 with rates of 2.1%, 1.6% and 1.35%. Counts of 2 or more use bands at 25000 and
        /// 100000, with 1.65% in the middle band. The result is the band tax minus two per-period
        /// reductions, floored at 0 and not rounded.
        /// </summary>
        internal static decimal Louisiana(decimal grossPay, int annualNumberPayPeriods, int numberStateAllowances, int numberAdditionalAllows)
        {
            decimal stateTax = 0.0M, maxTax = 0.0M, minTax = 0.0M;
            decimal fedwh = 0.0M, taxableGross = 0.0M;
            int payrollsPerYear = 0;

            taxableGross = grossPay;
            // fedwh takes the count from numberAdditionalAllows. In the reductions below, each
            // unit of it is worth 4500 and each state allowance 1000.
            fedwh = (decimal)numberAdditionalAllows;
            maxTax = (decimal)numberStateAllowances;
            payrollsPerYear = annualNumberPayPeriods;

            decimal grossPayPerYear = taxableGross * payrollsPerYear;
            // Worked example, additional count 1, two allowances, 52 periods of 1000: minTax =
            // 0.021 × 6500 / 52 = 2.625. maxTax = 0.016 × (6500 − 12500) / 52 is negative, so it
            // becomes 0. Annual 52000 is over 50000, so the tax is 21 + 0.016 × (1000 − 240.38) +
            // 0.0135 × (1000 − 961.54) − 2.625, about 31.05.
            if (numberAdditionalAllows < 2)
            {
                // This line must run before the next one, because it reads maxTax while it still
                // holds the allowance count. The next line also reads that count on its right-hand
                // side before it assigns the new value, so reordering or splitting these two lines
                // changes the result.
                minTax = .021M * ((fedwh * 4500 + maxTax * 1000) / (decimal)payrollsPerYear);
                if (minTax < 0)
                    minTax = 0;
                // Only the part of the combined amount above 12500 earns this second reduction.
                // Below that the value is negative and is reset to 0.
                maxTax = .016M * ((fedwh * 4500 + maxTax * 1000 - 12500) / (decimal)payrollsPerYear);
                if (maxTax < 0)
                    maxTax = 0;
                // The band tests use annual gross, but each rate applies to per-period pay minus
                // the per-period share of the band edge, such as 12500 / payrollsPerYear.
                if (grossPayPerYear <= 12500)
                    stateTax = .021M * taxableGross - (minTax + maxTax);
                else if ((grossPayPerYear <= 50000))
                    stateTax = .021M * taxableGross + .016M * (taxableGross - (12500M / payrollsPerYear)) - (minTax + maxTax);
                else
                    stateTax = .021M * taxableGross + .016M * (taxableGross - (12500M / payrollsPerYear)) + .0135M * (taxableGross - (50000M / payrollsPerYear)) - (minTax + maxTax);
            }
            else
            {
                // The additional-allowance count is capped at 2 for the reductions in this branch,
                // so 5 additional allowances reduce the tax as much as 2.
                if (fedwh > 2)
                    fedwh = 2;
                minTax = .021M * ((fedwh * 4500 + maxTax * 1000) / (decimal)payrollsPerYear);
                if (minTax < 0)
                    minTax = 0;
                // Here the second reduction starts above 25000 and uses 1.65%, the same rate as
                // this branch's middle band.
                maxTax = .0165M * ((fedwh * 4500 + maxTax * 1000 - 25000) / (decimal)payrollsPerYear);
                if (maxTax < 0)
                    maxTax = 0;
                if (grossPayPerYear <= 25000)
                    stateTax = .021M * taxableGross - (minTax + maxTax);
                else if ((grossPayPerYear <= 100000))
                    stateTax = .021M * taxableGross + .0165M * (taxableGross - (25000M / payrollsPerYear)) - (minTax + maxTax);
                else
                    stateTax = .021M * taxableGross + .0165M * (taxableGross - (25000M / payrollsPerYear)) + .0135M * (taxableGross - (100000M / payrollsPerYear)) - (minTax + maxTax);
            }
            // Reductions larger than the band tax would make it negative; the tax becomes 0
            // instead.
            if (stateTax < 0)
                stateTax = 0;

            return stateTax;
        }

        /// <summary>
        /// Subtracts 4050 per allowance and then a status amount held in taxCredit, which comes off
        /// wages, not off the tax, and phases out as gross rises. The rest goes through a
        /// three-band ladder and the per-period tax is rounded. Codes outside 1 to 5 return 0.
        /// Worked example, code 1, gross 100000, one allowance: taxCredit is (1 − 0.4) × 8750 =
        /// 5250, reduced wages 100000 − 4050 − 5250 = 90700, and the tax is 3175 + 40700 × 0.0715 =
        /// 6085.05.
        /// </summary>
        internal static decimal Maine(decimal grossPay, int annualNumberPayPeriods, int maritalStatus, int numberStateAllowances)
        {
            decimal stateTax = 0;
            decimal taxCredit = 0;

            // Comparision of annualized wages and deductions results
            // used to determine the tax credit.

            decimal annualNumberWages;
            decimal annualTaxableWages;

            annualNumberWages = grossPay * annualNumberPayPeriods;
            //Subtract State Allowances from Gross Wages
            annualTaxableWages = annualNumberWages - (numberStateAllowances * 4050);


            //Compute Tax Credit
            switch (maritalStatus)
            {
                case 1:
                case 3:
                case 4:
                    // Codes 1, 3 and 4 get the full 8750 at or below 70000, then an amount reduced
                    // in proportion to the excess over a 75000 span. The ratio is rounded to four
                    // places and the product to whole units with Math.Round, which uses banker's
                    // rounding for decimals by default. At 145000 or more no branch assigns, so
                    // taxCredit stays 0.
                    if (annualNumberWages <= 70000)
                        taxCredit = 8750;
                    else
                        if (annualNumberWages < 145000)
                            taxCredit = Math.Round((1 - Math.Round((annualNumberWages - 70000) / 75000, 4)) * 8750, 0);
                    break;
                case 2:
                case 5:
                    // Codes 2 and 5 get 20350 at or below 140000, phasing to 0 over the next
                    // 150000. At 200000 the ratio is 0.4 and the amount is 12210.
                    if (annualNumberWages <= 140000)
                        taxCredit = 20350;
                    else
                        if (annualNumberWages < 290000)
                            taxCredit = Math.Round((1 - Math.Round((annualNumberWages - 140000) / 150000, 4)) * 20350, 0);
                    break;
            }

            // The phase-out tests used gross wages, but the subtraction is from wages already
            // reduced by allowances. reducedWages can therefore go negative and give a negative
            // tax, which the final check discards.
            decimal reducedWages = annualTaxableWages - taxCredit;

            //From Taxable Wages, Compute stateTax
            switch (maritalStatus)
            {
                case 1:
                case 3:
                case 4:
                    // Codes 1, 3 and 4: 5.8% below 21100, 6.75% below 50000 and 7.15% above. The
                    // bases are 1224 (about 21100 × 5.8%) and 3175.
                    if (reducedWages < 21100)
                        stateTax = reducedWages * (decimal).058;
                    else
                        if (reducedWages < 50000)
                            stateTax = 1224 + (reducedWages - 21100) * (decimal).0675;
                        else
                            stateTax = 3175 + (reducedWages - 50000) * (decimal).0715;
                    break;
                case 2:
                case 5:
                    // Codes 2 and 5 use edges at 42250 and 100000, roughly twice the single ones,
                    // with bases of 2451 and 6349.
                    if (reducedWages < 42250)
                        stateTax = reducedWages * (decimal).058;
                    else
                        if (reducedWages < 100000)
                            stateTax = 2451 + (reducedWages - 42250) * (decimal).0675;
                        else
                            stateTax = 6349 + (reducedWages - 100000) * (decimal).0715;
                    break;
            }

            if (stateTax > 0)
                stateTax = PayrollTaxes.RoundNumber(stateTax / annualNumberPayPeriods, 0); 
            else
                stateTax = 0;

            return stateTax;
        }

        /// <summary>
        /// Returns 0 for annual wages under 5000. Otherwise it subtracts a standard deduction of
        /// 15% of wages, held between 1500 and 2000, and 3200 per allowance. It then charges either
        /// a flat 3.2% when MDResDEWage is true, or a state ladder plus a local part of taxable
        /// wages × (county rate − 1.75%). Worked example, code 1, 12 periods of 5000, two
        /// allowances, table 70: 60000 − 2000 − 6400 = 51600; state 3354, local 51600 × (0.0305 −
        /// 0.0175) = 670.80, per period 335.40, unrounded.
        /// </summary>
        internal static decimal Maryland(decimal grossPay,int annualNumberPayPeriods,
        int maritalStatus, int numberStateAllowances, int tableNumber,decimal employeeNumber,bool MDResDEWage)
        {
            decimal stateTax = 0;
            decimal stateTax1 = 0;
            decimal Standdeduct;
            decimal stateTaxable;
            // Rate is subtracted from every county rate, so the local part charges only the
            // difference. Tables whose rate is exactly 0.0175 add nothing.
            decimal Rate = .0175M;
            decimal annualTaxableWages = grossPay * annualNumberPayPeriods;

            //Tax is only computed when annual wages are at least 5000
            if (annualTaxableWages >= 5000)
            {
                //Maryland Standard Deduction 15% of total annual wages.

                Standdeduct = annualTaxableWages * ((decimal)15 / 100);
                //Minimum standard deduction is 1,500, maximum is 2,000
                if (Standdeduct < 1500)
                    Standdeduct = 1500;
                else
                    if (Standdeduct > 2000)
                    Standdeduct = 2000;

                //Taxable wages for State Use
                stateTaxable = annualTaxableWages - Standdeduct;
                //Subtract State exemption amount
                //Maryland Exemption allowance for each allowance
                //is $3,200
                stateTaxable = stateTaxable - (numberStateAllowances * 3200);
                
                // When deductions exceed wages, nothing is computed, not even the local part, and
                // the result is 0 divided by the periods.
                if (stateTaxable > 0)
                {
                    //Compute taxation on income
                    if (MDResDEWage)
                    {
                        // With MDResDEWage set, both the ladder and the county lookup are skipped,
                        // so no message is shown and stateTax1 stays 0.
                        stateTax = stateTaxable * ((decimal)3.2 / 100);
                    }
                    else
                    {
                        // Codes 2, 3 and 5 use the joint ladder: 6.5% up to 150000, rising in
                        // steps to 7.5% above 300000. The next base is 150000 × 6.5% = 9750.
                        if (maritalStatus == 2 || maritalStatus == 3 || maritalStatus == 5)
                        {
                            if (stateTaxable <= 150000)
                                stateTax = (decimal)stateTaxable * ((decimal)6.5 / 100);
                            else
                            {
                                if (stateTaxable <= 175000)
                                    stateTax = (decimal)9750 + ((stateTaxable - 150000) * (decimal).0675);
                                else
                                {
                                    if (stateTaxable <= 225000)
                                        stateTax = 11437.50M + ((stateTaxable - 175000) * (decimal).07);
                                    else
                                    {
                                        if (stateTaxable <= 300000)
                                            stateTax = 14937.50M + ((stateTaxable - 225000) * (decimal).0725);
                                        else
                                            stateTax = 20375M + ((stateTaxable - 300000) * (decimal).075);
                                    }
                                }
                            }
                        }
                        else
                            if (maritalStatus == 1 || maritalStatus == 4)
                            {
                                // Codes 1 and 4 use the ladder with 6.5% up to 100000, making 6500
                                // the next base. Any other code computes no state ladder but still
                                // reaches the county lookup.
                                if (stateTaxable <= 100000)
                                    stateTax = (decimal)stateTaxable * ((decimal)6.5 / 100);
                                else
                                    if (stateTaxable <= 125000)
                                    stateTax = 6500M + ((stateTaxable - 100000) * (decimal).0675);
                                else
                                    if (stateTaxable <= 150000)
                                    stateTax = 8187.50M + ((stateTaxable - 125000) * (decimal).07);
                                else
                                    if (stateTaxable <= 250000)
                                    stateTax = 9937.50M + ((stateTaxable - 150000) * (decimal).0725);
                                else
                                    stateTax = 17187.50M + ((stateTaxable - 250000) * (decimal).075);
                            }
                        // The table number is the county key; an unknown key returns 0.
                        decimal locRate = Maryland_GetLocalTaxRateForCounty(tableNumber);

                        if (locRate == 0)
                        {
                            // MessageBox.Show is modal, so every call with an unknown key blocks
                            // until the box is dismissed. The local part then stays 0, and the
                            // state ladder amount is still returned.
                            MessageBox.Show("Reminder: No valid Table# was entered for Maryland state tax for Employee# " + employeeNumber.ToString() + ". Maryland state income tax will be computed at the non-resident rate." ,Application.ProductName);
                        }
                        else
                            stateTax1 = stateTaxable * (locRate - Rate);

                    }
                }

                // Both parts are floored separately before they are summed and divided; the sum is
                // not rounded.
                if (stateTax < 0)
                    stateTax = 0;

                if (stateTax1 < 0)
                    stateTax1 = 0;

                stateTax = (stateTax + stateTax1) / annualNumberPayPeriods;
                
            }
            
        
            return stateTax;

        }
        /// <summary>
        /// Although this function returns money and the values typically used for calculation
        /// are some what less than 100 it was done this way to reduce the number of steps to minimize
        /// accumulated rounding error
        /// </summary>
        /// <param name="tableNumber"></param>
        /// <returns></returns>
        internal static decimal Maryland_GetLocalTaxRateForCounty(int tableNumber)
        {
            // Maps a table number to a fraction by dividing hundredths of a percent by 10000, e.g.
            // 305 / 10000 = 0.0305. Several keys share a rate. Tables 10 and 20 return 0.0175,
            // equal to Maryland's Rate, so their local difference is zero. Any unlisted key
            // returns 0, which Maryland treats as missing.
            switch (tableNumber)
            {
                case 70:
                    return (decimal)305/10000M;               
                case 50:
                    return (decimal)250/10000M;
                case 78:
                    return (decimal)320/10000M;
                case 55:
                    return (decimal)285/10000M;
                case 51:
                    return (decimal)300/10000M;
                case 53:
                    return (decimal)280/10000M;
                case 66:
                    return (decimal)305/10000M;
                case 64:
                    return (decimal)280/10000M;
                case 72:
                    return (decimal)305/10000M;
                case 52:
                    return (decimal)265/10000M;
                case 74:
                    return (decimal)300/10000M;
                case 54:
                    return (decimal)265/10000M;
                case 76:
                    return (decimal)310/10000M;
                case 48:
                    return (decimal)320/10000M;
                case 49:
                    return (decimal)285/10000M;
                case 56:
                    return (decimal)320/10000M;
                case 58:
                    return (decimal)320/10000M;
                case 68:
                    return (decimal)320/10000M;
                case 80:
                    return (decimal)300/10000M;
                case 60:
                    return (decimal)320/10000M;
                case 35:
                    return (decimal)240/10000M;
                case 62:
                    return (decimal)280/10000M;
                case 82:
                    return (decimal)320/10000M;
                case 20:
                    return (decimal)175/10000M;
                case 10:
                    return (decimal)175/10000M; 
                default:
                    return (decimal)0;
            }
               
        }

        /// <summary>
        /// Works per period without annualizing. It subtracts this check's FICA and Medicare amount
        /// up to a 2000 yearly cap, then a per-frequency allowance amount, and taxes the rest at a
        /// flat 5.1%. annualNumberPayPeriods only selects the frequency row; values other than 52,
        /// 26, 24, 12, 4, 2 and 1 get no allowance amount. Worked example, weekly gross 1000, two
        /// allowances, 76.50 FICA with nothing year-to-date: 923.50 − (2 × 19 + 66) = 819.50, tax
        /// about 41.79, unrounded.
        /// </summary>
        internal static decimal Massachusetts(decimal grossPay, int annualNumberPayPeriods, int maritalStatus, int numberStateAllowances, decimal YTDFicaAndMedicare, decimal thisCheckFicaAndMed)
        {
           
            decimal stateTax = 0;

            //Compute amount of FICA and Medicare withholding that is avalible to be deducted
            //from the Massachusetts State Income Tax
            //  This deduction is capped at 2000.00 per person per year
            decimal taxableWages = grossPay;
            decimal MAFicaAndMedicareAvailableCap = 2000;
            // Cap example: year-to-date 1950 plus 80 on this check exceeds 2000, so only 50 is
            // deductible. If year-to-date is already 2100, the result is −100, which is reset to
            // 0.
            if ((YTDFicaAndMedicare + thisCheckFicaAndMed) > MAFicaAndMedicareAvailableCap)
            {
                thisCheckFicaAndMed = MAFicaAndMedicareAvailableCap - YTDFicaAndMedicare;
                if (thisCheckFicaAndMed < 0)
                    thisCheckFicaAndMed = 0;
            }
            taxableWages = taxableWages - thisCheckFicaAndMed;

            decimal stateAllowanceAmount = 0;

            switch (annualNumberPayPeriods)
            {
                // Weekly row: with at least one allowance, a gross under 154 zeroes taxable wages
                // and leaves the allowance amount at 0; otherwise the amount is 19 per allowance
                // plus 66. The low-gross test reads gross before the FICA deduction. With zero
                // allowances, neither rule applies.
                case 52: // Weekly Table
                    if (numberStateAllowances >= 1)
                    {
                        if (grossPay < 154)
                            taxableWages = 0;
                        else
                            stateAllowanceAmount =  numberStateAllowances * 19+66;
                    }
                    // Additional amount for marital status 3
                    if (maritalStatus == 3)
                        stateAllowanceAmount = stateAllowanceAmount+46;
                    break;
                // The longer-frequency rows scale the weekly one: biweekly is 38 per allowance
                // plus 131 with a 308 gross floor, monthly 83 plus 284 with 667, and annual 1000
                // plus 3400 with 8000.
                case 26: // Biweekly Table
                    if (numberStateAllowances >= 1)
                    {
                        if (grossPay < 308)
                            taxableWages = 0;
                        else
                            stateAllowanceAmount = numberStateAllowances * 38 + 131;
                    }
                    // Code 3 adds a further amount in every row regardless of allowances: 46
                    // weekly, 92 biweekly, 100 semimonthly, 200 monthly, 600 quarterly, 1200
                    // semiannually and 2400 annually.
                    if (maritalStatus == 3)
                        stateAllowanceAmount = stateAllowanceAmount + 92;
                    break;
                case 24: // Semimonthly Table
                    if (numberStateAllowances >= 1)
                    {
                        if (grossPay < 333)
                            taxableWages = 0;
                        else
                            stateAllowanceAmount = numberStateAllowances * 42 + 141;
                    }
                    if (maritalStatus == 3)
                        stateAllowanceAmount = stateAllowanceAmount+100;
                    break;
                case 12: // Monthly Table
                    if (numberStateAllowances >= 1)
                    {
                        if (grossPay < 667)
                            taxableWages = 0;
                        else
                            stateAllowanceAmount = numberStateAllowances * 83 + 284;
                    }
                    if (maritalStatus == 3)
                        stateAllowanceAmount = stateAllowanceAmount+200;
                    break;
                case 4: // Quarterly Table
                    if (numberStateAllowances >= 1)
                    {
                        if (grossPay < 2000)
                            taxableWages = 0;
                        else
                            stateAllowanceAmount = numberStateAllowances * 250 + 850;
                    }
                    if (maritalStatus == 3)
                        stateAllowanceAmount = stateAllowanceAmount+600;
                    break;
                case 2: // Semiannual Table
                    if (numberStateAllowances >= 1)
                    {
                        if (grossPay < 4000)
                            taxableWages = 0;
                        else
                            stateAllowanceAmount = numberStateAllowances * 500 + 1700;
                    }
                    if (maritalStatus == 3)
                        stateAllowanceAmount = stateAllowanceAmount+1200;
                    break;
                case 1: // Annual Table
                    if (numberStateAllowances >= 1)
                    {
                        if (grossPay < 8000)
                            taxableWages = 0;
                        else
                            stateAllowanceAmount = numberStateAllowances * 1000 + 3400;
                    }
                    if (maritalStatus == 3)
                        stateAllowanceAmount = stateAllowanceAmount + 2400;
                    break;
            }


            // A zeroed or small taxable amount minus the allowance amount goes negative and yields
            // 0 tax.
            taxableWages = taxableWages - stateAllowanceAmount;
            if (taxableWages > 0)
                stateTax = taxableWages * ((decimal)5.1 / 100);
            else
                stateTax = 0;

            return stateTax;

        }

        /// <summary>
        /// Flat 4.25% on annual wages after 4000 per allowance. Worked example, 26 periods of 2000,
        /// two allowances: 52000 − 8000 = 44000. The tax is 1870, about 71.92 per period,
        /// unrounded.
        /// </summary>
        internal static decimal Michigan(decimal grossPay, int annualNumberPayPeriods, int numberStateAllowances)
        {
            decimal stateTax;
            decimal annualTaxableWages = grossPay * annualNumberPayPeriods;

            //Subtract exemptions from Gross Wages
            annualTaxableWages -= (numberStateAllowances * 4000);

            //Compute stateTax
            stateTax = annualTaxableWages * ((decimal)4.25 / 100);

            if (stateTax > 0)
                stateTax /= annualNumberPayPeriods;
            else
                stateTax = 0;

            return stateTax;
        }

        /// <summary>
        /// Subtracts 4050 per allowance, then applies a four-rate ladder from 5.35% to 9.85% with
        /// per-period rounding. Codes 1, 3 and 4 are taxed above 2300 and codes 2 and 5 above 8650;
        /// other codes return 0. Worked example, code 2, 26 periods of 3000, two allowances: 78000
        /// − 8100 = 69900. The tax is 1985.39 + 24140 × 0.0705 = 3687.26, about 141.82 per period
        /// before rounding.
        /// </summary>
        internal static decimal Minnesota(decimal grossPay, int annualNumberPayPeriods, int maritalStatus, int numberStateAllowances)
        {
            decimal stateTax = 0;

            // Subtract Exemptions and Deductions from Gross Wages

            decimal annualTaxableWages = grossPay * annualNumberPayPeriods;

            //$4050 PER EXEMPTION

            annualTaxableWages -= numberStateAllowances * 4050;

            switch (maritalStatus)
            {
                case 1:
                case 3:
                case 4:// single persons
                    //Single = 2300 for std deduction

                    if (annualTaxableWages <= 2300)
                        stateTax = (decimal)0.0;
                    else
                    if (annualTaxableWages <= 27690)
                        stateTax = (annualTaxableWages - 2300) * (decimal).0535M;
                    else
                    if (annualTaxableWages <= 85700)
                        stateTax = (decimal)1358.37 + ((annualTaxableWages - 27690) * (decimal).0705);
                    else
                    if (annualTaxableWages <= 159210)
                        stateTax = (decimal)5448.08 + ((annualTaxableWages - 85700) * (decimal).0785);
                    else
                        stateTax = (decimal)11218.62 + ((annualTaxableWages - 159210) * (decimal).0985);
                    break;
                case 2:
                case 5:// married
                    //Married = 8650 for std deduction
                    if (annualTaxableWages <= 8650)
                        stateTax = 0;
                    else
                        if (annualTaxableWages <= (decimal)45760)
                            stateTax = (annualTaxableWages - (decimal)8650) * (decimal).0535;
                        else
                            if (annualTaxableWages <= (decimal)156100)
                                stateTax = (decimal)1985.39 + ((annualTaxableWages - (decimal)45760) * (decimal).0705);
                            else
                                if (annualTaxableWages <= (decimal)270160)
                                    stateTax = (decimal)9764.36 + ((annualTaxableWages - (decimal)156100) * (decimal).0785);
                                else
                                    stateTax = (decimal)18718.07 + ((annualTaxableWages - (decimal)270160) * (decimal).0985);

                    break;
            }

            // Rounded without a sign check. Every ladder path is 0 or positive, so the result
            // cannot be negative.
            stateTax= PayrollTaxes.RoundNumber(stateTax / annualNumberPayPeriods, 0);
            return stateTax;
        }

        /// <summary>
        /// Subtracts the caller-supplied calculationRate and a status deduction, then applies a
        /// 3%/4%/5% ladder with per-period rounding. Worked example, code 1, 52 periods of 700,
        /// calculationRate 6000: 36400 − 6000 − 2300 = 28100. The tax is 350 + 18100 × 0.05 = 1255,
        /// about 24.13 per period before rounding.
        /// </summary>
        internal static decimal Mississippi(decimal grossPay, int annualNumberPayPeriods, int maritalStatus, decimal calculationRate)
        {
            // calculationRate is a calculated amount that is used in the place of the exemption
            // amount.  If the employees wages are under a calculated amount, no tax will be
            // withheld else the amount over the calculated rate will be taxed.

            decimal stateTax = 0;
            decimal annualGrossWages = grossPay * annualNumberPayPeriods;

            //  Subtract calculated exemption and standard deduction from Gross Wages.
          
            //Subtract calculation rate from gross wages
            annualGrossWages = annualGrossWages - calculationRate;

            //Subtract standard deduction based on filing status
            switch (maritalStatus)
            {
                // Codes 1 and 5 subtract 2300, codes 2 and 4 subtract 4600 and code 3 subtracts
                // 3400. Any other code subtracts nothing.
                case 1:
                case 5: // single or head of household

                    annualGrossWages -= 2300;

                    break;
                case 2:
                case 4: // married or married filing separate

                    annualGrossWages -= 4600;
                    break;
                case 3: // exempt

                    annualGrossWages -= 3400;
                    break;

            }
            //Check for net taxable wages.  If negative, then no tax due.

            if (annualGrossWages < 0.01M)
            {
                // Reached for anything under one cent, negatives included.
                stateTax = 0;
            }
            else
                //Else calculate amount of tax due
                if (annualGrossWages <= 5000)
                    stateTax = annualGrossWages * ((decimal)3 / 100);
                else
                    if (annualGrossWages <= 10000)
                        stateTax = ((annualGrossWages - 5000) *
                            ((decimal)4 / 100)) + (decimal)150;
                    else
                        stateTax = ((annualGrossWages - 10000) *
                            ((decimal)5 / 100)) + (decimal)350;

            // The ladder bases are cumulative (5000 × 3% = 150; 150 + 5000 × 4% = 350). Only a
            // positive annual tax is divided and rounded.
            if (stateTax > 0)
                stateTax = PayrollTaxes.RoundNumber(stateTax / annualNumberPayPeriods, 0);
            else
                stateTax = 0;

            return stateTax;
        }

        /// <summary>
        /// Subtracts a standard deduction by code, an allowance amount in which the first units
        /// count more than later ones, and annualized federal withholding capped by code. It then
        /// applies ten 1008-wide bands from 1.5% to 6% and rounds per period. Worked example, code
        /// 2, 26 periods of 3000, three allowances, 300 federal: 78000 − 12700 − 5400 − 7800 =
        /// 52100. The tax is 315 + 43028 × 0.06 = 2896.68, about 111.41 per period before rounding.
        /// </summary>
        internal static decimal Missouri(decimal grossPay, int annualNumberPayPeriods, int maritalStatus, int numberStateAllowances, decimal federalWithholding)
        {
            int standardDeduction = 0;
            decimal stateTax = 0;

            // Compute the stateTax according to state tax tables
            // and federalWithholdingAnnual;

            decimal annualTaxableWages = grossPay * annualNumberPayPeriods;

            // Codes 1, 4 and 5 subtract 6350, code 2 12700 and code 3 9350. Other codes get
            // nothing here or in the allowance switch, and their federal amount is subtracted
            // without a cap.
            switch (maritalStatus)
            {
                case 1:
                case 4:
                case 5:
                    // Single standard deduction
                    annualTaxableWages -= (decimal)6350;
                    break;
                case 2:
                    // Married standard deduction
                    annualTaxableWages -= (decimal)12700;
                    break;
                case 3:
                    // Married filing separately standard deduction
                    annualTaxableWages -= (decimal)9350;
                    break;
            }

            switch (maritalStatus)
            {
                case 1:
                case 4:
                case 5:
                    //          _;  single or married and number allowances is not zero
                    if (numberStateAllowances > 0)
                    {
                        // Codes 1, 4 and 5 count 2100 for the first allowance and 1200 for each
                        // further one, so three allowances remove 4500.
                        annualTaxableWages -= (decimal)2100;
                        annualTaxableWages -= (numberStateAllowances - 1) * 1200;
                    }
                    break;
                // Code 2 counts 2100 for each of the first two allowances and 1200 for each
                // beyond. The local standardDeduction holds this allowance total, so three
                // allowances give 5400.
                case 2:
                    //          _;  married and number allowances is not zero
                    if (numberStateAllowances <= 0)
                    {
                        standardDeduction = 0;
                    }
                    else if (numberStateAllowances <= 2)
                    {
                        standardDeduction = numberStateAllowances * 2100;
                    }

                    else
                    {
                        standardDeduction = 4200;
                        standardDeduction += (numberStateAllowances - 2) * 1200;
                    }
                    annualTaxableWages -= standardDeduction;
                    break;
                case 3:
                    // married EXEMPT and number allowances is not zero
                    //and number allowances is not 1
                    if (numberStateAllowances > 0)
                    {
                        // Code 3 counts 3500 for the first allowance and 1200 for each further
                        // one.
                        annualTaxableWages -= (decimal)3500;
                        annualTaxableWages -= (numberStateAllowances - 1) * 1200;
                    }
                    break;
            }

            decimal annualFederalWithholding = federalWithholding * annualNumberPayPeriods;

            // The withholding cap groups codes differently from the deductions: codes 1, 3 and 4
            // are capped at 5000, codes 2 and 5 at 10000.
            switch (maritalStatus)
            {
                case 1:
                case 3:
                case 4:
                    if (annualFederalWithholding > (decimal)5000)
                        annualFederalWithholding = (decimal)5000;
                    break;
                case 2:
                case 5:
                    if (annualFederalWithholding > (decimal)10000)
                        annualFederalWithholding = (decimal)10000;
                    break;
            }

            // The deductions can leave a negative amount. The first band's 1.5% then gives a
            // negative tax, which the final check turns into 0.
            annualTaxableWages -= annualFederalWithholding;


            ////COMPUTING THE TAX USING 4/2010 TABLES
            if (annualTaxableWages <= (decimal)1008)
                stateTax = (decimal)0.015 * annualTaxableWages;
            else
                if (annualTaxableWages <= (decimal)2016)
                    stateTax = (decimal)15 + (annualTaxableWages - (decimal)1008) * (decimal).02;
                else
                    if (annualTaxableWages <= (decimal)3024)
                        stateTax = (decimal)35 + (annualTaxableWages - (decimal)2016) * (decimal).025;
                    else
                        if (annualTaxableWages <= (decimal)4032)
                            stateTax = (decimal)60 + (annualTaxableWages - (decimal)3024) * (decimal).03;
                        else
                            if (annualTaxableWages <= (decimal)5040)
                                stateTax = (decimal)90 + (annualTaxableWages - (decimal)4032) * (decimal).035;
                            else
                                if (annualTaxableWages <= (decimal)6048)
                                    stateTax = (decimal)125 + (annualTaxableWages - (decimal)5040) * (decimal).04;
                                else
                                    if (annualTaxableWages <= (decimal)7056)
                                        stateTax = (decimal)165 + (annualTaxableWages - (decimal)6048) * (decimal).045;
                                    else
                                        if (annualTaxableWages <= (decimal)8064)
                                            stateTax = (decimal)210 + (annualTaxableWages - (decimal)7056) * (decimal).050;
                                        else
                                            if (annualTaxableWages <= (decimal)9072)
                                                stateTax = (decimal)260 + (annualTaxableWages - (decimal)8064) * (decimal).055;
                                            else
                                                stateTax = (decimal)315 + (annualTaxableWages - (decimal)9072) * (decimal).060;

            if (stateTax > 0)
                stateTax = PayrollTaxes.RoundNumber(stateTax / annualNumberPayPeriods, 0);
            else
                stateTax = 0;

            return stateTax;
        }

        /// <summary>
        /// Subtracts 1900 per allowance, then applies a four-band ladder (1.8%, 4.4%, 6%, 6.6%)
        /// with strict less-than edges and per-period rounding. Worked example, 52 periods of 1000,
        /// two allowances: 52000 − 3800 = 48200. The tax is 478 + 33200 × 0.06 = 2470, or 47.50 per
        /// period before rounding.
        /// </summary>
        internal static decimal Montana(decimal grossPay, int annualNumberPayPeriods, int numberStateAllowances)
        {
            decimal stateTax = 0;

            // FACE VALUE OF EXEMPTION IS $ 1900.00

            decimal annualTaxableWages = grossPay * annualNumberPayPeriods;

            annualTaxableWages -= (numberStateAllowances * 1900);

            if (annualTaxableWages < 7000)
            {
                // There is no zero band, so negative wages give a negative tax here, which the
                // final check replaces with 0.
                stateTax = annualTaxableWages * (decimal).0180;
            }
            else
            {
                if (annualTaxableWages < 15000)
                {
                    // The bases are cumulative: 7000 × 1.8% = 126, and 126 + 8000 × 4.4% = 478.
                    stateTax = (decimal)126 + ((annualTaxableWages - 7000) * (decimal).0440);
                }
                else
                {
                    if (annualTaxableWages < 120000)
                    {
                        stateTax = (decimal)478 + ((annualTaxableWages - 15000) * (decimal).060);
                    }
                    else
                    {
                        stateTax = (decimal)6778 + ((annualTaxableWages - 120000) * (decimal).0660);
                    }
                }
            }
            if (stateTax > 0)
                stateTax = PayrollTaxes.RoundNumber(stateTax / annualNumberPayPeriods, 0);
            else
                stateTax = 0;

            return stateTax;
        }

        /// <summary>
        /// Subtracts 1960 per allowance. Codes 1 and 3 use the single ladder taxed above 2975;
        /// every other code, including 2, 4, 5 and any unlisted one, uses the default ladder taxed
        /// above 7100. The result is unrounded. Worked example, code 2, 52 periods of 1200, two
        /// allowances: 62400 − 3920 = 58480. The tax is 1922.38 + 7490 × 0.0659 = 2415.971, about
        /// 46.46 per period.
        /// </summary>
        internal static decimal Nebraska(decimal grossPay, int annualNumberPayPeriods, int maritalStatus, int numberStateAllowances)
        {
            decimal stateTax = 0;

            decimal annualTaxableWages = grossPay * annualNumberPayPeriods;

            //Subtract 1960 per allowance claimed
            annualTaxableWages -= numberStateAllowances * 1960;

            switch (maritalStatus)
            {
                case 1:
                case 3:
                    // The bases accumulate: (5480 − 2975) × 2.26% = 56.61.
                    if (annualTaxableWages <= 2975)
                        stateTax = (decimal)0;
                    else
                        if (annualTaxableWages <= 5480)
                            stateTax = (decimal)(.0226M * (annualTaxableWages - 2975));
                        else
                            if (annualTaxableWages <= 17790)
                                stateTax = (decimal)(56.61M + .0322M * (annualTaxableWages - 5480));
                            else
                                if (annualTaxableWages <= 25780)
                                    stateTax = (decimal)(452.99M + .0491M * (annualTaxableWages - 17790));
                                else
                                    if (annualTaxableWages <= 32730)
                                        stateTax = (decimal)(845.30M + .062M * (annualTaxableWages - 25780));
                                    else
                                        if (annualTaxableWages <= 61470)
                                            stateTax = (decimal)(1276.20M + .0659M * (annualTaxableWages - 32730));
                                        else
                                            stateTax = (decimal)(3170.17M + .0695M * (annualTaxableWages - 61470));
                    break;
                default:
                    if (annualTaxableWages <= 7100)
                        stateTax = (decimal)0;
                    else
                        if (annualTaxableWages <= 10610)
                            stateTax = (decimal)(.0226M * (annualTaxableWages - 7100));
                        else
                            if (annualTaxableWages <= 26420)
                                stateTax = (decimal)(79.33M + .0322M * (annualTaxableWages - 10610));
                            else
                                if (annualTaxableWages <= 41100)
                                    stateTax = (decimal)(588.41M + .0491M * (annualTaxableWages - 26420));
                                else
                                    if (annualTaxableWages <= 50990)
                                        stateTax = (decimal)(1309.20M + .062M * (annualTaxableWages - 41100));
                                    else
                                        if (annualTaxableWages <= 67620)
                                            stateTax = (decimal)(1922.38M + .0659M * (annualTaxableWages - 50990));
                                        else
                                            stateTax = (decimal)(3018.30M + .0695M * (annualTaxableWages - 67620));
                    break;
            }

            if (stateTax > 0)
                stateTax /= annualNumberPayPeriods;
            else
                stateTax = 0;

            return stateTax;
        }

        /// <summary>
        /// Subtracts 1000 per allowance, maps the marital code to one of five rate tables and
        /// divides without rounding. Worked example, code 2 with tableNumber 0, 26 periods of 3000,
        /// two allowances: this uses table 2, and 78000 − 2000 = 76000. The tax is 1440 + 6000 ×
        /// 0.039 = 1674, about 64.38 per period.
        /// </summary>
        internal static decimal NewJersey(decimal grossPay, int annualNumberPayPeriods, int maritalStatus, int numberStateAllowances,int tableNumber)
        {
            decimal stateTax = 0;

            // Subtract state allowances from gross wages.

            decimal annualTaxableWages = grossPay * annualNumberPayPeriods;

            annualTaxableWages -= numberStateAllowances * 1000;
            // Codes 1 and 4 always use table 1. Codes 2, 3 and 5 use tableNumber when it is 1 to
            // 5, so such an employee can also be placed on table 1; otherwise they default to
            // table 2. Any other code stays unchanged, matches no table below and returns 0.
            switch (maritalStatus)
            {
                case 1:
                case 4:
                    maritalStatus = 1;
                    break;
                case 2:
                case 3:
                case 5:
                    if (tableNumber > 0 && tableNumber < 6)
                    {
                        maritalStatus = tableNumber;
                    }
                    else
                    {
                        maritalStatus = 2;
                    }
                    break;
            }
            switch (maritalStatus)
            {
                // Table 1 rates are 1.5%, 2%, 3.9%, 6.1%, 7% and 9.9%. The bases are cumulative
                // (20000 × 1.5% = 300; 300 + 15000 × 2% = 600).
                case 1:
                    if (annualTaxableWages <= 20000)
                        stateTax = (annualTaxableWages * (decimal).015);
                    else
                        if (annualTaxableWages <= 35000)
                        stateTax = 300 + ((annualTaxableWages - 20000) * (decimal).02);
                    else
                        if (annualTaxableWages <= 40000)
                        stateTax = 600 + ((annualTaxableWages - 35000) * (decimal).039);
                    else
                        if (annualTaxableWages <= 75000)
                        stateTax = 795 + ((annualTaxableWages - 40000) * (decimal).061);
                    else
                        if (annualTaxableWages <= 500000)
                        stateTax = 2930 + ((annualTaxableWages - 75000) * (decimal).07);
                    else
                        stateTax = 32680 + ((annualTaxableWages - 500000) * (decimal).099);
                    break;
                // Table 2 inserts a 2.7% band between 50000 and 70000 and stretches the 2% band to
                // 50000.
                case 2:
                    if (annualTaxableWages <= 20000)
                        stateTax = (annualTaxableWages * (decimal).015);
                    else
                        if (annualTaxableWages <= 50000)
                        stateTax = 300 + ((annualTaxableWages - 20000) * (decimal).02);
                    else
                        if (annualTaxableWages <= 70000)
                        stateTax = 900 + ((annualTaxableWages - 50000) * (decimal).027);
                    else
                        if (annualTaxableWages <= 80000)
                        stateTax = 1440 + ((annualTaxableWages - 70000) * (decimal).039);
                    else
                        if (annualTaxableWages <= 150000)
                        stateTax = 1830 + ((annualTaxableWages - 80000) * (decimal).061);
                    else
                        if (annualTaxableWages <= 500000)
                        stateTax = 6100 + ((annualTaxableWages - 150000) * (decimal).07);
                    else
                        stateTax = 30600 + ((annualTaxableWages - 500000) * (decimal).099);
                    break;
                // Tables 3 and 4 split the range between 20000 and 60000 into their own bands and
                // rates before the common 5.6% band.
                case 3:
                    if (annualTaxableWages <= 20000)
                        stateTax = (annualTaxableWages * (decimal).015);
                    else
                        if (annualTaxableWages <= 40000)
                        stateTax = 300 + ((annualTaxableWages - 20000) * (decimal).023);
                    else
                        if (annualTaxableWages <= 50000)
                        stateTax = 760 + ((annualTaxableWages - 40000) * (decimal).028);
                    else
                        if (annualTaxableWages <= 60000)
                        stateTax = 1040 + ((annualTaxableWages - 50000) * (decimal).035);
                    else
                        if (annualTaxableWages <= 150000)
                        stateTax = 1390 + ((annualTaxableWages - 60000) * (decimal).056);
                    else
                        if (annualTaxableWages <= 500000)
                        stateTax = 6430 + ((annualTaxableWages - 150000) * (decimal).066);
                    else
                        stateTax = 29530 + ((annualTaxableWages - 500000) * (decimal).099);
                    break;
                case 4:
                    if (annualTaxableWages <= 20000)
                        stateTax = (annualTaxableWages * (decimal).015);
                    else
                        if (annualTaxableWages <= 40000)
                        stateTax = 300 + ((annualTaxableWages - 20000) * (decimal).027);
                    else
                        if (annualTaxableWages <= 50000)
                        stateTax = 840 + ((annualTaxableWages - 40000) * (decimal).034);
                    else
                        if (annualTaxableWages <= 60000)
                        stateTax = 1180 + ((annualTaxableWages - 50000) * (decimal).043);
                    else
                        if (annualTaxableWages <= 150000)
                        stateTax = 1610 + ((annualTaxableWages - 60000) * (decimal).056);
                    else
                        if (annualTaxableWages <= 500000)
                        stateTax = 6650 + ((annualTaxableWages - 150000) * (decimal).065);
                    else
                        stateTax = 29400 + ((annualTaxableWages - 500000) * (decimal).099);
                    break;
                // Table 5 has only five bands, with the 5.8% band running from 35000 to 100000.
                case 5:
                    if (annualTaxableWages <= 20000)
                        stateTax = (annualTaxableWages * (decimal).015);
                    else
                        if (annualTaxableWages <= 35000)
                        stateTax = 300 + ((annualTaxableWages - 20000) * (decimal).02);
                    else
                        if (annualTaxableWages <= 100000)
                        stateTax = 600 + ((annualTaxableWages - 35000) * (decimal).058);
                    else
                        if (annualTaxableWages <= 500000)
                        stateTax = 4370 + ((annualTaxableWages - 100000) * (decimal).065);
                    else
                        stateTax = 30370 + ((annualTaxableWages - 500000) * (decimal).099);
                    break;
            }

            if (stateTax > 0)
                stateTax /= annualNumberPayPeriods;
            else
                stateTax = 0;

            return stateTax;
        }

        /// <summary>
        /// Subtracts 4050 per allowance, then applies a four-band ladder taxed above 2300 for codes
        /// 1, 3 and 4 and above 8650 for codes 2 and 5; other codes return 0. Worked example, code
        /// 1, 52 periods of 300, one allowance: 15600 − 4050 = 11550. The tax is 93.50 + 3750 ×
        /// 0.032 = 213.50, about 4.11 per period.
        /// </summary>
        internal static decimal NewMexico(decimal grossPay,int annualNumberPayPeriods,
        int maritalStatus, int numberStateAllowances)
        {
            decimal stateTax = 0;

            // This is the stateTax amount for the situation that is designated.

            decimal annualTaxableWages = grossPay * annualNumberPayPeriods;

            annualTaxableWages -= (decimal)numberStateAllowances * 4050;

            switch (maritalStatus)
            {
                case 1:
                case 3:
                case 4:
                    if (annualTaxableWages <= 2300)
                        stateTax = (decimal)0;
                    else
                        if (annualTaxableWages <= 7800)
                            stateTax = (decimal)(.0170M * (annualTaxableWages - 2300));
                        else
                            if (annualTaxableWages <= 13300)
                                stateTax = (decimal)(93.50M + .0320M * (annualTaxableWages - 7800));
                            else
                                if (annualTaxableWages <= 18300)
                                    stateTax = (decimal)(269.50M + .0470M * (annualTaxableWages - 13300));
                                else
                                    stateTax = (decimal)(504.50M + 0.0490M * (annualTaxableWages - 18300));
                    break;
                case 2:
                case 5:
                    if (annualTaxableWages <= 8650)
                        stateTax = (decimal)0;
                    else
                        if (annualTaxableWages <= 16650)
                            stateTax = (decimal)(.0170M * (annualTaxableWages - 8650));
                        else
                            if (annualTaxableWages <= 24650)
                                stateTax = (decimal)(136M + .0320M * (annualTaxableWages - 16650));
                            else
                                if (annualTaxableWages <= 32650)
                                    stateTax = (decimal)(392M + .0470M * (annualTaxableWages - 24650));
                                else
                                    stateTax = (decimal)(768M + .0490M * (annualTaxableWages - 32650));
                    break;
            }

            // An annual tax under 12 is dropped entirely, not just a non-positive one: an annual
            // 11.99 returns 0, while 12 is divided over the periods.
            if (stateTax >= 12)
            {
                stateTax /= annualNumberPayPeriods;
            }
            else
                stateTax = 0;

            return stateTax;
        }

        /// <summary>
        /// Subtracts 7400 for codes 1, 3, 4 and 5 or 7950 for code 2, then 1000 per allowance, and
        /// applies the matching ladder with strict less-than edges; other codes return 0. The
        /// result is unrounded, and YonkersCity scales it for residents. Worked example, code 1, 52
        /// periods of 1500, one allowance: 78000 − 7400 − 1000 = 69600. The tax is 1042 + 48200 ×
        /// 0.0645 = 4150.90, about 79.83 per period.
        /// </summary>
        internal static decimal NewYork(decimal grossPay ,int annualNumberPayPeriods,
        int maritalStatus, int numberStateAllowances)
        {
            decimal stateTax = 0;
            
            decimal annualTaxableWages = grossPay * annualNumberPayPeriods;

            //Compute line 35, column 1
            switch (maritalStatus)
            {
                case 1:
                case 3:
                case 4:
                case 5:
                    annualTaxableWages -= 7400;
                    break;
                case 2:
                    annualTaxableWages -= 7950;
                    break;
            }

            annualTaxableWages -= (decimal)numberStateAllowances * 1000;

            // Both ladders share the bands below 96800, and above that each has its own edges.
            // Each includes one narrow band with a marginal rate far above its neighbours before
            // the 9.62% top band: 0.4902 from 1077550 for codes 1, 3, 4 and 5, and 0.8842 from
            // 2155350 for code 2.
            switch (maritalStatus)
            {
                case 1:
                case 3:
                case 4:
                case 5:
                    // line 47 WITHHOLDING TABLE 2

                    if (annualTaxableWages < 8500)
                        stateTax = (annualTaxableWages * (decimal).040);
                    else
                        if (annualTaxableWages < 11700)
                        stateTax = (annualTaxableWages - 8500) * (decimal).0450 + 340M;
                    else
                        if (annualTaxableWages < 13900)
                        stateTax = (annualTaxableWages - 11700) * (decimal).0525 + 484M;
                    else
                        if (annualTaxableWages < 21400)
                        stateTax = (annualTaxableWages - 13900) * (decimal).0590 + 600M;
                    else
                        if (annualTaxableWages < 80650)
                        stateTax = (annualTaxableWages - 21400) * (decimal).0645 + 1042M;
                    else
                        if (annualTaxableWages < 96800)
                        stateTax = (annualTaxableWages - 80650) * (decimal).0665 + 4864M;
                    else
                        if (annualTaxableWages < 107650)
                        stateTax = (annualTaxableWages - 96800) * (decimal).0758 + 5938M;
                    else
                        if (annualTaxableWages < 161550)
                        stateTax = (annualTaxableWages - 107650) * (decimal).0808 + 6760M;
                    else
                        if (annualTaxableWages < 215400)
                        stateTax = (annualTaxableWages - 161550) * (decimal).0715 + 11115M;
                    else
                        if (annualTaxableWages < 269300)
                        stateTax = (annualTaxableWages - 215400) * (decimal).0815 + 14965M;
                    else
                        if (annualTaxableWages < 1077550)
                        stateTax = (annualTaxableWages - 269300) * (decimal).0735 + 19358M;
                    else
                        if (annualTaxableWages < 1131500)
                        stateTax = (annualTaxableWages - 1077550) * (decimal).4902 + 78765M;
                    else
                        stateTax = (annualTaxableWages - 1131500) * (decimal).0962 + 105211M;
                    break;
                case 2:
                    // line 53 WITHHOLDING TABLE 3

                    if (annualTaxableWages < 8500)
                        stateTax = (annualTaxableWages * (decimal).040);
                    else
                        if (annualTaxableWages < 11700)
                        stateTax = (annualTaxableWages - 8500) * (decimal).0450 + 340M;
                    else
                        if (annualTaxableWages < 13900)
                        stateTax = (annualTaxableWages - 11700) * (decimal).0525 + 484M;
                    else
                        if (annualTaxableWages < 21400)
                        stateTax = (annualTaxableWages - 13900) * (decimal).0590 + 600M;
                    else
                        if (annualTaxableWages < 80650)
                        stateTax = (annualTaxableWages - 21400) * (decimal).0645 + 1042M;
                    else
                        if (annualTaxableWages < 96800)
                        stateTax = (annualTaxableWages - 80650) * (decimal).0665 + 4864M;
                    else
                        if (annualTaxableWages < 107650)
                        stateTax = (annualTaxableWages - 96800) * (decimal).0728 + 5938M;
                    else
                        if (annualTaxableWages < 161550)
                        stateTax = (annualTaxableWages - 107650) * (decimal).0778 + 6727M;
                    else
                        if (annualTaxableWages < 215400)
                        stateTax = (annualTaxableWages - 161550) * (decimal).0808 + 10921M;
                    else
                        if (annualTaxableWages < 323200)
                        stateTax = (annualTaxableWages - 215400) * (decimal).0715 + 15272M;
                    else
                        if (annualTaxableWages < 377100)
                        stateTax = (annualTaxableWages - 323200) * (decimal).0815 + 22980M;
                    else
                        if (annualTaxableWages < 1077550)
                        stateTax = (annualTaxableWages - 377100) * (decimal).0735 + 27373M;
                    else
                        if (annualTaxableWages < 2155350)
                        stateTax = (annualTaxableWages - 1077550) * (decimal).0765 + 78856M;
                    else
                        if (annualTaxableWages < 2209300)
                        stateTax = (annualTaxableWages - 2155350) * (decimal).8842 + 161307M;
                    else
                        stateTax = (annualTaxableWages - 2209300) * (decimal).0962 + 209010M;
                    break;
            }

            // Negative wages give a negative 4% tax in the first band; only a positive annual tax
            // is divided.
            if (stateTax > 0)
                stateTax /= annualNumberPayPeriods;
            else
                stateTax = 0;

            return stateTax;
        }

        /// <summary>
        /// Computes a resident-only amount; with isResident false the tax stays 0 and only the
        /// rounding call runs. Residents get 5000 or 5500 deducted and 1000 per allowance, then a
        /// seven-band ladder with strict edges. Worked example, code 1, resident, 26 periods of
        /// 2500, one allowance: 65000 − 5000 − 1000 = 59000. The tax is 833 + 34000 × 0.0435 =
        /// 2312, about 88.92 per period before rounding.
        /// </summary>
        internal static decimal NewYorkCity(bool isResident ,decimal grossPay, int annualNumberPayPeriods, int maritalStatus, int numberStateAllowances)
        {
            decimal stateTax = 0;
            //
            // TABLE DEDUCTIONS = "5000" SINGLE, MARRIED FILING SINGLE & HEAD OF HOUSEHOLD "5500" MARRIED FILING JOINT"
            // $1,000 STATE ALLOWANCE
            //

            decimal annualTaxableWages = grossPay * annualNumberPayPeriods;
            //COMPUTE LINE 35 COL 1
            switch (maritalStatus)
            {
                case 1:
                case 3:
                case 4:
                case 5:
                    annualTaxableWages -= 5000;
                    break;
                case 2:
                    annualTaxableWages -= 5500;
                    break;
            }
            annualTaxableWages -= numberStateAllowances * 1000;

            if (isResident)
            {
                switch (maritalStatus)
                {
                    case 1:
                    case 3:
                    case 4:
                    case 5:
                        // Negative wages are set to 0 explicitly here, unlike most ladders in this
                        // class, which rely on a later sign check.
                        if (annualTaxableWages < 0)
                            stateTax = 0;
                        else
                            if (annualTaxableWages < 8000)
                            stateTax = annualTaxableWages * (decimal).0225;
                        else
                            if (annualTaxableWages < 8700)
                            stateTax = (annualTaxableWages - 8000) * (decimal).030 + 180;
                        else
                            if (annualTaxableWages < 15000)
                            stateTax = (annualTaxableWages - 8700) * (decimal).0345 + 201;
                        else
                            if (annualTaxableWages < 25000)
                            stateTax = (annualTaxableWages - 15000) * (decimal).0415 + 418;
                        else
                            if (annualTaxableWages < 60000)
                            stateTax = (annualTaxableWages - 25000) * (decimal).0435 + 833M;
                        else
                            if (annualTaxableWages < 500000)
                            stateTax = (annualTaxableWages - 60000) * (decimal).0445 + 2356M;
                        else
                            stateTax = (annualTaxableWages - 500000) * (decimal).0425 + 20834M;
                        break;
                    // Code 2 matches the single ladder band for band, except that the top base is
                    // 20828 instead of 20834.
                    case 2:
                        if (annualTaxableWages < 0)
                            stateTax = 0;
                        else
                            if (annualTaxableWages < 8000)
                            stateTax = annualTaxableWages * (decimal).0225;
                        else
                            if (annualTaxableWages < 8700)
                            stateTax = (annualTaxableWages - 8000) * (decimal).030 + 180;
                        else
                            if (annualTaxableWages < 15000)
                            stateTax = (annualTaxableWages - 8700) * (decimal).0345 + 201;
                        else
                            if (annualTaxableWages < 25000)
                            stateTax = (annualTaxableWages - 15000) * (decimal).0415 + 418;
                        else
                            if (annualTaxableWages < 60000)
                            stateTax = (annualTaxableWages - 25000) * (decimal).0435 + 833M;
                        else
                            if (annualTaxableWages < 500000)
                            stateTax = (annualTaxableWages - 60000) * (decimal).0445 + 2356M;
                        else
                            stateTax = (annualTaxableWages - 500000) * (decimal).0425 + 20828M;
                        break;
                }
                stateTax /= annualNumberPayPeriods;

            }

            // The division runs only inside the resident branch. The result is then passed to
            // PayrollTaxes.RoundNumber with 2 as the second argument.
            return PayrollTaxes.RoundNumber(stateTax, 2);
        }

        /// <summary>
        /// Flat 5.599% of annual wages less 2500 per allowance and a deduction of 14000 for code 3
        /// or 8750 for any other code, rounded per period. Worked example, code 1, 52 periods of
        /// 1000, one allowance: 52000 − 2500 − 8750 = 40750. The tax is 2281.5925, about 43.88 per
        /// period before rounding.
        /// </summary>
        internal static decimal NorthCarolina(decimal grossPay ,int annualNumberPayPeriods,int maritalStatus, int numberStateAllowances)
        {
            decimal stateTax = 0;
          
            // Rate is 5.599% wih allowance of $ 2500.00 per allowance

            decimal annualTaxableWages = grossPay * annualNumberPayPeriods;
          
            //Subtract the number state allowances
            annualTaxableWages -= numberStateAllowances * 2500;

            //Subtract $14000 for marital status 3 and $8750 for all others
            if (maritalStatus == 3)
                annualTaxableWages -= (decimal)14000;
            else
                annualTaxableWages -= (decimal)8750;

            stateTax = annualTaxableWages * (decimal).05599;

                        
            if (stateTax > 0)
            {
                stateTax = PayrollTaxes.RoundNumber(stateTax / annualNumberPayPeriods, 0);
            }
            else
                stateTax = 0;

            return stateTax;
        }

        /// <summary>
        /// Subtracts 4050 per allowance, then applies a five-rate ladder from 1.1% to 2.9% with
        /// per-period rounding. Codes 1, 3 and 4 are taxed above 4300 and codes 2 and 5 above
        /// 10000; other codes return 0. Worked example, code 1, 26 periods of 2500, one allowance:
        /// 65000 − 4050 = 60950. The tax is 403.70 + 19950 × 0.0204 = 810.68, about 31.18 per
        /// period before rounding.
        /// </summary>
        internal static decimal NorthDakota(decimal grossPay ,int annualNumberPayPeriods, int maritalStatus, int numberStateAllowances)
        {

            // Subtract the exemptions from the gross income: $4,050.00 per allowance
            decimal stateTax = 0;

            decimal annualTaxableWages = grossPay * annualNumberPayPeriods;

            // remove the 4050 per allowance for the exemptions
            annualTaxableWages -= numberStateAllowances * 4050;
            switch (maritalStatus)
            {
                case 1:
                case 3:
                case 4:// single persons
                    // The bases are cumulative: (41000 − 4300) × 1.1% = 403.70.
                    if (annualTaxableWages  <= 4300)
                        stateTax = (decimal)0.0;
                    else
                    if (annualTaxableWages  <= 41000)
                        stateTax = (annualTaxableWages  - 4300) * (decimal).011;
                    else
                    if (annualTaxableWages  <= 84000)
                        stateTax = (decimal)403.70 + ((annualTaxableWages  - 41000) * (decimal).0204M);
                    else
                    if (annualTaxableWages  <= 194000)
                        stateTax = (decimal)1280.90 + ((annualTaxableWages  - 84000) * (decimal).0227);
                    else
                    if (annualTaxableWages  <= 416000)
                        stateTax = (decimal)3777.90 + ((annualTaxableWages  - 194000) * (decimal).0264);
                    else
                        stateTax = (decimal)9638.70 + ((annualTaxableWages  - 416000) * (decimal).0290);
                    break;
                case 2:
                case 5:// married
                    // The married second base is (72000 − 10000) × 1.1% = 682.
                    if (annualTaxableWages  <= 10000)
                        stateTax = 0;
                    else
                        if (annualTaxableWages  <= 72000)
                        stateTax = (annualTaxableWages  - 10000) * (decimal).011;
                    else
                        if (annualTaxableWages  <= 136000)
                        stateTax = (decimal)682.00 + ((annualTaxableWages - 72000) * (decimal).0204M);
                    else
                        if (annualTaxableWages  <= 242000)
                        stateTax = (decimal)1987.60 + ((annualTaxableWages  - 136000) * (decimal).0227);
                    else
                        if (annualTaxableWages  <= 423000)
                        stateTax = (decimal)4393.80 + ((annualTaxableWages  - 242000) * (decimal).0264);
                    else
                        stateTax = (decimal)9172.20 + ((annualTaxableWages  - 423000) * (decimal).0290);

                    break;
            }

            if (stateTax > 0)
                stateTax = PayrollTaxes.RoundNumber(stateTax / annualNumberPayPeriods, 0);
            else
                stateTax = 0;

            return stateTax;
        }

        /// <summary>
        /// Subtracts 650 per allowance and applies one eight-band ladder for everyone, from 0.556%
        /// to 5.563%, without rounding. Worked example, 52 periods of 1000, two allowances: 52000 −
        /// 1300 = 50700. The tax is 1001.40 + 10700 × 0.03894 = 1418.058, about 27.27 per period.
        /// </summary>
        internal static decimal Ohio(decimal grossPay ,int annualNumberPayPeriods, int numberStateAllowances)
        {
            decimal stateTax = 0;

            // NOTE: The rates were changed effective 9/91 to modify only
            //       the tax brackets.  (Changed in 4/4/2000.)

            decimal annualTaxableWages = grossPay * annualNumberPayPeriods;

            annualTaxableWages -= (numberStateAllowances * 650);

            // START OF MARRIED OR SINGLE

            if (annualTaxableWages <= 5000)
                stateTax = (annualTaxableWages * (decimal).00556);
            else
                if (annualTaxableWages <= 10000)
                stateTax = (decimal)27.80 + ((annualTaxableWages - 5000) * (decimal).01112);
            else
                if (annualTaxableWages <= 15000)
                stateTax = (decimal)83.40 + ((annualTaxableWages - 10000) * (decimal).02226);
            else
                if (annualTaxableWages <= 20000)
                stateTax = (decimal)194.70 + ((annualTaxableWages - 15000) * (decimal).02782);
            else
                if (annualTaxableWages <= 40000)
                stateTax = (decimal)333.80 + ((annualTaxableWages - 20000) * (decimal).03338);
            else
                if (annualTaxableWages <= 80000)
                stateTax = (decimal)1001.40 + ((annualTaxableWages - 40000) * (decimal).03894);
            else
                if (annualTaxableWages <= 100000)
                stateTax = (decimal)2559.00 + ((annualTaxableWages - 80000) * (decimal).04451);
            else
                stateTax = (decimal)3449.20 + ((annualTaxableWages - 100000) * (decimal).05563);
            
            // A negative tax from negative wages is floored at 0.
            stateTax /= annualNumberPayPeriods;
            if (stateTax < 0)
                stateTax = 0;

            return stateTax;
        }

        /// <summary>
        /// Subtracts 1000 per allowance, then applies a six-rate ladder from 0.5% to 5% with strict
        /// edges and per-period rounding. Codes 1, 3 and 4 are taxed from 6350 and codes 2 and 5
        /// from 12700; other codes return 0. Worked example, code 2, 52 periods of 1000, two
        /// allowances: 52000 − 2000 = 50000. The tax is 255 + 25100 × 0.05 = 1510, about 29.04 per
        /// period before rounding.
        /// </summary>
        internal static decimal Oklahoma(decimal grossPay, int annualNumberPayPeriods, int maritalStatus, int numberStateAllowances)
        {
            decimal stateTax = 0;

            decimal annualTaxableWages = grossPay * annualNumberPayPeriods;
            annualTaxableWages -= (numberStateAllowances * 1000);

            switch (maritalStatus)
            {
                case 1:
                case 3:
                case 4:// single persons
                       //Single = 6350 for std deduction

                    if (annualTaxableWages < 6350)
                        stateTax = (decimal)0.0;
                    else
                        if (annualTaxableWages < 7350)
                        stateTax = (annualTaxableWages - 6350) * (decimal).005;
                    else
                        if (annualTaxableWages < 8850)
                        stateTax = (decimal)5.00 + ((annualTaxableWages - 7350) * (decimal).0100);
                    else
                        if (annualTaxableWages < 10100)
                        stateTax = (decimal)20.00 + ((annualTaxableWages - 8850) * (decimal).0200);
                    else
                        if (annualTaxableWages < 11250)
                        stateTax = (decimal)45.00 + ((annualTaxableWages - 10100) * (decimal).0300);
                    else
                        if (annualTaxableWages < 13550)
                        stateTax = (decimal)79.50 + ((annualTaxableWages - 11250) * (decimal).0400);
                    else
                        stateTax = (decimal)171.50 + ((annualTaxableWages - 13550) * (decimal).0500);
                    break;

                case 2:
                case 5:// married
                       //Married = 12700 for std deduction
                    if (annualTaxableWages < 12700)
                        stateTax = 0;
                    else
                        if (annualTaxableWages < 14700)
                        stateTax = (annualTaxableWages - 12700) * (decimal).005;
                    else
                        if (annualTaxableWages < 17700)
                        stateTax = (decimal)10.00 + ((annualTaxableWages - 14700) * (decimal).0100);
                    else
                        if (annualTaxableWages < 20200)
                        stateTax = (decimal)40.00 + ((annualTaxableWages - 17700) * (decimal).0200);
                    else
                        if (annualTaxableWages < 22500)
                        stateTax = (decimal)90.00 + ((annualTaxableWages - 20200) * (decimal).0300);
                    else
                        if (annualTaxableWages < 24900)
                        stateTax = (decimal)159.00 + ((annualTaxableWages - 22500) * (decimal).0400);
                    else
                        stateTax = (decimal)255.00 + ((annualTaxableWages - 24900) * (decimal).0500);

                    break;
            }

            if (stateTax > 0)
                stateTax = PayrollTaxes.RoundNumber(stateTax / annualNumberPayPeriods, 0);
            else
                stateTax = 0;

            return stateTax;
        }

        /// <summary>
        /// Combines a cut-off for the allowance credit, a choice between two tables, a capped
        /// federal withholding deduction and two wage regimes. Annual gross decides the cut-off,
        /// the cap and the regime, while stateDeduction is the base after federal withholding and
        /// the standard amount. A 197 credit per counted allowance comes off the tax, which is
        /// rounded per period. Worked example, code 1, one allowance, 26 periods of 1500, 150
        /// federal: 39000 − 3900 − 2175 = 32925, tax 724 + 24425 × 0.09 = 2922.25, less 197 is
        /// 2725.25.
        /// </summary>
        internal static decimal Oregon(decimal grossPay, int annualNumberPayPeriods, int maritalStatus, int numberStateAllowances,decimal federalWithholding)
        {
            //Variables
            decimal stateTax = 0;
            decimal annualTaxableWages = 0;
            decimal annualFedTax = 0;
            decimal federalTaxLimit = 0;
            decimal stateDeduction = 0;
            decimal allowanceAmount = 0;
            // FACE VALUE OF EXEMPTION IS $ 197.00

            // STANDARD DEDUCTIONS: SINGLE = $2175.00
            // ALL OTHERS = $4350.00

            annualTaxableWages = grossPay * annualNumberPayPeriods;
            
            //Get number of state allowances
            allowanceAmount = (decimal)numberStateAllowances;

            //No allowance credit above the wage limit
            switch (maritalStatus)
            {
                // Codes 1, 3 and 4 lose the whole allowance credit above 100000 of gross, and
                // codes 2 and 5 above 200000. Other codes keep it.
                case 1:
                case 3:
                case 4:
                    if (annualTaxableWages > 100000)
                        allowanceAmount = 0;
                    break;
                case 2:
                case 5:
                    if (annualTaxableWages > 200000)
                        allowanceAmount = 0;
                    break;
            }

            //Step one: select the table, single with up to two allowances uses table 1
            switch (maritalStatus)
            {
                // maritalStatus is overwritten with 1 or 2 and from here on means the table.
                // Single codes with at most two allowances use table 1; single codes with more
                // allowances, and every other code, use table 2. This must run after the cut-off
                // switch above, which needs the original code.
                case 1:
                case 3:
                case 4:
                    if (numberStateAllowances > 2)
                        maritalStatus = 2;
                    else
                        maritalStatus = 1;
                    break;
                default:
                    maritalStatus = 2;
                    break;
            }

            // The reused value also acts as a multiplier, so for table 2 the cap edges run from
            // 250000 to 290000 instead of 125000 to 145000. The cap falls from 6550 through 5200,
            // 3900, 2600 and 1300 to 0.
            if (annualTaxableWages < (125000 * maritalStatus))
                federalTaxLimit = 6550;
            else
                if (annualTaxableWages < (130000 * maritalStatus))
                federalTaxLimit = 5200;
            else
                if (annualTaxableWages < (135000 * maritalStatus))
                federalTaxLimit = 3900;
            else
                if (annualTaxableWages < (140000 * maritalStatus))
                federalTaxLimit = 2600;
            else
                if (annualTaxableWages < (145000 * maritalStatus))
                federalTaxLimit = 1300;
            else
                federalTaxLimit = 0;

            //Compute annualFederalWithholding, limited by the phase-out amount
            annualFedTax = federalWithholding * annualNumberPayPeriods;
            // Annual federal withholding above the cap is cut to the cap. With 72000 of gross on
            // table 1 and 8400 withheld, only 6550 is deducted.
            if (annualFedTax > federalTaxLimit)
                annualFedTax = federalTaxLimit;

            if (maritalStatus == 1)
                stateDeduction = annualTaxableWages - annualFedTax - (decimal)2175;
            else
                stateDeduction = annualTaxableWages - annualFedTax - (decimal)4350;

            // A negative base returns 0 at once, skipping the allowance credit and the rounding.
            if (stateDeduction < 0)
                return 0;


                // Step Two: compute the tax

                if (annualTaxableWages < 50000)
                {
                    // Under 50000 of gross, a fixed 197 is added into every band formula, and the
                    // per-allowance 197 credit is subtracted later. Table 1 has edges at 3400 and
                    // 8500; table 2 doubles them to 6800 and 17000.
                    if (maritalStatus == 1)
                    {
                        if (stateDeduction <= 3400)
                            stateTax = (decimal)197 + (stateDeduction * (decimal).05M);
                        else
                            if (stateDeduction <= 8500)
                            stateTax = (decimal)367 + ((stateDeduction - 3400) * (decimal).07M);
                        else
                            stateTax = (decimal)724 + ((stateDeduction - 8500) * (decimal).09M);
                    }
                    else
                    {
                        if (stateDeduction <= 6800)
                            stateTax = (decimal)197 + (stateDeduction * (decimal).05M);
                        else
                            if (stateDeduction <= 17000)
                            stateTax = (decimal)537 + ((stateDeduction - 6800) * (decimal).07M);
                        else
                            stateTax = (decimal)1251 + ((stateDeduction - 17000) * (decimal).09M);
                    }
                }
                else // annualTaxableWages 50,000 or more
                    if (maritalStatus == 1)
                {
                    // At 50000 or more, table 1 charges nothing up to a base of 41275, then 527 +
                    // (base − 8500) × 9% up to 125000, and 9.9% above that. Example: gross 72000
                    // with 8400 federal, capped to 6550, gives a base of 63275 and a tax of 527 +
                    // 54775 × 0.09 = 5456.75.
                    if (stateDeduction <= 41275)
                        stateTax = 0;
                    else
                        if (stateDeduction <= 125000)
                        stateTax = (decimal)527 + ((stateDeduction - 8500) * (decimal).09M);
                    else
                        stateTax = (decimal)11012 + ((stateDeduction - 125000) * (decimal).099);
                }
                else
                    if (stateDeduction <= 39100)
                    stateTax = 0;
                else
                    if (stateDeduction <= 250000)
                    stateTax = (decimal)1054 + ((stateDeduction - 17000) * (decimal).09M);
                else
                    stateTax = (decimal)22024 + ((stateDeduction - 250000) * (decimal).099);

                //Compute 
                stateTax -= (allowanceAmount * 197);

                
                // Table 2 at 50000 or more uses edges at 39100 and 250000, with 1054 + (base −
                // 17000) × 9% between them. The allowance credit comes off whichever formula ran;
                // the remainder is divided and rounded, or becomes 0 when it is not positive.
                if (stateTax > 0)
                    stateTax = PayrollTaxes.RoundNumber(stateTax / annualNumberPayPeriods, 0);
                else
                    stateTax = 0;

            return stateTax;
        }

        /// <summary>
        /// Returns 3.07% of the per-period gross directly, with no annualizing, deductions, floor
        /// or rounding. A gross of 2000 gives 61.40, and a negative gross gives a negative result.
        /// </summary>
        internal static decimal Pennsylvania(decimal grossPay)
        {
            decimal stateTax = 0;

            // 3.07 % FLAT TAX, ZERO DEDUCTIONS TO BE TAKEN FROM GROSS WAGES
            //Compute stateTax
            stateTax = grossPay * ((decimal)3.07 / (decimal)100);

            return stateTax;
        }

        /// <summary>
        /// Returns 0 when annual gross is 20000 or less. Otherwise it subtracts a status deduction,
        /// an allowance amount, a tiered amount for tables 2 and 3, and 500 per additional
        /// allowance, then applies a rate-less-constant ladder and divides without rounding. Worked
        /// example, code 1, table 0, one allowance, 26 periods of 1500: 39000 − 3500 − 2500 =
        /// 33000. The tax is 33000 × 0.14 − 2380 = 2240, about 86.15 per period.
        /// </summary>
        internal static decimal PuertoRico(decimal grossPay, int annualNumberPayPeriods, int maritalStatus, int numberStateAllowances, int numberAdditionalAllows, int tableNumber)
        {
            decimal stateTax = 0;
           
            decimal annualTaxableWages = grossPay * annualNumberPayPeriods;

            if (annualTaxableWages <= 20000)
                return 0;

            //Compute taxable wages
            switch (maritalStatus)
            {
                // Codes 1, 3 and 4 subtract 3500. Code 2 subtracts 3500 on tables 1 and 3 and 7000
                // otherwise. Code 5, and any code not listed, subtracts nothing.
                case 1:
                case 3:
                case 4:
                    annualTaxableWages -= 3500;
                    break;
                case 2:
                    if ((tableNumber == 1) || (tableNumber == 3))
                        annualTaxableWages -= 3500;
                    else
                        annualTaxableWages -= 7000;
                    break;
                case 5:
                    annualTaxableWages -= 0;
                    break;
            }

            // Code 2 on table 1 or 3 counts 1250 per allowance; every other combination counts
            // 2500.
            if ((maritalStatus == 2) && ((tableNumber == 1) || (tableNumber == 3)))
            {
                //Remove state allowance
                annualTaxableWages -= (numberStateAllowances * 1250);
            }
            else
                annualTaxableWages -= (numberStateAllowances * 2500);

            //Bonus (vacaciones) wages of single employees from $20,000
            //to $25,000 are deducted from the vacation bonuses withholding tax table
            if ((tableNumber == 2) || (tableNumber == 3))
            {
                // The tier is chosen on gross annual wages: 2000 off up to 24500, 1500 up to
                // 28500, 1000 up to 32500, 500 up to 36500 and nothing above.
                decimal tempBonusWages = grossPay * annualNumberPayPeriods;

                if (tempBonusWages <= 20000)
                    annualTaxableWages -= 2500;
                else
                    if (tempBonusWages <= 24500)
                    annualTaxableWages -= 2000;
                else
                    if (tempBonusWages <= 28500)
                    annualTaxableWages -= 1500;
                else
                    if (tempBonusWages <= 32500)
                    annualTaxableWages -= 1000;
                else
                    if (tempBonusWages <= 36500)
                    annualTaxableWages -= 500;
            }

            // 500 per additional allowance, applied on every table.
            annualTaxableWages -=(numberAdditionalAllows*500);

            //Compute tax from table
            if (annualTaxableWages <= 9000)
                stateTax = 0;
            else
                if (annualTaxableWages <= 25000)
                stateTax = ((annualTaxableWages) * (decimal).0700) - 630;
            else
                if (annualTaxableWages <= 41500)
                stateTax = ((annualTaxableWages) * (decimal).14) - 2380;
            else
                if (annualTaxableWages <= 61500)
                stateTax = ((annualTaxableWages) * (decimal).25) - 6945;
            else
                stateTax = ((annualTaxableWages) * (decimal).330) - 11865;

            // Each constant keeps the ladder continuous: at 25000, 25000 × 0.07 − 630 = 1120 and
            // 25000 × 0.14 − 2380 = 1120. Wages of 9000 or less pay nothing.
            if (stateTax > 0)
                stateTax /= annualNumberPayPeriods;
            else
                stateTax = 0;

            return stateTax;
        }

        /// <summary>
        /// Applies one three-rate ladder for every code, subtracting 1000 per allowance only when
        /// annual gross is 217350 or less; above that, allowances are ignored. Worked example, 52
        /// periods of 1500, two allowances: 78000 − 2000 = 76000. The tax is 2298.75 + 14700 ×
        /// 0.0475 = 2997, about 57.63 per period.
        /// </summary>
        internal static decimal RhodeIsland(decimal grossPay, int annualNumberPayPeriods, int maritalStatus, int numberStateAllowances)
        {
            decimal stateTax = 0;

            // 3.75% RATE UP TO $61,300
            // 4.75% RATE OVER $61,300
            // 5.99% RATE OVER $139,400
            // Compute the amount required to be taken out of gross wages.

            decimal annualTaxableWages = grossPay * annualNumberPayPeriods;


            if (annualTaxableWages <= 217350)
                annualTaxableWages -= (numberStateAllowances * 1000);


            // 2298.75 is 61300 × 3.75%, and 6008.50 adds 78100 × 4.75% to it.
            if (annualTaxableWages <= 61300)
                stateTax = (annualTaxableWages * (decimal).0375);
            else
                if (annualTaxableWages <= 139400)
                stateTax = (decimal)2298.75 + ((annualTaxableWages - 61300) * (decimal).0475);
            else
                stateTax = (decimal)6008.50 + ((annualTaxableWages - 139400) * (decimal).0599);

            // A negative tax from negative wages is floored at 0.
            stateTax /= annualNumberPayPeriods;
            if (stateTax < 0)
                stateTax = 0;

            return stateTax;
        }

        /// <summary>
        /// With at least one allowance, wages are reduced by 10% of annual gross capped at 2860, as
        /// well as by 2370 per allowance. A six-band ladder follows, and the per-period result is
        /// rounded. Worked example, 52 periods of 1000, one allowance: the deduction is 2860
        /// because 5200 exceeds the cap, and 52000 − 2370 − 2860 = 46770. The tax is 421.58 + 36070
        /// × 0.07 = 2946.48, about 56.66 per period before rounding.
        /// </summary>
        internal static decimal SouthCarolina(decimal grossPay, int annualNumberPayPeriods, int numberStateAllowances)
        {
            decimal stateTax = 0;

            decimal annualTaxableWages = grossPay * annualNumberPayPeriods;

            decimal annualTaxCreditAmount = 2860;

            decimal annualTaxCreditRate = (decimal)0.1;

            decimal taxCreditAmount = 0;

            //Compute taxCreditAmount
            if (numberStateAllowances > 0)
            {
                // Below the cap, the 10% figure is passed to PayrollTaxes.RoundNumber with 2; at
                // 20000 of gross it is 2000. With zero allowances this deduction does not apply.
                if (annualTaxableWages * annualTaxCreditRate > annualTaxCreditAmount)
                    taxCreditAmount = annualTaxCreditAmount;
                else
                    taxCreditAmount = PayrollTaxes.RoundNumber((annualTaxableWages * annualTaxCreditRate), 2);
            }

            //Compute taxableWages
            annualTaxableWages -= numberStateAllowances * 2370;
            annualTaxableWages -= taxCreditAmount;

            //Compute stateTax
            if (annualTaxableWages <= 2140)
                stateTax = annualTaxableWages * (decimal).017;
            else
                if (annualTaxableWages <= 4280)
                stateTax = (decimal)36.38 + ((annualTaxableWages - 2140) * (decimal).03);
            else
                if (annualTaxableWages <= 6420)
                stateTax = (decimal)100.58 + ((annualTaxableWages - 4280) * (decimal).04);
            else
                if (annualTaxableWages <= 8560)
                stateTax = (decimal)186.18 + ((annualTaxableWages - 6420) * (decimal).05);
            else
                if (annualTaxableWages <= 10700)
                stateTax = (decimal)293.18 + ((annualTaxableWages - 8560) * (decimal).06);
            else
                stateTax = (decimal)421.58 + ((annualTaxableWages - 10700) * (decimal).07);

            // The bases are cumulative (2140 × 1.7% = 36.38). Negative wages give a negative tax,
            // which becomes 0 here.
            if (stateTax > 0)
                stateTax = PayrollTaxes.RoundNumber(stateTax / annualNumberPayPeriods, 0);
            else
                stateTax = 0;

            return stateTax;
        }

        /// <summary>
        /// Charges 5% of annual wages less a credit of 125 per allowance plus 250, or 375 for code
        /// 2. The credit is reduced by 1.3% of wages above 12000, or 18000 for code 2, and cannot
        /// go below 0. Worked example, code 2, two allowances, 26 periods of 1000: 1300 − (250 +
        /// 375 − 8000 × 0.013) = 1300 − 521 = 779, about 29.96 per period, unrounded.
        /// </summary>
        internal static decimal Utah(decimal grossPay ,int annualNumberPayPeriods,
        int maritalStatus, int numberStateAllowances)
        {
            // Rate table
            // stateTax is 5% of wages less a tax credit, which is reduced
            // by 1.3% of the portion over $12000 or $18000
            decimal stateTax = 0;
           
            decimal grossPayTaxTemp = 0;
           
            decimal annualTaxableWages = grossPay * annualNumberPayPeriods;
            
            grossPayTaxTemp = annualTaxableWages * (decimal).05;
            
            decimal stateAllowance = numberStateAllowances * (decimal)125;
            
            decimal minimumTaxCredit = (decimal)0;
            // Only code 2 gets the married amounts; every other code, including unlisted ones,
            // gets the single amounts.
            minimumTaxCredit = maritalStatus == 2 ? (decimal)375 : (decimal)250;
            
            decimal overAmount = (annualTaxableWages - (maritalStatus == 2 ? 18000 : 12000));
            if (overAmount < 0)
                overAmount = 0;
            
            // At 52000 single, the 40000 over the threshold removes 520, more than a one-allowance
            // credit of 375. The credit is therefore 0 and the whole 2600 is charged.
            decimal overAmountMinusTax = overAmount * (decimal).013;
            
            decimal taxCreditTotal = stateAllowance + minimumTaxCredit - overAmountMinusTax;
            if (taxCreditTotal < 0)
                taxCreditTotal = 0;
            stateTax = grossPayTaxTemp - taxCreditTotal;
            {
                // The braces add no condition: the division and the sign check always run.
                stateTax /= annualNumberPayPeriods;
                if (stateTax < 0)
                    stateTax = 0;
            }
            return stateTax;
        }

        /// <summary>
        /// Subtracts 4050 per allowance, then applies a five-rate ladder from 3.55% to 8.95%. Codes
        /// 1, 3 and 4 are taxed above 2650 and codes 2 and 5 above 8000; other codes return 0.
        /// Worked example, code 1, 52 periods of 1000, one allowance: 52000 − 4050 = 47950. The tax
        /// is 1334.80 + 7700 × 0.068 = 1858.40, about 35.74 per period.
        /// </summary>
        internal static decimal Vermont(decimal grossPay, int annualNumberPayPeriods, int maritalStatus, int numberStateAllowances)
        {
            decimal stateTax = 0;

            // FACE VALUE OF EXEMPTION IS $ 4050.00

            decimal annualTaxableWages = grossPay * annualNumberPayPeriods;

            annualTaxableWages -= (numberStateAllowances * 4050);

            switch (maritalStatus)
            {
                case 1:
                case 3:
                case 4:// single persons
                    if (annualTaxableWages <= 2650)
                        stateTax = (decimal)0.0;
                    else
                    if (annualTaxableWages <= 40250)
                        stateTax = (annualTaxableWages - 2650) * (decimal).0355M;
                    else
                    if (annualTaxableWages <= 94200)
                        stateTax = (decimal)1334.80 + ((annualTaxableWages - 40250) * (decimal).068);
                    else
                    if (annualTaxableWages <= 193950)
                        stateTax = (decimal)5003.40 + ((annualTaxableWages - 94200) * (decimal).078);
                    else
                    if (annualTaxableWages <= 419000)
                        stateTax = (decimal)12783.90 + ((annualTaxableWages - 193950) * (decimal).088);
                    else
                        stateTax = (decimal)32588.30 + ((annualTaxableWages - 419000) * (decimal).0895);
                    break;
                case 2:
                case 5:// married
                    if (annualTaxableWages <= 8000)
                        stateTax = 0;
                    else
                        if (annualTaxableWages <= (decimal)70500)
                        stateTax = (annualTaxableWages - 8000) * (decimal).0355M;
                    else
                        if (annualTaxableWages <= (decimal)161750)
                        stateTax = (decimal)2218.75 + ((annualTaxableWages - (decimal)70500) * (decimal).068);
                    else
                        if (annualTaxableWages <= (decimal)242000)
                        stateTax = (decimal)8423.75 + ((annualTaxableWages - (decimal)161750) * (decimal).078);
                    else
                        if (annualTaxableWages <= (decimal)425350)
                        stateTax = (decimal)14683.25 + ((annualTaxableWages - (decimal)242000) * (decimal).088);
                    else
                        stateTax = (decimal)30818.05 + ((annualTaxableWages - (decimal)425350) * (decimal).0895);

                    break;
            }

            // There is no sign check, but both ladders return 0 for negative wages, so the
            // division cannot produce a negative result for a positive period count.
            stateTax /= annualNumberPayPeriods;

            return stateTax;
        }

        /// <summary>
        /// Subtracts 3000, then 930 per allowance and 800 per additional allowance, and applies a
        /// 2%/3%/5%/5.75% ladder. Worked example, 26 periods of 2000, two allowances: 52000 − 3000
        /// − 1860 = 47140. The tax is 720 + 30140 × 0.0575 = 2453.05, about 94.35 per period,
        /// unrounded.
        /// </summary>
        internal static decimal Virginia(decimal grossPay, int annualNumberPayPeriods, int numberStateAllowances, int numberAdditionalAllows)
        {
            decimal stateTax = 0;

            //    3. Start with your Federal Adjusted Gross Income.
            //    4. Subtract allowance for each exemption claimed times the exemptions 
            //       amount in effect for the applicable year.

            decimal annualTaxableWages = grossPay * annualNumberPayPeriods;

            //Subtract $3000.00 for standard deduction
            annualTaxableWages -= (decimal)3000;

            annualTaxableWages -= (numberStateAllowances * 930);
            annualTaxableWages -= (numberAdditionalAllows * 800);

            // The bases are 3000 × 2% = 60, then 60 + 2000 × 3% = 120, then 120 + 12000 × 5% =
            // 720.
            if (annualTaxableWages <= 3000)
                stateTax = annualTaxableWages * (decimal).02;
            else
                if (annualTaxableWages <= 5000)
                stateTax = (decimal)60.00 + ((annualTaxableWages - (decimal)3000) * (decimal).03);
            else
                if (annualTaxableWages <= 17000)
                stateTax = (decimal)120.00 + ((annualTaxableWages - (decimal)5000) * (decimal).05);
            else
                stateTax = (decimal)720 + ((annualTaxableWages - (decimal)17000) * (decimal).0575);

            if (stateTax > 0)
                stateTax /= annualNumberPayPeriods;
            else
                stateTax = 0;

            return stateTax;
        }

        /// <summary>
        /// Subtracts 2000 per allowance, then applies a five-rate ladder from 3% to 6.5% with
        /// per-period rounding. Codes 1, 3 and 4 use edges from 10000 to 60000, codes 2 and 5 edges
        /// from 6000 to 36000, and other codes return 0. Worked example, code 1, 52 periods of
        /// 1000, one allowance: 52000 − 2000 = 50000. The tax is 1575 + 10000 × 0.06 = 2175, about
        /// 41.83 per period before rounding.
        /// </summary>
        internal static decimal WestVirginia(decimal grossPay, int annualNumberPayPeriods, int maritalStatus, int numberStateAllowances)
        {
            decimal stateTax = 0;

            // FACE VALUE OF EXEMPTION IS $ 2,000.00

            // "exemptions subtracted .. [of] $2,000 for each exemption
            // allowance"

            decimal annualTaxableWages = grossPay * annualNumberPayPeriods;

            annualTaxableWages -= (numberStateAllowances * 2000);

            switch (maritalStatus)
            {
                case 1:
                case 3:
                case 4:// single persons
                    // There is no zero band, so negative wages give a negative 3% tax, which the
                    // final check turns into 0.
                    if (annualTaxableWages <= 10000)
                        stateTax = (annualTaxableWages * (decimal).03);
                    else
                        if (annualTaxableWages <= 25000)
                        stateTax = (decimal)300 + ((annualTaxableWages - 10000) * (decimal).04);
                    else
                        if (annualTaxableWages <= 40000)
                        stateTax = (decimal)900 + ((annualTaxableWages - 25000) * (decimal).045);
                    else
                        if (annualTaxableWages <= 60000)
                        stateTax = (decimal)1575 + ((annualTaxableWages - 40000) * (decimal).06);
                    else
                        stateTax = (decimal)2775 + ((annualTaxableWages - 60000) * (decimal).065);
                    break;
                case 2:
                case 5:// married
                    if (annualTaxableWages <= 6000)
                        stateTax = (annualTaxableWages * (decimal).03);
                    else
                        if (annualTaxableWages <= 15000)
                        stateTax = (decimal)180 + ((annualTaxableWages - 6000) * (decimal).04);
                    else
                        if (annualTaxableWages <= 24000)
                        stateTax = (decimal)540 + ((annualTaxableWages - 15000) * (decimal).045);
                    else
                        if (annualTaxableWages <= 36000)
                        stateTax = (decimal)945 + ((annualTaxableWages - 24000) * (decimal).06);
                    else
                        stateTax = (decimal)1665 + ((annualTaxableWages - 36000) * (decimal).065);
                    break;
            }

            if (stateTax > 0)
                stateTax = PayrollTaxes.RoundNumber(stateTax / annualNumberPayPeriods, 0);
            else
                stateTax = 0;

            return stateTax;
        }

        /// <summary>
        /// Uses the code 2 ladder for code 2 and the single ladder for every other code, on
        /// unreduced annual wages. Allowances act only as a 22 credit on the tax. Worked example,
        /// code 1, 52 periods of 1000, two allowances: the tax is 1073.55 + 25773 × 0.070224 ≈
        /// 2883.43; less 44 gives 2839.43, about 54.60 per period, unrounded.
        /// </summary>
        internal static decimal Wisconsin(decimal grossPay, int annualNumberPayPeriods, int maritalStatus, int numberStateAllowances)
        {
            decimal stateTax = 0;

            decimal annualTaxableWages = grossPay * annualNumberPayPeriods;

            if (maritalStatus == 2)
            {
                // The edges mix inclusive (<=) and exclusive (<) tests. An amount exactly on
                // 21400, 28308 or 240190 falls into the higher band, while 18780 and 60750 stay in
                // the lower one.
                if (annualTaxableWages <= 7870)
                    stateTax = (decimal)0;
                else
                    if (annualTaxableWages <= 18780)
                    stateTax = (decimal)(0.04M) * (annualTaxableWages - 7870);
                else
                    if (annualTaxableWages < 21400)
                    stateTax = (decimal)(436.40M + (0.0584M) * (annualTaxableWages - 18780));
                else
                    if (annualTaxableWages < 28308)
                    stateTax = (decimal)(589.41M + (0.07008M) * (annualTaxableWages - 21400));
                else
                    if (annualTaxableWages <= 60750)
                    stateTax = (decimal)(1073.52M + (0.07524M) * (annualTaxableWages - 28308));
                else
                    if (annualTaxableWages < 240190)
                    stateTax = (decimal)(3514.46M + (0.0627M) * (annualTaxableWages - 60750));
                else
                    stateTax = (decimal)(14765.35M + (0.0765M) * (annualTaxableWages - 240190));
            }
            else
            {
                if (annualTaxableWages <= 5730)
                    stateTax = (decimal)0;
                else
                    if (annualTaxableWages <= 15200)
                    stateTax = (decimal)(0.04M) * (annualTaxableWages - 5730);
                else
                    if (annualTaxableWages < 16486)
                    stateTax = (decimal)(378.80M + (0.0448M) * (annualTaxableWages - 15200));
                else
                    if (annualTaxableWages < 26227)
                    stateTax = (decimal)(436.41M + (0.065408M) * (annualTaxableWages - 16486));
                else
                    if (annualTaxableWages <= 62950)
                    stateTax = (decimal)(1073.55M + (0.070224M) * (annualTaxableWages - 26227));
                else
                    if (annualTaxableWages < 240190)
                    stateTax = (decimal)(3652.39M + (0.0627M) * (annualTaxableWages - 62950));
                else
                    stateTax = (decimal)(14765.34M + (0.0765M) * (annualTaxableWages - 240190));
            }

            //Subtract 22 x number state allowances
            stateTax = stateTax - (numberStateAllowances * 22);

            if (stateTax > 0)
                stateTax /= annualNumberPayPeriods;
            else
                stateTax = 0;

            return stateTax;
        }

        /// <summary>
        /// For residents, takes NewYork's per-period result for the same inputs and keeps 16.75% of
        /// it. For non-residents, charges 0.5% of annual gross minus a deduction that shrinks as
        /// gross rises, charges nothing below 4000, and divides over the periods. Both paths are
        /// passed to PayrollTaxes.RoundNumber with 2.
        /// </summary>
        internal static decimal YonkersCity(bool isResident ,decimal grossPay, int annualNumberPayPeriods, int maritalStatus, int numberStateAllowances)
        {
            decimal stateTax = 0;

            //
            // Compute Yonkers City Income Tax
            // using the same function as NY State tax
            // for Yonkers residents
            //

            //START OF RESIDENT TAX COMPUTATION

            if (isResident)
            {
                // Resident example: NewYork's 79.825 per period for 52 periods of 1500 becomes
                // about 13.37.
                stateTax = NewYork(grossPay, annualNumberPayPeriods, maritalStatus, numberStateAllowances);
                stateTax *= (decimal).1675;
            }

            //
            // BEGINNING OF CALCULATIONS FOR YONKERS NON-RESIDENT TAX
            //
                if (isResident == false)
                {
                    decimal grossPayPerYear = grossPay * annualNumberPayPeriods;

                    decimal minReturn = 0;
                    // Non-resident deduction: 3000 up to 10000 of gross, 2000 up to 20000, 1000 up
                    // to 30000 and none above. Example: 52 periods of 500 give 26000; less 1000
                    // leaves 25000, a tax of 125, about 2.40 per period.
                    if (grossPayPerYear >= 4000)
                    {
                        if (grossPayPerYear <= 10000)
                            minReturn = 3000;
                        else
                        {
                            if (grossPayPerYear <= 20000)
                                minReturn = 2000;
                            else
                            {
                                if (grossPayPerYear <= 30000)
                                    minReturn = 1000;
                                else
                                    minReturn = 0;
                            }
                        }
                        stateTax = (grossPayPerYear - minReturn) * ((decimal)5 / 1000);
                    }
                    else
                    {
                        stateTax = 0;
                    }
                    // The division runs on both sides of the 4000 test, and a zero tax stays zero.
                    stateTax /= annualNumberPayPeriods;
                }

            //
            //END OF YONKERS CALCULATIONS
            //
            return PayrollTaxes.RoundNumber(stateTax,2);
        }



        #endregion
    }
}
