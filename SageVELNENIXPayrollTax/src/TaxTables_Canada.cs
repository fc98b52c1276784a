/*
 * Computes the income tax to withhold from one Canadian pay, federal and provincial or
 * territorial, using static yearly tables of bracket thresholds, rates, bracket constants and
 * claim-code amounts. Each of the two internal entry points turns the pay into annual taxable
 * income and builds CPP/QPP, EI and PPIP credit bases from maximums held by a PayrollTaxes_Canada
 * instance. It then works out annual basic federal tax and adjusts it, and works out provincial
 * tax with its surtax, extra tax and reductions. The regular-pay path divides the annual results
 * by the number of pay periods. The bonus path runs the annual calculation with and without the
 * current bonus and withholds the difference. The two-letter province code picks the tables, and
 * "QC" follows its own formulas throughout.
 */
using System;
using System.Collections.Generic;


namespace Sage.VELNENIX.PayrollTax
{
    /// <summary>
    /// Holds nothing but static tables and static methods. The constructor sets nothing, and
    /// callers use the internal static entry points without an instance. Parallel lists in the
    /// region below are read by the same index, so each thresholds list, its rates list and its
    /// constants list must stay the same length.
    /// </summary>
    internal class TaxTables_Canada
    {
        /// <summary>
        /// Federal, Alberta, British Columbia, Manitoba, New Brunswick, Newfoundland & Labrador, 
        /// Northwest Territories, Nova Scotia, Nunavut, Ontario, Prince Edward Island, Quebec, 
        /// Saskatchewan, Yukon Territories
        /// </summary>
        public TaxTables_Canada()
        {
        }

        #region Each variable below must be modified each year to reflect current tax tables.

        /// <summary>
        /// Federal Rules
        /// </summary>
        const int Federal_CEC = 1178;
        /// <summary>
        /// The bracket lookups take the first threshold that is greater than or equal to the
        /// income, so income exactly on a threshold stays in the lower bracket. The int.MaxValue
        /// entry closes the last bracket so that any income up to that value finds a match. For
        /// example, 60000 falls at index 1, which gives rate 0.205 and constant 2525.
        /// </summary>
        static List<int> Federal_BracketThresholds = new List<int>() { 45916, 91831, 142353, 202800, int.MaxValue };
        /// <summary>
        /// Besides picking a bracket rate, element 0 (0.15) is the rate applied to every federal
        /// credit base: claim amount, CPP/EI/PPIP bases, the employment amount, and the flat bonus
        /// rate used for small incomes.
        /// </summary>
        static List<decimal> Federal_BracketRates = new List<decimal>() { 0.15m, 0.205m, 0.26m, 0.29m, 0.33m };
        /// <summary>
        /// The federally registered labour-sponsored fund credit is min(rate × amount, cap). With a
        /// rate and a cap of zero, this part adds nothing to the federal credit whatever amount is
        /// passed in.
        /// </summary>
        static readonly decimal FederallyRegistered_LcfRate = 0.0m;
        const int FederallyRegistered_LcfAmount = 0;
        /// <summary>
        /// The provincially registered fund credit is 15% capped at 750. A 6000 purchase gives 900,
        /// so the cap of 750 applies.
        /// </summary>
        static readonly decimal ProvinciallyRegistered_LcfRate = 0.15m;
        const int ProvinciallyRegistered_LcfAmount = 750;
        /// <summary>
        /// Applies only when IsCanadianProvince rejects the code. Basic federal tax is then raised
        /// by 48%, so a T3 of 5000 becomes 7400 before the fund credit is taken off.
        /// </summary>
        static readonly decimal OutsideCanada_SurtaxRate = 0.48m;

        /// <summary>
        /// Alberta Rules
        /// </summary>
        static List<int> Alberta_BracketThresholds = new List<int>() { 126625, 151950, 202600, 303900, int.MaxValue };
        /// <summary>
        /// Alberta rates line up with Alberta_BracketThresholds and Alberta_BracketKPs by index.
        /// Rate 0 is also the rate for Alberta's claim-amount and CPP/EI credits.
        /// </summary>
        static List<decimal> Alberta_BracketRates = new List<decimal>() { 0.10m, 0.12m, 0.13m, 0.14m, 0.15m };

        /// <summary>
        /// British Columbia Rules
        /// </summary>
        static List<int> BritishColumbia_BracketThresholds = new List<int>() { 38898, 77797, 89320, 108460, int.MaxValue };
        /// <summary>
        /// Index 0 (0.0506) is also the rate for the BC claim-amount and CPP/EI credits.
        /// </summary>
        static List<decimal> BritishColumbia_BracketRates = new List<decimal>() { 0.0506m, 0.077m, 0.105m, 0.1229m, 0.147m };
        /// <summary>
        /// The provincial fund credit for BC is min(15% × combined fund purchases, 2000).
        /// </summary>
        static readonly decimal BritishColumbia_LcpRate = 0.15m;
        const int BritishColumbia_LcpAmount = 2000;
        /// <summary>
        /// This is the full BC tax reduction. It applies in full at or below the first S threshold,
        /// shrinks by 3.56% of income above it, and reaches zero near the second threshold:
        /// (32220.91 − 19749) × 0.0356 ≈ 444.
        /// </summary>
        const int BritishColumbia_S = 444;
        /// <summary>
        /// These are compared against taxable income plus the prescribed zone deduction, not
        /// against taxable income alone.
        /// </summary>
        static List<decimal> BritishColumbia_S_BracketThresholds = new List<decimal>() { 19749m, 32220.91m };
        /// <summary>
        /// S_Provincial_Tax_Reduction reads index 1 and divides it by 100, so 3.56 acts as a 3.56%
        /// phase-out rate.
        /// </summary>
        static List<decimal> BritishColumbia_S_BracketRates = new List<decimal>() { 0m, 3.56m };

        /// <summary>
        /// Manitoba Rules
        /// </summary>
        static List<int> Manitoba_BracketThresholds = new List<int>() { 31465, 68005, int.MaxValue };
        /// <summary>
        /// Manitoba has three brackets, so Manitoba_BracketKPs also has exactly three entries.
        /// </summary>
        static List<decimal> Manitoba_BracketRates = new List<decimal>() { 0.108m, 0.1275m, 0.174m };
        /// <summary>
        /// The Manitoba fund credit is min(15% × combined purchases, 1800).
        /// </summary>
        static readonly decimal Manitoba_LcpRate = 0.15m;
        const int Manitoba_LcpAmount = 1800;

        /// <summary>
        /// New Brunswick Rule
        /// </summary>
        static List<int> NewBrunswick_BracketThresholds = new List<int>() { 41059, 82119, 133507, 152100, int.MaxValue };
        /// <summary>
        /// New Brunswick rate index 0 also drives its claim-amount and CPP/EI credits.
        /// </summary>
        static List<decimal> NewBrunswick_BracketRates = new List<decimal>() { 0.0968m, 0.1482m, 0.1652m, 0.1784m, 0.203m };
        /// <summary>
        /// The 20% rate is paired with the cap that LCP_Provincial_Labour_Sponsored_Funds_Credit
        /// selects for "NB".
        /// </summary>
        static readonly decimal NewBrunswick_LcpRate = 0.20m;
        const int NewBrunswick_LcpAmount = 2000;

        /// <summary>
        /// Newfoundland and Labrador Rules
        /// </summary>
        static List<int> NewfoundlandLabrador_BracketThresholds = new List<int>() { 35851, 71701, 128010, 179214, int.MaxValue };
        /// <summary>
        /// Newfoundland and Labrador rates. The extra tax for this province is computed separately
        /// in V2_Extra_Tax from taxable income.
        /// </summary>
        static List<decimal> NewfoundlandLabrador_BracketRates = new List<decimal>() { 0.087m, 0.145m, 0.158m, 0.173m, 0.183m };
        static readonly decimal NewfoundlandLabrador_LcpRate = 0.20m;
        const int NewfoundlandLabrador_LcpAmount = 2000;

        /// <summary>
        /// Northwest Territories Rule
        /// </summary>
        static List<int> NorthwestTerritories_BracketThresholds = new List<int>() { 41585, 83172, 135219, int.MaxValue };
        /// <summary>
        /// The Northwest Territories have four brackets, matching the four Northwest Territories KP
        /// entries.
        /// </summary>
        static List<decimal> NorthwestTerritories_BracketRates = new List<decimal>() { 0.059m, 0.086m, 0.122m, 0.1405m };

        /// <summary>
        /// Nova Scotia Rules
        /// </summary>
        static List<int> NovaScotia_BracketThresholds = new List<int>() { 29590, 59180, 93000, 150000, int.MaxValue };
        /// <summary>
        /// Nova Scotia rates. Index 0 (0.0879) is also the claim-amount credit rate.
        /// </summary>
        static List<decimal> NovaScotia_BracketRates = new List<decimal>() { 0.0879m, 0.1495m, 0.1667m, 0.175m, 0.21m };
        static readonly decimal NovaScotia_LcpRate = 0.20m;
        const int NovaScotia_LcpAmount = 2000;

        /// <summary>
        /// Nunavut Rule
        /// </summary>
        static List<int> Nunavut_BracketThresholds = new List<int>() { 43780, 87560, 142353, int.MaxValue };
        /// <summary>
        /// Nunavut has four brackets, matching its four KP entries.
        /// </summary>
        static List<decimal> Nunavut_BracketRates = new List<decimal>() { 0.04m, 0.07m, 0.09m, 0.115m };

        /// <summary>
        /// Ontario Rules
        /// </summary>
        static List<int> Ontario_BracketThresholds = new List<int>() { 42201, 84404, 150000, 220000, int.MaxValue };
        /// <summary>
        /// Ontario rates. Ontario is the only province that gets the surtax, the extra tax and the
        /// dependent-based reduction here.
        /// </summary>
        static List<decimal> Ontario_BracketRates = new List<decimal>() { 0.0505m, 0.0915m, 0.1116m, 0.1216m, 0.1316m };
        /// <summary>
        /// Ontario reduction base. The reduction ceiling is 2 × (235 + 434 × disabled dependents),
        /// so 470 with none and 1338 with one.
        /// </summary>
        const int Ontario_S = 235;
        const int Ontario_YAllowance = 434;
        /// <summary>
        /// Surtax tiers on basic Ontario tax, not on income. Tax above 4556 adds 20% and tax above
        /// 5831 adds a further 36%. For 7000: 0.2 × 2444 + 0.36 × 1169 = 488.80 + 420.84 = 909.64.
        /// </summary>
        static List<int> Ontario_V1Brackets = new List<int>() { 4556, 5831, int.MaxValue };
        /// <summary>
        /// Rate index 0 is never applied, because V1_Provincial_Surtax only adds for i &gt; 0. The
        /// first entry marks the tax-free band.
        /// </summary>
        static List<decimal> Ontario_V1Rates = new List<decimal>() { 0.0m, 0.2m, 0.36m };

        /// <summary>
        /// Prince Edward Island Rules
        /// </summary>
        static List<int> PrinceEdwardIsland_BracketThresholds = new List<int>() { 31984, 63969, int.MaxValue };
        static List<decimal> PrinceEdwardIsland_BracketRates = new List<decimal>() { 0.098m, 0.138m, 0.167m };
        /// <summary>
        /// Prince Edward Island surtax is 10% of basic provincial tax above 12500. For example,
        /// 13000 adds 50.
        /// </summary>
        static List<int> PrinceEdwardIsland_V1Brackets = new List<int>() { 12500, int.MaxValue };
        static List<decimal> PrinceEdwardIsland_V1Rates = new List<decimal>() { 0.0m, 0.1m };

        /// <summary>
        ///Quebec Rules
        /// </summary>
        static List<int> Quebec_BracketThresholds = new List<int>() { 42705, 85405, 103915, int.MaxValue };
        /// <summary>
        /// Quebec brackets are used for the rate and constant lookups, but the Quebec provincial
        /// tax skips the claim-code and CPP/EI credit tables.
        /// </summary>
        static List<decimal> Quebec_BracketRates = new List<decimal>() { 0.16m, 0.20m, 0.24m, 0.2575m };
        /// <summary>
        /// Quebec abatement. Federal tax for "QC" is lowered by 16.5% of basic federal tax, rounded
        /// to cents, after the fund credit is taken off.
        /// </summary>
        static readonly decimal Quebec_FederalAbatementRate = 0.165m;
        /// <summary>
        /// Multiplies the Quebec personal credit amount after it has been rounded to a multiple of
        /// 5. An amount of 15000 gives a credit of 3000.
        /// </summary>
        static readonly decimal Quebec_PersonalTaxCreditFactor = 0.20m;
        /// <summary>
        /// Six percent of gross pay per period, limited to 1140 a year. The same 0.06 and 1140
        /// values appear as literals where Quebec taxable income is recalculated.
        /// </summary>
        static readonly decimal Quebec_EmploymentIncomeDeductionFactor = 0.06m;
        static readonly decimal Quebec_EmploymentIncomeDeductionLimit = 1140m;
        /// <summary>
        /// The FTQ purchase credit is 15% of the annualised per-pay purchase. It is granted only
        /// while the year's combined FTQ and Fondaction purchases stay below the 5000 limit.
        /// </summary>
        static readonly decimal Quebec_FtqCreditRate = 0.15m;
        static readonly decimal Quebec_FondactionCreditRate = 0.20m;
        static readonly decimal Quebec_FtqAndFondactionCreditLimit = 5000m;

        /// <summary>
        ///Saskatchewan Rule
        /// </summary>
        static List<int> Saskatchewan_BracketThresholds = new List<int>() { 45225, 129214, int.MaxValue };
        /// <summary>
        /// Saskatchewan has three brackets, matching its three KP entries.
        /// </summary>
        static List<decimal> Saskatchewan_BracketRates = new List<decimal>() { 0.105m, 0.125m, 0.145m };
        /// <summary>
        /// The Saskatchewan fund credit is min(20% × combined purchases, 1000). A 3000 purchase
        /// gives 600.
        /// </summary>
        static readonly decimal Saskatchewan_LcpRate = 0.20m;
        const int Saskatchewan_LcpAmount = 1000;

        /// <summary>
        /// Yukon Territory Rules
        /// </summary>
        static List<int> Yukon_BracketThresholds = new List<int>() { 45916, 91831, 142353, 500000, int.MaxValue };
        /// <summary>
        /// Yukon rates. Index 0 (0.064) also drives the Yukon employment credit.
        /// </summary>
        static List<decimal> Yukon_BracketRates = new List<decimal>() { 0.064m, 0.09m, 0.109m, 0.128m, 0.15m };
        /// <summary>
        /// Yukon employment credit cap. The credit is 0.064 × min(income, 1178), at most 75.392,
        /// and it is not rounded in K4P.
        /// </summary>
        const int Yukon_CEC = 1178;
        /// <summary>
        /// The Yukon fund credit is min(25% × combined purchases, 1250).
        /// </summary>
        static readonly decimal Yukon_LcpRate = 0.25m;
        const int Yukon_LcpAmount = 1250;

        /// <summary>
        /// TCs & TCPs
        /// </summary>
        static List<decimal> Federal_ClaimCode_TCs = new List<decimal>() { 0m, 11635m, 12746.50m, 14969.50m, 17192.50m, 19415.50m, 21638.50m, 23861.50m, 26084.50m, 28307.50m, 30530.50m };
        /// <summary>
        /// Provincial claim amounts by claim code. Alberta code 1 gives 0.10 × 18690 = 1869.
        /// Provincial code 0 is excluded by K1P's &gt; 0 test, so index 0 is never read.
        /// </summary>
        static List<decimal> Alberta_ClaimCode_TCPs = new List<decimal>() { 0, 18690, 20057, 22791, 25525, 28259, 30993, 33727, 36461, 39195, 41929 };
        static List<decimal> BritishColumbia_ClaimCode_TCPs = new List<decimal>() { 0m, 10208m, 11356.50m, 13653.50m, 15950.50m, 18247.50m, 20544.50m, 22841.50m, 25138.50m, 27435.50m, 29732.50m };
        static List<decimal> Manitoba_ClaimCode_TCPs = new List<decimal>() { 0m, 9271m, 10117.50m, 11810.50m, 13503.50m, 15196.50m, 16889.50m, 18582.50m, 20275.50m, 21968.50m, 23661.50m };
        static List<decimal> NewBrunswick_ClaimCode_TCPs = new List<decimal>() { 0m, 9895m, 10992.50m, 13187.50m, 15382.50m, 17577.50m, 19772.50m, 21967.50m, 24162.50m, 26357.50m, 28552.50m };
        static List<decimal> NewfoundlandLabrador_ClaimCode_TCPs = new List<decimal>() { 0m, 8978m, 9947.50m, 11886.50m, 13825.50m, 15764.50m, 17703.50m, 19642.50m, 21581.50m, 23520.50m, 25459.50m };
        static List<decimal> NorthwestTerritories_ClaimCode_TCPs = new List<decimal>() { 0m, 14278m, 15505.50m, 17960.50m, 20415.50m, 22870.50m, 25325.50m, 27780.50m, 30235.50m, 32690.50m, 35145.50m };
        static List<decimal> NovaScotia_ClaimCode_TCPs = new List<decimal>() { 0m, 8481m, 9281m, 10881m, 12481m, 14081m, 15681m, 17281m, 18881m, 20481m, 22081m };
        static List<decimal> Nunavut_ClaimCode_TCPs = new List<decimal>() { 0m, 13128m, 14375m, 16869m, 19363m, 21857m, 24351m, 26845m, 29339m, 31833m, 34327m };
        static List<decimal> Ontario_ClaimCode_TCPs = new List<decimal>() { 0m, 10171m, 11266.50m, 13457.50m, 15648.50m, 17839.50m, 20030.50m, 22221.50m, 24412.50m, 26603.50m, 28794.50m };
        static List<decimal> PrinceEdwardIsland_ClaimCode_TCPs = new List<decimal>() { 0m, 8320m, 9120m, 10720m, 12320m, 13920m, 15520m, 17120m, 18720m, 20320m, 21920m };
        static List<decimal> Saskatchewan_ClaimCode_TCPs = new List<decimal>() { 0m, 16065m, 17098.50m, 19165.50m, 21232.50m, 23299.50m, 25366.50m, 27433.50m, 29500.50m, 31567.50m, 33634.50m };
        /// <summary>
        /// The Yukon list holds the same values as the federal list, but it is multiplied by the
        /// Yukon lowest rate instead of 0.15.
        /// </summary>
        static List<decimal> Yukon_ClaimCode_TCPs = new List<decimal>() { 0m, 11635m, 12746.50m, 14969.50m, 17192.50m, 19415.50m, 21638.50m, 23861.50m, 26084.50m, 28307.50m, 30530.50m };

        /// <summary>
        /// Ks and KPs
        /// </summary>
        static List<int> Federal_BracketKs = new List<int>() { 0, 2525, 7576, 11847, 19959 };
        /// <summary>
        /// Provincial constants follow the same rule as the federal ones.
        /// KP_Provincial_Rate_Adjustment reads them by the index of the province's matched
        /// threshold.
        /// </summary>
        static List<int> Alberta_BracketKPs = new List<int>() { 0, 2533, 4052, 6078, 9117 };
        static List<int> BritishColumbia_BracketKPs = new List<int>() { 0, 1027, 3205, 4804, 7418 };
        static List<int> Manitoba_BracketKPs = new List<int>() { 0, 614, 3776 };
        static List<int> NewBrunswick_BracketKPs = new List<int>() { 0, 2110, 3506, 5269, 9010 };
        static List<int> NewfoundlandLabrador_BracketKPs = new List<int>() { 0, 2079, 3011, 4932, 6724 };
        static List<int> NorthwestTerritories_BracketKPs = new List<int>() { 0, 1123, 4117, 6619 };
        static List<int> NovaScotia_BracketKPs = new List<int>() { 0, 1823, 2841, 3613, 8863 };
        static List<int> Nunavut_BracketKPs = new List<int>() { 0, 1313, 3065, 6623 };
        static List<int> Ontario_BracketKPs = new List<int>() { 0, 1730, 3427, 4927, 7127 };
        static List<int> PrinceEdwardIsland_BracketKPs = new List<int>() { 0, 1279, 3134 };
        static List<int> Quebec_BracketKPs = new List<int>() { 0, 1708, 5124, 6942}; // Quebec's personal tax methodology is different than other provinces and territories.
        static List<int> Saskatchewan_BracketKPs = new List<int>() { 0, 905, 3489 };
        static List<int> Yukon_BracketKPs = new List<int>() { 0, 1194, 2939, 5643, 16643 };
        #endregion

        /// <summary>
        /// Entry point for a regular pay. It builds annual taxable income, returns only the
        /// additional federal tax when that income is negative, and otherwise computes annual
        /// federal and provincial tax. It divides each by the pay periods and adds the per-pay
        /// extra amounts. The federal values F, F1, F2, U1 and HD are used for the federal figure.
        /// Quebec then replaces income with its own definition before the provincial figure.
        /// P_AnnualNumberPayPeriods must be non-zero, because it divides.
        /// </summary>
        internal static void CalculateFederalAndProvincialIncomeTaxes(
            int P_AnnualNumberPayPeriods,
            decimal I_GrossPay, 
            decimal F_PensionPlanContributions, 
            decimal F1_OtherDeductions,
            decimal F2_AlimonyPayments,
            decimal U1_UnionDues,
            decimal HD_PrescribedZoneDeduction,
            decimal LCF_LabourSponsoredFunds_FederallyRegistered,
            decimal LCF_LabourSponsoredFunds_ProvinciallyRegistered,
            decimal L_AdditionalTax, 
            decimal C_CanadaPensionPlanContribution, 
            decimal EI_EmploymentInsurancePremium,
            decimal K2Q3_ProvincialParentalInsurancePlanPremium,
            decimal K3_OtherFederalTaxCredits, 
            decimal K3P_OtherProvincialTaxCredits, 
            int td1_FederalClaimCode, 
            int td1_ProvincialClaimCode, 
            int disabledDependents, 
            decimal E_Quebec_PersonalTaxCredits,
            decimal F_Quebec_CIPPurchase,
            decimal J_Quebec_SpecialDeductions,
            decimal K1_Quebec_SpecialCredits, 
            decimal Q_Quebec_FTQPurchase, 
            decimal Q1_Quebec_FondactionPurchase, 
            decimal L_Quebec_AdditionalTax, 
            decimal cppWages,
            decimal eiWages,
            decimal ytdCPPWages,
            decimal ytdEIWages,
            decimal ytdPPIPPremiums,
            decimal ytdQuebecFtqPurchases,
            decimal ytdQuebecFondactionPurchases,  
            decimal employeePPIPMaxDolllars, 
            string province,
            out decimal federalTax, 
            out decimal provincialTax)
        {
            // The credit bases start at zero. The PPIP base is filled only for "QC", and K2 reads
            // it only for "QC".
            decimal cppTaxCreditBase = 0m;
            decimal eiTaxCreditBase = 0m;
            decimal ppipTaxCreditBase = 0m;
            
            // Both out values are assigned before any early return, as C# requires. They stay at
            // zero unless a later branch changes them.
            federalTax = 0m;
            provincialTax = 0m;

            // L_AdditionalTax is passed along, but the annual figure is P × (gross − pension −
            // alimony − union dues) − zone deduction − other deductions, rounded to cents.
            decimal A_AnnualTaxableIncome = A_Annual_Taxable_Income(P_AnnualNumberPayPeriods, I_GrossPay, F_PensionPlanContributions, F1_OtherDeductions, F2_AlimonyPayments, U1_UnionDues, HD_PrescribedZoneDeduction, L_AdditionalTax);

            // Strictly negative income only. Zero income goes on through the full calculation.
            // Provincial tax and the Quebec extra amount are not added on this path.
            if (A_AnnualTaxableIncome < 0)
            {
                federalTax = L_AdditionalTax;
                return;
            }
            // A fresh instance supplies the year's maximum insurable wages and maximum
            // contribution dollars used to cap the credit bases.
            PayrollTaxes_Canada CRAValues = new PayrollTaxes_Canada();
            // Quebec uses QPP and Quebec EI maximums, and adds a PPIP base capped by the
            // instance's PPIP maximum. The caller's employee PPIP maximum is used only as the
            // year-to-date trigger.
            if (province == "QC")
            {
                cppTaxCreditBase = CalculateBaseAmountForFederalTaxCreditsByWage(P_AnnualNumberPayPeriods, cppWages, ytdCPPWages, CRAValues.EmployeeQPPMaxWage, C_CanadaPensionPlanContribution, CRAValues.EmployeeQPPMaxDollars, false);
                eiTaxCreditBase = CalculateBaseAmountForFederalTaxCreditsByWage(P_AnnualNumberPayPeriods, eiWages, ytdEIWages, CRAValues.EmployeeQuebecEIMaxWage, EI_EmploymentInsurancePremium, CRAValues.EmployeeQuebecEIMaxDollars, false);
                ppipTaxCreditBase = CalculateBaseAmountForFederalTaxCreditsByDollars(P_AnnualNumberPayPeriods, K2Q3_ProvincialParentalInsurancePlanPremium, ytdPPIPPremiums, employeePPIPMaxDolllars, CRAValues.EmployeePPIPMaxDollars);
            }
            else
            {
                // Outside Quebec, only CPP and EI bases are built. The bonus flag is false, so
                // each base is the per-pay contribution multiplied by the number of pay periods.
                cppTaxCreditBase = CalculateBaseAmountForFederalTaxCreditsByWage(P_AnnualNumberPayPeriods, cppWages, ytdCPPWages, CRAValues.EmployeeCPPMaxWage, C_CanadaPensionPlanContribution, CRAValues.EmployeeCPPMaxDollars, false);
                eiTaxCreditBase = CalculateBaseAmountForFederalTaxCreditsByWage(P_AnnualNumberPayPeriods, eiWages, ytdEIWages, CRAValues.EmployeeEIMaxWage, EI_EmploymentInsurancePremium, CRAValues.EmployeeEIMaxDollars, false);
            }
            CRAValues = null; // Free the memory for the new object.

            // Annual basic federal tax comes first. The fund credit, and then the Quebec abatement
            // or the outside-Canada surtax, are applied after it.
            decimal T3_AnnualBasicFederalTax = T3_Annual_Basic_Federal_Tax(A_AnnualTaxableIncome, C_CanadaPensionPlanContribution, EI_EmploymentInsurancePremium, K3_OtherFederalTaxCredits, P_AnnualNumberPayPeriods, td1_FederalClaimCode, cppTaxCreditBase, eiTaxCreditBase, ppipTaxCreditBase, province);
            decimal T1_AnnualFederalTaxDeduction = T1_Annual_Federal_Tax_Deduction(T3_AnnualBasicFederalTax, LCF_LabourSponsoredFunds_FederallyRegistered, LCF_LabourSponsoredFunds_ProvinciallyRegistered, province);
            // Zero or negative annual tax withholds nothing. Otherwise the result is spread
            // evenly: 6000 over 26 periods is 230.769…, rounded to 230.77.
            if (T1_AnnualFederalTaxDeduction > 0)
            {
                federalTax = RoundNumber(T1_AnnualFederalTaxDeduction / P_AnnualNumberPayPeriods, 2);
            }
            else
            {
                federalTax = 0.0m;
            }
            // The per-pay extra federal amount is added after rounding, so it is never divided by
            // the pay periods.
            federalTax = federalTax + L_AdditionalTax;

            // Codes that are not accepted as a province leave provincialTax at zero. Their extra
            // federal burden comes only from the surtax in T1.
            if (IsCanadianProvince(province))
            {
                if (province == "QC")
                {
                    // Quebec income is rebuilt from the raw per-pay values: 12.5% of the CIP
                    // purchase is added to pension contributions. The caller's F1 is replaced by
                    // min(6% of gross, 1140 / P). With gross 2000 and 26 periods that is min(120,
                    // 43.846…) = 43.85.
                    F_PensionPlanContributions = F_PensionPlanContributions + RoundNumber(F_Quebec_CIPPurchase * 0.125m, 2);
                    F1_OtherDeductions = RoundNumber(Math.Min(0.06m * I_GrossPay, 1140m / P_AnnualNumberPayPeriods), 2);
                    // This replaces the federal figure: P × (gross − adjusted pension − F1) −
                    // special deductions. Alimony, union dues and the zone deduction are not
                    // subtracted here.
                    A_AnnualTaxableIncome = P_AnnualNumberPayPeriods * (I_GrossPay - F_PensionPlanContributions - F1_OtherDeductions) - J_Quebec_SpecialDeductions;
                }
                // Both fund amounts are summed and passed as one figure, so the provincial fund
                // credit does not tell federally and provincially registered purchases apart.
                decimal T4_AnnualBasicProvincialTax = T4_Annual_Basic_Provincial_Tax(A_AnnualTaxableIncome, C_CanadaPensionPlanContribution, EI_EmploymentInsurancePremium, K3P_OtherProvincialTaxCredits, P_AnnualNumberPayPeriods, td1_ProvincialClaimCode, E_Quebec_PersonalTaxCredits, K1_Quebec_SpecialCredits, Q_Quebec_FTQPurchase, Q1_Quebec_FondactionPurchase, ytdQuebecFtqPurchases, ytdQuebecFondactionPurchases, cppTaxCreditBase, eiTaxCreditBase, province);
                provincialTax = T2_Annual_Provincial_Tax_Deduction(A_AnnualTaxableIncome, HD_PrescribedZoneDeduction, T4_AnnualBasicProvincialTax, LCF_LabourSponsoredFunds_FederallyRegistered + LCF_LabourSponsoredFunds_ProvinciallyRegistered, disabledDependents, province);
                // The same rule as federal applies: only positive annual tax is spread over the
                // periods. The Quebec extra amount is then added for every province, not only
                // Quebec.
                if (provincialTax > 0)
                {
                    provincialTax = RoundNumber(provincialTax / P_AnnualNumberPayPeriods, 2);
                }
                else
                {
                    provincialTax = 0.0m;
                }
                provincialTax = provincialTax + L_Quebec_AdditionalTax;
            }
        }
        /// <summary>
        /// Entry point for a bonus pay. It computes annual federal and provincial tax with the
        /// current bonus, and again without it. The withholding is the difference, so the bonus is
        /// taxed at the employee's marginal position. Bonus amounts are added whole and are not
        /// multiplied by the pay periods. Very low incomes take a flat 15% federal rate and no
        /// provincial tax. Quebec provincial bonus tax takes its own path.
        /// </summary>
        internal static void CalculateFederalAndProvincialIncomeTaxesOnBonus(
            int P_AnnualNumberPayPeriods,
            decimal I_GrossPay,
            decimal F_F2_U1_TaxDeductions,
            decimal HD_PrescribedZoneDeduction,
            decimal LCF_LabourSponsoredFunds_FederallyRegistered,
            decimal LCF_LabourSponsoredFunds_ProvinciallyRegistered,
            decimal F1_OtherDeductions,
            decimal B_GrossForCurrentBonus,
            decimal F3_TaxDeductionsForCurrentBonus,
            decimal B1_GrossForAllPreviousBonuses,
            decimal F4_TaxDeductionsForAllPreviousBonuses,
            decimal C_CanadaPensionPlanContribution,
            decimal EI_EmploymentInsurancePremium,
            decimal K2Q3_ProvincialParentalInsurancePlanPremium,
            decimal K3_OtherFederalTaxCredits,
            decimal K3P_OtherProvincialTaxCredits,
            int td1_FederalClaimCode,
            int td1_ProvincialClaimCode,
            int disabledDependents,
            decimal F_Quebec_PensionPlanContributionsForCurrentBonus,
            decimal F_Quebec_CIPPurchaseForCurrentBonus,
            decimal F_Quebec_PensionPlanContributionsForAllPreviousBonuses,
            decimal F_Quebec_CIPPurchaseForAllPreviousBonuses,
            decimal F_Quebec_PensionPlanContributionsForLastRegularPay,
            decimal F_Quebec_CIPPurchaseForLastRegularPay,
            decimal J_Quebec_SpecialDeductions,
            decimal cppWages,
            decimal eiWages,
            decimal ytdGrossWages,
            decimal ytdCPPWages,
            decimal ytdEIWages,
            decimal ytdPPIPPremiums,
            decimal employeePPIPMaxDolllars, 
            string province,
            out decimal federalTax,
            out decimal provincialTax)
        {
            // This is the same as the CalculateFederalAndProvincialIncomeTaxes routine but with additional bonus code added.
            decimal cppTaxCreditBase = 0m;
            // The inclusive and exclusive annual totals are kept apart so that step 3 can subtract
            // them. Each is floored at zero and rounded to cents.
            decimal eiTaxCreditBase = 0m;
            decimal ppipTaxCreditBase = 0m;
            decimal A_AnnualTaxableIncome = 0m;
            bool includeCurrentBonus = false;
            decimal T1FT_AnnualFederalTaxDeductionInclusive = 0m;
            decimal T1VPT_AnnualProvincialTaxDeductionInclusive = 0m;
            decimal T1FTe_AnnualFederalTaxDeductionExclusive = 0m;
            decimal T1VPTe_AnnualProvincialTaxDeductionExclusive = 0m;

            // Credit bases are built with the bonus flag true, so the per-check contribution
            // counts once rather than multiplied by the pay periods, unless the year-to-date wages
            // already reach the maximum.
            PayrollTaxes_Canada CRAValues = new PayrollTaxes_Canada();
            if (province == "QC")
            {
                cppTaxCreditBase = CalculateBaseAmountForFederalTaxCreditsByWage(P_AnnualNumberPayPeriods, cppWages, ytdCPPWages, CRAValues.EmployeeQPPMaxWage, C_CanadaPensionPlanContribution, CRAValues.EmployeeQPPMaxDollars, true);
                eiTaxCreditBase = CalculateBaseAmountForFederalTaxCreditsByWage(P_AnnualNumberPayPeriods, eiWages, ytdEIWages, CRAValues.EmployeeQuebecEIMaxWage, EI_EmploymentInsurancePremium, CRAValues.EmployeeQuebecEIMaxDollars, true);
                ppipTaxCreditBase = CalculateBaseAmountForFederalTaxCreditsByDollars(P_AnnualNumberPayPeriods, K2Q3_ProvincialParentalInsurancePlanPremium, ytdPPIPPremiums, employeePPIPMaxDolllars, CRAValues.EmployeePPIPMaxDollars);
            }
            else
            {
                cppTaxCreditBase = CalculateBaseAmountForFederalTaxCreditsByWage(P_AnnualNumberPayPeriods, cppWages, ytdCPPWages, CRAValues.EmployeeCPPMaxWage, C_CanadaPensionPlanContribution, CRAValues.EmployeeCPPMaxDollars, true);
                eiTaxCreditBase = CalculateBaseAmountForFederalTaxCreditsByWage(P_AnnualNumberPayPeriods, eiWages, ytdEIWages, CRAValues.EmployeeEIMaxWage, EI_EmploymentInsurancePremium, CRAValues.EmployeeEIMaxDollars, true);
            }
            CRAValues = null; // Free the memory for the new Values CRAValues object.

            // The total tax on bonus withholdings is calculated as follows:
            //  1) First, calculate the annual tax for all amounts on that pay period, including the current bonus.
            includeCurrentBonus = true;
            // Income including the current bonus: regular pay annualised, plus the current and
            // previous bonuses net of their deductions.
            A_AnnualTaxableIncome = A_Annual_Taxable_Income_For_Bonus_Calculation(P_AnnualNumberPayPeriods, I_GrossPay, F_F2_U1_TaxDeductions, HD_PrescribedZoneDeduction, F1_OtherDeductions, includeCurrentBonus, B_GrossForCurrentBonus, F3_TaxDeductionsForCurrentBonus, B1_GrossForAllPreviousBonuses, F4_TaxDeductionsForAllPreviousBonuses);
            // Annual income of 5000 or less, including exactly 5000, withholds 15% of the net
            // current bonus and nothing provincial, then returns. A bonus of 1000 with deductions
            // of 100 withholds 135.00.
            if (A_AnnualTaxableIncome <= 5000)
            {
                federalTax = RoundNumber(.15m * (B_GrossForCurrentBonus - F3_TaxDeductionsForCurrentBonus), 2);
                provincialTax = 0;
                return;
            }
            // Federal tax on everything including the current bonus. It is rounded and clamped at
            // zero before the subtraction in step 3.
            decimal T3_AnnualBasicFederalTax = T3_Annual_Basic_Federal_Tax(A_AnnualTaxableIncome, C_CanadaPensionPlanContribution, EI_EmploymentInsurancePremium, K3_OtherFederalTaxCredits, P_AnnualNumberPayPeriods, td1_FederalClaimCode, cppTaxCreditBase, eiTaxCreditBase, ppipTaxCreditBase, province);
            T1FT_AnnualFederalTaxDeductionInclusive = T1_Annual_Federal_Tax_Deduction(T3_AnnualBasicFederalTax, LCF_LabourSponsoredFunds_FederallyRegistered, LCF_LabourSponsoredFunds_ProvinciallyRegistered, province);
            T1FT_AnnualFederalTaxDeductionInclusive = Math.Max(RoundNumber(T1FT_AnnualFederalTaxDeductionInclusive, 2), 0);
            // These Quebec credit values stay at zero and are passed only so the non-Quebec T4
            // call has its full argument list. The Quebec branch below does not call T4.
            decimal T4_AnnualBasicProvincialTax;
            decimal totalQuebecCIPPurchase = 0m;
            decimal totalQuebecPensionPlanContributions = 0m;
            decimal E_Quebec_PersonalTaxCredits = 0m;
            decimal lastPayrollOnlyQuebecPensionPlanContributions = 0m;
            decimal F1_Quebec_OtherDeductions = 0m;
            decimal K1_Quebec_SpecialCredits = 0m;
            decimal Q_Quebec_FTQPurchase = 0m;
            decimal Q1_Quebec_FondactionPurchase = 0m;
            decimal ytdQuebecFtqPurchases = 0m;
            decimal ytdQuebecFondactionPurchases = 0m;
            // The copy of the pay-period count is what the provincial calculations receive. The
            // federal calls use the original.
            int P_AnnualNumberPayPeriodsTmp = P_AnnualNumberPayPeriods;
            if (IsCanadianProvince(province))
            {
                if (province == "QC")
                {
                    // A small Quebec total takes a flat 8% of the bonus gross. With 26 periods at
                    // 500 plus a 1000 bonus, the total is 14000, which gives 80.
                    if (P_AnnualNumberPayPeriodsTmp * I_GrossPay + B_GrossForCurrentBonus <= 14130)
                    {
                        T1VPT_AnnualProvincialTaxDeductionInclusive = 0.08m * B_GrossForCurrentBonus;
                    }
                    else
                    {
                        // Going by the values used, the first variable holds the last regular
                        // pay's pension amount plus 12.5% of its CIP purchase. The second holds
                        // the same sum for the current bonus, and the third holds it for all
                        // previous bonuses.
                        totalQuebecPensionPlanContributions = F_Quebec_PensionPlanContributionsForLastRegularPay + RoundNumber(F_Quebec_CIPPurchaseForLastRegularPay * 0.125m, 2);
                        totalQuebecCIPPurchase = F_Quebec_PensionPlanContributionsForCurrentBonus + RoundNumber(F_Quebec_CIPPurchaseForCurrentBonus * 0.125m, 2);
                        lastPayrollOnlyQuebecPensionPlanContributions = F_Quebec_PensionPlanContributionsForAllPreviousBonuses + RoundNumber(F_Quebec_CIPPurchaseForAllPreviousBonuses * 0.125m, 2);
                        // This is the same 6% or 1140 / P limit as in the regular path, applied to
                        // the regular gross only.
                        F1_Quebec_OtherDeductions = RoundNumber(Math.Min(0.06m * I_GrossPay, 1140m / P_AnnualNumberPayPeriodsTmp), 2);
                        // Quebec income is the regular pay annualised net of its contributions and
                        // F1. The previous bonuses and their contributions, and the current bonus
                        // and its contributions, are then added, and the special deductions
                        // subtracted.
                        A_AnnualTaxableIncome = P_AnnualNumberPayPeriodsTmp * (I_GrossPay - totalQuebecPensionPlanContributions - F1_Quebec_OtherDeductions) + B1_GrossForAllPreviousBonuses + lastPayrollOnlyQuebecPensionPlanContributions + B_GrossForCurrentBonus + totalQuebecCIPPurchase - J_Quebec_SpecialDeductions;
                        // Only the bracket rate at that income is used. No Quebec constant or
                        // credits are subtracted, so the bonus is taxed at the marginal rate on
                        // the bonus less its contribution amount.
                        decimal provincialTaxRate = V_Provincial_Tax_Rate(province, A_AnnualTaxableIncome);
                        T1VPT_AnnualProvincialTaxDeductionInclusive = provincialTaxRate * (B_GrossForCurrentBonus - totalQuebecCIPPurchase);
                    }
                }
                else
                {
                    // Outside Quebec, the provincial calculation reuses the inclusive income and
                    // the ordinary T4/T2 chain.
                    T4_AnnualBasicProvincialTax = T4_Annual_Basic_Provincial_Tax(A_AnnualTaxableIncome, C_CanadaPensionPlanContribution, EI_EmploymentInsurancePremium, K3P_OtherProvincialTaxCredits, P_AnnualNumberPayPeriodsTmp, td1_ProvincialClaimCode, E_Quebec_PersonalTaxCredits, K1_Quebec_SpecialCredits, Q_Quebec_FTQPurchase, Q1_Quebec_FondactionPurchase, ytdQuebecFtqPurchases, ytdQuebecFondactionPurchases, cppTaxCreditBase, eiTaxCreditBase, province);
                    T1VPT_AnnualProvincialTaxDeductionInclusive = T2_Annual_Provincial_Tax_Deduction(A_AnnualTaxableIncome, HD_PrescribedZoneDeduction, T4_AnnualBasicProvincialTax, LCF_LabourSponsoredFunds_FederallyRegistered + LCF_LabourSponsoredFunds_ProvinciallyRegistered, disabledDependents, province);
                }
                // Applies to both branches above, so the Quebec flat or marginal amount is also
                // rounded to cents and floored at zero.
                T1VPT_AnnualProvincialTaxDeductionInclusive = Math.Max(RoundNumber(T1VPT_AnnualProvincialTaxDeductionInclusive, 2), 0);
            }
            //  2) Next, calculate the annual tax for all amounts on that pay period except the current bonus.
            includeCurrentBonus = false;
            // The second pass leaves out the current bonus but still counts the previous bonuses.
            A_AnnualTaxableIncome = A_Annual_Taxable_Income_For_Bonus_Calculation(P_AnnualNumberPayPeriods, I_GrossPay, F_F2_U1_TaxDeductions, HD_PrescribedZoneDeduction, F1_OtherDeductions, includeCurrentBonus, B_GrossForCurrentBonus, F3_TaxDeductionsForCurrentBonus, B1_GrossForAllPreviousBonuses, F4_TaxDeductionsForAllPreviousBonuses);
            T3_AnnualBasicFederalTax = T3_Annual_Basic_Federal_Tax(A_AnnualTaxableIncome, C_CanadaPensionPlanContribution, EI_EmploymentInsurancePremium, K3_OtherFederalTaxCredits, P_AnnualNumberPayPeriods, td1_FederalClaimCode, cppTaxCreditBase, eiTaxCreditBase, ppipTaxCreditBase, province);
            T1FTe_AnnualFederalTaxDeductionExclusive = T1_Annual_Federal_Tax_Deduction(T3_AnnualBasicFederalTax, LCF_LabourSponsoredFunds_FederallyRegistered, LCF_LabourSponsoredFunds_ProvinciallyRegistered, province);
            T1FTe_AnnualFederalTaxDeductionExclusive = Math.Max(RoundNumber(T1FTe_AnnualFederalTaxDeductionExclusive, 2), 0);
            // No exclusive figure is computed for Quebec, so Quebec provincial bonus tax equals
            // the inclusive amount from step 1 alone.
            if (province != "QC")
            {
                T4_AnnualBasicProvincialTax = T4_Annual_Basic_Provincial_Tax(A_AnnualTaxableIncome, C_CanadaPensionPlanContribution, EI_EmploymentInsurancePremium, K3P_OtherProvincialTaxCredits, P_AnnualNumberPayPeriodsTmp, td1_ProvincialClaimCode, E_Quebec_PersonalTaxCredits, K1_Quebec_SpecialCredits, Q_Quebec_FTQPurchase, Q1_Quebec_FondactionPurchase, ytdQuebecFtqPurchases, ytdQuebecFondactionPurchases, cppTaxCreditBase, eiTaxCreditBase, province);
                T1VPTe_AnnualProvincialTaxDeductionExclusive = T2_Annual_Provincial_Tax_Deduction(A_AnnualTaxableIncome, HD_PrescribedZoneDeduction, T4_AnnualBasicProvincialTax, LCF_LabourSponsoredFunds_FederallyRegistered + LCF_LabourSponsoredFunds_ProvinciallyRegistered, disabledDependents, province);
                T1VPTe_AnnualProvincialTaxDeductionExclusive = Math.Max(RoundNumber(T1VPTe_AnnualProvincialTaxDeductionExclusive, 2), 0);
            }
            //   3) The bonus tax is finally calculated as the difference of annual tax for "all amounts on the pay period" 
            //      less the annual tax for "all amounts on that pay period except the amounts on that bonus record."
            federalTax = RoundNumber(T1FT_AnnualFederalTaxDeductionInclusive - T1FTe_AnnualFederalTaxDeductionExclusive, 2);
            provincialTax = RoundNumber(T1VPT_AnnualProvincialTaxDeductionInclusive - T1VPTe_AnnualProvincialTaxDeductionExclusive, 2);
        }
        /// <summary>
        /// Example: 26 periods, gross 2000, pension 100, union dues 20, other amounts 0 gives 26 ×
        /// 1880 = 48880.00. The result can be negative, which the caller treats as no tax.
        /// </summary>
        private static decimal A_Annual_Taxable_Income(int P_AnnualNumberPayPeriods, decimal I_GrossPay, decimal F_PensionPlanContributions, decimal F1_OtherDeductions, decimal F2_AlimonyPayments, decimal U1_UnionDues, decimal HD_PrescribedZoneDeduction, decimal L_AdditionalTax)
        {
            decimal A_AnnualTaxableIncome = P_AnnualNumberPayPeriods * (I_GrossPay - F_PensionPlanContributions - F2_AlimonyPayments - U1_UnionDues) - HD_PrescribedZoneDeduction - F1_OtherDeductions;
            return RoundNumber(A_AnnualTaxableIncome, 2);
        }
        /// <summary>
        /// Only the regular record is multiplied by the pay periods, and it is floored at zero.
        /// Each bonus part is its gross less its deductions, also floored at zero. With regular
        /// 48880 and a current bonus of 5000 less 500, the inclusive total is 53380 and the
        /// exclusive total is 48880.
        /// </summary>
        private static decimal A_Annual_Taxable_Income_For_Bonus_Calculation(int P_AnnualNumberPayPeriods, decimal I_GrossPayOnRegularRecord, decimal F_F2_U1_TaxDeductionsOnRegularRecord, decimal HD_PrescribedZoneDeduction, decimal F1_OtherDeductions, bool includeCurrentBonus, decimal B_GrossForCurrentBonus, decimal F3_TaxDeductionsForCurrentBonus, decimal B1_GrossForAllPreviousBonuses, decimal F4_TaxDeductionsForAllPreviousBonuses)
        {
            decimal A_AnnualTaxableIncomeForBonusCalculation = 0m;
            decimal A_AnnualTaxableIncomeForBonusCalculationCurrentBonus = 0m;
            decimal A_AnnualTaxableIncomeForBonusCalculationLastPayrollOnly = 0m;

            A_AnnualTaxableIncomeForBonusCalculation = Math.Max(P_AnnualNumberPayPeriods * (I_GrossPayOnRegularRecord - F_F2_U1_TaxDeductionsOnRegularRecord) - HD_PrescribedZoneDeduction - F1_OtherDeductions, 0);
            A_AnnualTaxableIncomeForBonusCalculation = RoundNumber(A_AnnualTaxableIncomeForBonusCalculation, 2);
            if (includeCurrentBonus == true)
            {
                A_AnnualTaxableIncomeForBonusCalculationCurrentBonus = Math.Max(B_GrossForCurrentBonus - F3_TaxDeductionsForCurrentBonus, 0);
            }
            A_AnnualTaxableIncomeForBonusCalculationLastPayrollOnly = Math.Max(B1_GrossForAllPreviousBonuses - F4_TaxDeductionsForAllPreviousBonuses, 0);
            return A_AnnualTaxableIncomeForBonusCalculation + A_AnnualTaxableIncomeForBonusCalculationCurrentBonus + A_AnnualTaxableIncomeForBonusCalculationLastPayrollOnly;
        }
        /// <summary>
        /// Returns the constant for the first federal threshold at or above the income. Zero or
        /// negative income gets index 0, which is 0. Income above int.MaxValue matches nothing and
        /// returns 0.
        /// </summary>
        private static decimal K_Federal_Rate_Adjustment(decimal A_AnnualTaxableIncome)
        {
            decimal k = 0m;
            decimal result = 0m;
            for (int i = 0; i < Federal_BracketThresholds.Count; i++)
            {
                if (A_AnnualTaxableIncome <= Federal_BracketThresholds[i])
                {
                    k = Federal_BracketKs[i];
                    result = k;
                    break;
                }
            }
            return result;
        }
        /// <summary>
        /// An unrecognised code leaves both lists empty, so the loop never runs and the adjustment
        /// is 0.
        /// </summary>
        private static decimal KP_Provincial_Rate_Adjustment(string province, decimal A_AnnualTaxableIncome)
        {
            decimal k = 0m;
            List<int> provincialBracketTs = new List<int>();
            List<int> provincialBracketKPs = new List<int>();
            switch (province)
            {
                case "AB":
                    provincialBracketTs = Alberta_BracketThresholds;
                    provincialBracketKPs = Alberta_BracketKPs;
                    break;
                case "BC":
                    provincialBracketTs = BritishColumbia_BracketThresholds;
                    provincialBracketKPs = BritishColumbia_BracketKPs;
                    break;
                case "MB":
                    provincialBracketTs = Manitoba_BracketThresholds;
                    provincialBracketKPs = Manitoba_BracketKPs;
                    break;
                case "NB":
                    provincialBracketTs = NewBrunswick_BracketThresholds;
                    provincialBracketKPs = NewBrunswick_BracketKPs;
                    break;
                case "NL":
                    provincialBracketTs = NewfoundlandLabrador_BracketThresholds;
                    provincialBracketKPs = NewfoundlandLabrador_BracketKPs;
                    break;
                case "NS":
                    provincialBracketTs = NovaScotia_BracketThresholds;
                    provincialBracketKPs = NovaScotia_BracketKPs;
                    break;
                case "NT":
                    provincialBracketTs = NorthwestTerritories_BracketThresholds;
                    provincialBracketKPs = NorthwestTerritories_BracketKPs;
                    break;
                case "NU":
                    provincialBracketTs = Nunavut_BracketThresholds;
                    provincialBracketKPs = Nunavut_BracketKPs;
                    break;
                case "ON":
                    provincialBracketTs = Ontario_BracketThresholds;
                    provincialBracketKPs = Ontario_BracketKPs;
                    break;
                case "PE":
                    provincialBracketTs = PrinceEdwardIsland_BracketThresholds;
                    provincialBracketKPs = PrinceEdwardIsland_BracketKPs;
                    break;
                case "QC":
                    provincialBracketTs = Quebec_BracketThresholds;
                    provincialBracketKPs = Quebec_BracketKPs;
                    break;
                case "SK":
                    provincialBracketTs = Saskatchewan_BracketThresholds;
                    provincialBracketKPs = Saskatchewan_BracketKPs; break;
                case "YT":
                    provincialBracketTs = Yukon_BracketThresholds;
                    provincialBracketKPs = Yukon_BracketKPs;
                    break;
            }
            decimal rateAdjustment = 0m;
            for (int i = 0; i < provincialBracketTs.Count; i++)
            {
                if (A_AnnualTaxableIncome <= provincialBracketTs[i])
                {
                    k = provincialBracketKPs[i];
                    rateAdjustment = k;
                    break;
                }
            }
            return rateAdjustment;
        }
        /// <summary>
        /// The claim code is an index into Federal_ClaimCode_TCs. Codes below 0 or above 10 give no
        /// personal credit instead of failing.
        /// </summary>
        private static decimal K1_Federal_Personal_Tax_Credit(int td1_FederalClaimCode)
        {
            decimal k1FederalPersonalTaxCredit = 0m;
            if (td1_FederalClaimCode >= 0 && td1_FederalClaimCode < Federal_ClaimCode_TCs.Count)
            {
                k1FederalPersonalTaxCredit = Federal_BracketRates[0] * Federal_ClaimCode_TCs[td1_FederalClaimCode];
            }
            return RoundNumber(k1FederalPersonalTaxCredit, 2);
        }
        /// <summary>
        /// "QC" has no case here, so the Quebec claim-code credit is 0. Quebec personal credits
        /// come through E_Quebec_PersonalTaxCredits instead. Claim code 0 also gives 0 because of
        /// the strict &gt; 0 test.
        /// </summary>
        private static decimal K1P_Provincial_Personal_Tax_Credit(string province, int provincial_TD1_ClaimCode)
        {
            decimal k1PProvincialPersonalTaxCredit = 0m;
            decimal tcp = 0;
            List<decimal> totalClaimCodePoints = new List<decimal>();
            List<decimal> provincialBracketRates = new List<decimal>();
            switch (province)
            {
                case "AB":
                    totalClaimCodePoints = Alberta_ClaimCode_TCPs;
                    provincialBracketRates = Alberta_BracketRates;
                    break;
                case "BC":
                    totalClaimCodePoints = BritishColumbia_ClaimCode_TCPs;
                    provincialBracketRates = BritishColumbia_BracketRates;
                    break;
                case "MB":
                    totalClaimCodePoints = Manitoba_ClaimCode_TCPs;
                    provincialBracketRates = Manitoba_BracketRates;
                    break;
                case "NB":
                    totalClaimCodePoints = NewBrunswick_ClaimCode_TCPs;
                    provincialBracketRates = NewBrunswick_BracketRates;
                    break;
                case "NL":
                    totalClaimCodePoints = NewfoundlandLabrador_ClaimCode_TCPs;
                    provincialBracketRates = NewfoundlandLabrador_BracketRates;
                    break;
                case "NS":
                    totalClaimCodePoints = NovaScotia_ClaimCode_TCPs;
                    provincialBracketRates = NovaScotia_BracketRates;
                    break;
                case "NT":
                    totalClaimCodePoints = NorthwestTerritories_ClaimCode_TCPs;
                    provincialBracketRates = NorthwestTerritories_BracketRates;
                    break;
                case "NU":
                    totalClaimCodePoints = Nunavut_ClaimCode_TCPs;
                    provincialBracketRates = Nunavut_BracketRates;
                    break;
                case "ON":
                    totalClaimCodePoints = Ontario_ClaimCode_TCPs;
                    provincialBracketRates = Ontario_BracketRates;
                    break;
                case "PE":
                    totalClaimCodePoints = PrinceEdwardIsland_ClaimCode_TCPs;
                    provincialBracketRates = PrinceEdwardIsland_BracketRates;
                    break;
                case "SK":
                    totalClaimCodePoints = Saskatchewan_ClaimCode_TCPs;
                    provincialBracketRates = Saskatchewan_BracketRates;
                    break;
                case "YT":
                    totalClaimCodePoints = Yukon_ClaimCode_TCPs;
                    provincialBracketRates = Yukon_BracketRates;
                    break;
            }
            // The rate count guards against unknown codes whose lists stay empty. The code bounds
            // guard the index into the claim list.
            if (provincialBracketRates.Count > 0 && provincial_TD1_ClaimCode > 0 && provincial_TD1_ClaimCode < totalClaimCodePoints.Count)
            {
                tcp = totalClaimCodePoints[provincial_TD1_ClaimCode];
                k1PProvincialPersonalTaxCredit = provincialBracketRates[0] * totalClaimCodePoints[provincial_TD1_ClaimCode];
            }
            else
            {
                k1PProvincialPersonalTaxCredit = 0m;
            }
            return RoundNumber(k1PProvincialPersonalTaxCredit, 2);
        }
        /// <summary>
        /// Each base is multiplied by 0.15 and rounded to cents separately before summing, so the
        /// total can differ by a cent from rounding the sum. Only "QC" adds the PPIP base.
        /// </summary>
        private static decimal K2_Federal_CPPContributions_And_EIPremiums_Tax_Credits(decimal cppTaxCreditBase, decimal eiTaxCreditBase, decimal ppipTaxCreditBase, string province)
        {
            decimal k2FederalCPPContributionsAndEIPremiumsTaxCredits = 0;

            if (province == "QC")
            {
                k2FederalCPPContributionsAndEIPremiumsTaxCredits =
                    RoundNumber(Federal_BracketRates[0] * cppTaxCreditBase, 2)
                    + RoundNumber(Federal_BracketRates[0] * eiTaxCreditBase, 2)
                    + RoundNumber(Federal_BracketRates[0] * ppipTaxCreditBase, 2);
                    
            }
            else
            {
                k2FederalCPPContributionsAndEIPremiumsTaxCredits =
                    RoundNumber(Federal_BracketRates[0] * cppTaxCreditBase, 2)
                    + RoundNumber(Federal_BracketRates[0] * eiTaxCreditBase, 2);
            }
            return k2FederalCPPContributionsAndEIPremiumsTaxCredits;
        }
        /// <summary>
        /// Unlike the federal version, the two products are summed and rounded once. "QC" and
        /// unknown codes get 0.
        /// </summary>
        private static decimal K2P_Provincial_CPPContributions_And_EIPremiums_Tax_Credits(string province, decimal cppTaxCreditBase, decimal eiTaxCreditBase)
        {
            decimal k2PProvincialCPPContributionsAndEIPremiumsTaxCredits = 0;
            List<decimal> provincialBracketRates = new List<decimal>();

            switch (province)
            {
                case "AB":
                    provincialBracketRates = Alberta_BracketRates;
                    break;
                case "BC":
                    provincialBracketRates = BritishColumbia_BracketRates;
                    break;
                case "MB":
                    provincialBracketRates = Manitoba_BracketRates;
                    break;
                case "NB":
                    provincialBracketRates = NewBrunswick_BracketRates;
                    break;
                case "NL":
                    provincialBracketRates = NewfoundlandLabrador_BracketRates;
                    break;
                case "NS":
                    provincialBracketRates = NovaScotia_BracketRates;
                    break;
                case "NT":
                    provincialBracketRates = NorthwestTerritories_BracketRates;
                    break;
                case "NU":
                    provincialBracketRates = Nunavut_BracketRates;
                    break;
                case "ON":
                    provincialBracketRates = Ontario_BracketRates;
                    break;
                case "PE":
                    provincialBracketRates = PrinceEdwardIsland_BracketRates;
                    break;
                case "SK":
                    provincialBracketRates = Saskatchewan_BracketRates;
                    break;
                case "YT":
                    provincialBracketRates = Yukon_BracketRates;
                    break;
            }
            if (provincialBracketRates.Count > 0)
            {
              k2PProvincialCPPContributionsAndEIPremiumsTaxCredits =
                  provincialBracketRates[0] * cppTaxCreditBase
                  + provincialBracketRates[0] * eiTaxCreditBase;
            }
            return RoundNumber(k2PProvincialCPPContributionsAndEIPremiumsTaxCredits, 2);
        }
        /// <summary>
        /// The credit base is capped at 1178, so from that income upward the credit is 0.15 × 1178
        /// = 176.70.
        /// </summary>
        private static decimal K4_Employment_Credit(decimal A_AnnualTaxableIncome)
        {
            decimal cpp = Math.Min(A_AnnualTaxableIncome, Federal_CEC);
            decimal k4FederalEmploymentCredit = Federal_BracketRates[0] * cpp;
            return RoundNumber(k4FederalEmploymentCredit, 2);
        }
        /// <summary>
        /// Only the Yukon gets a provincial employment credit. Every other code returns 0.
        /// </summary>
        private static decimal K4P_Employment_Credit(string province, decimal A_AnnualTaxableIncome)
        {
            decimal cpp = 0m;
            decimal k4PProvincialEmploymentCredit = 0m;
            if (province == "YT")
            {
                cpp = Math.Min(A_AnnualTaxableIncome, Yukon_CEC);
                k4PProvincialEmploymentCredit = Yukon_BracketRates[0] * cpp;
            }
            return k4PProvincialEmploymentCredit;
        }
        /// <summary>
        /// The two registration types are capped separately and then added. With the current
        /// tables, only the provincially registered part can be non-zero.
        /// </summary>
        private static decimal LCF_Federal_Labour_Sponsored_Funds_Credit(decimal LCF_LabourSponsoredFunds_FederallyRegistered, decimal LCF_LabourSponsoredFunds_ProvinciallyRegistered)
        {
            decimal lcfLabourSponsoredFundsCredit = Math.Min(FederallyRegistered_LcfRate * LCF_LabourSponsoredFunds_FederallyRegistered, FederallyRegistered_LcfAmount);
            lcfLabourSponsoredFundsCredit = lcfLabourSponsoredFundsCredit + Math.Min(ProvinciallyRegistered_LcfRate * LCF_LabourSponsoredFunds_ProvinciallyRegistered, ProvinciallyRegistered_LcfAmount);
            return RoundNumber(lcfLabourSponsoredFundsCredit, 2);
        }
        /// <summary>
        /// Receives the combined fund amount. Codes not listed keep rate and cap at 0, so they get
        /// no credit. For "NB", "NL" and "NS" the cap is read from BritishColumbia_LcpAmount.
        /// </summary>
        private static decimal LCP_Provincial_Labour_Sponsored_Funds_Credit(string province, decimal LCF_LabourSponsoredFunds)
        {
            decimal lcpRate = 0m;
            decimal lcpAmount = 0m;
            decimal lcpLabourSponsoredFundsCredit = 0m;

            switch (province)
            {
                case "BC":
                    lcpRate = BritishColumbia_LcpRate;
                    lcpAmount = BritishColumbia_LcpAmount;
                    break;
                case "MB":
                    lcpRate = Manitoba_LcpRate;
                    lcpAmount = Manitoba_LcpAmount;
                    break;
                case "NB":
                    lcpRate = NewBrunswick_LcpRate;
                    lcpAmount = BritishColumbia_LcpAmount;
                    break;
                case "NL":
                    lcpRate = NewfoundlandLabrador_LcpRate;
                    lcpAmount = BritishColumbia_LcpAmount;
                    break;
                case "NS":
                    lcpRate = NovaScotia_LcpRate;
                    lcpAmount = BritishColumbia_LcpAmount;
                    break;
                case "SK":
                    lcpRate = Saskatchewan_LcpRate;
                    lcpAmount = Saskatchewan_LcpAmount;
                    break;
                case "YT":
                    lcpRate = Yukon_LcpRate;
                    lcpAmount = Yukon_LcpAmount;
                    break;
            }
            lcpLabourSponsoredFundsCredit = Math.Min(lcpRate * LCF_LabourSponsoredFunds, lcpAmount);
            return RoundNumber(lcpLabourSponsoredFundsCredit, 2);
        }
        /// <summary>
        /// This is the same lookup as K_Federal_Rate_Adjustment, so rate and constant always come
        /// from the same bracket index.
        /// </summary>
        private static decimal R_Federal_Tax_Rate(decimal A_AnnualTaxableIncome)
        {
            decimal r = 0m;
            decimal result = 0m;
            for (int i = 0; i < Federal_BracketThresholds.Count; i++)
            {
                if (A_AnnualTaxableIncome <= Federal_BracketThresholds[i])
                {
                    r = Federal_BracketRates[i];
                    result = r;
                    break;
                }
            }
            return result;
        }
        /// <summary>
        /// Only "BC" and "ON" get a reduction, and the result is never negative. V1 is needed
        /// because Ontario's reduction is based on basic tax plus surtax.
        /// </summary>
        private static decimal S_Provincial_Tax_Reduction(string province, decimal A_AnnualTaxableIncome, decimal HD_PrescribedZoneDeduction, decimal T4_AnnualBasicProvincialTax, decimal V1_ProvincialSurtax, int disabledDependents)
        {
            decimal reduction = 0m;
            decimal taxReductionBeforeDeductionPhaseOut = 0m;
            decimal T2_YT = 0m;
            decimal taxableIncome_BC = 0m;
            switch (province)
            {
                case "BC":
                    // BC income for the reduction adds the zone deduction back. An income of 25000
                    // is 5251 above the threshold, which gives 444 − 186.94 = 257.06, capped at
                    // basic tax.
                    taxableIncome_BC = A_AnnualTaxableIncome + HD_PrescribedZoneDeduction;
                    if (taxableIncome_BC <= BritishColumbia_S_BracketThresholds[0])
                    {
                        reduction = Math.Min(T4_AnnualBasicProvincialTax, BritishColumbia_S);
                    }
                    else
                    {
                        if (taxableIncome_BC <= BritishColumbia_S_BracketThresholds[1])
                        {
                            // BC Reduced BPA for British Columbia
                            reduction = Math.Min(T4_AnnualBasicProvincialTax, BritishColumbia_S - (taxableIncome_BC - BritishColumbia_S_BracketThresholds[0]) * BritishColumbia_S_BracketRates[1] / 100);
                        }
                        else
                        {
                            reduction = 0;
                        }
                    }
                    break;
                case "ON":
                    // Ontario: reduction = min(tax, ceiling − tax), floored at zero. With no
                    // dependents the ceiling is 470, so a tax of 200 is fully cancelled, a tax of
                    // 300 is reduced by 170, and a tax of 235 or more gets no reduction.
                    taxReductionBeforeDeductionPhaseOut =
                        T4_AnnualBasicProvincialTax +
                        V1_ProvincialSurtax;
                    T2_YT =
                        2 * (Ontario_S + Ontario_YAllowance * disabledDependents);
                    reduction = Math.Min(taxReductionBeforeDeductionPhaseOut, T2_YT - taxReductionBeforeDeductionPhaseOut);
                    reduction = Math.Max(reduction, 0);
                    break;
            }
            return Math.Max(reduction, 0);
        }
        /// <summary>
        /// In Canada, the fund credit comes off basic tax, floored at zero. For "QC", 16.5% of the
        /// unreduced basic tax is then also subtracted. Outside Canada, basic tax is raised by 48%
        /// before the fund credit.
        /// </summary>
        private static decimal T1_Annual_Federal_Tax_Deduction(decimal T3_AnnualBasicFederalTax, decimal LCF_LabourSponsoredFunds_FederallyRegistered, decimal LCF_LabourSponsoredFunds_ProvinciallyRegistered, string province)
        {
            decimal T1_AnnualFederalTaxDeduction = 0m;
            decimal lcfLabourSponsoredFunds = LCF_Federal_Labour_Sponsored_Funds_Credit(LCF_LabourSponsoredFunds_FederallyRegistered, LCF_LabourSponsoredFunds_ProvinciallyRegistered);
            if (IsCanadianProvince(province))
            {
                if (province == "QC")
                {
                    T1_AnnualFederalTaxDeduction = Math.Max(Math.Max(T3_AnnualBasicFederalTax - lcfLabourSponsoredFunds, 0) - RoundNumber(Quebec_FederalAbatementRate * T3_AnnualBasicFederalTax, 2), 0);
                }
                else
                {
                    T1_AnnualFederalTaxDeduction = Math.Max(T3_AnnualBasicFederalTax - lcfLabourSponsoredFunds, 0);
                }
            }
            else
            {
                T1_AnnualFederalTaxDeduction = Math.Max(T3_AnnualBasicFederalTax + OutsideCanada_SurtaxRate * T3_AnnualBasicFederalTax - lcfLabourSponsoredFunds, 0);
            }
            return RoundNumber(T1_AnnualFederalTaxDeduction, 2);
        }
        /// <summary>
        /// Surtax is computed from basic tax before the reduction, and the reduction needs that
        /// surtax, so V1 must come before S. The total is tax + surtax + extra tax − reduction −
        /// fund credit, floored at zero.
        /// </summary>
        private static decimal T2_Annual_Provincial_Tax_Deduction(decimal A_AnnualTaxableIncome, decimal HD_PrescribedZoneDeduction, decimal T4_AnnualBasicProvincialTax, decimal LCF_LabourSponsoredFunds, int disabledDependents, string province)
        {
            decimal t2YT = 0m;
            decimal V1_ProvincialSurtax = V1_Provincial_Surtax(province, T4_AnnualBasicProvincialTax);
            decimal V2_ExtraTax = V2_Extra_Tax(province, A_AnnualTaxableIncome); // only Ontario and Newfoundland and Labrador have extra provincial taxes.
            decimal S_ProvincialTaxReduction = S_Provincial_Tax_Reduction(province, A_AnnualTaxableIncome, HD_PrescribedZoneDeduction, T4_AnnualBasicProvincialTax, V1_ProvincialSurtax, disabledDependents);
            decimal lcpLabourSponsoredFundsCredit = LCP_Provincial_Labour_Sponsored_Funds_Credit(province, LCF_LabourSponsoredFunds);

            t2YT = Math.Max(T4_AnnualBasicProvincialTax + V1_ProvincialSurtax + V2_ExtraTax - S_ProvincialTaxReduction - lcpLabourSponsoredFundsCredit, 0);
            return RoundNumber(t2YT, 2);
        }
        /// <summary>
        /// Annual basic federal tax = bracket rate × income − bracket constant − personal,
        /// contribution, other and employment credits, floored at zero and rounded to cents.
        /// C_CanadaPensionPlan and P are not read here, because the contribution credit arrives
        /// through the prepared bases.
        /// </summary>
        private static decimal T3_Annual_Basic_Federal_Tax(decimal A_AnnualTaxableIncome, decimal C_CanadaPensionPlan, decimal EI_EmploymentInsurancePremium, decimal K3_OtherFederalTaxCredits, int P_AnnualNumberPayPeriods, int td1_FederalClaimCode, decimal cppTaxCreditBase, decimal eiTaxCreditBase, decimal ppipTaxCreditBase, string province)
        {
            decimal R_FederalTaxRate = R_Federal_Tax_Rate(A_AnnualTaxableIncome);
            decimal K_FederalRateAdjustment = K_Federal_Rate_Adjustment(A_AnnualTaxableIncome);
            decimal K1_FederalPersonalTaxCredit = K1_Federal_Personal_Tax_Credit(td1_FederalClaimCode);
            decimal K2_FederalCPPContributionsAndEIPremiumsTaxCredits = K2_Federal_CPPContributions_And_EIPremiums_Tax_Credits(cppTaxCreditBase, eiTaxCreditBase, ppipTaxCreditBase, province);
            decimal K4_EmploymentCredit = K4_Employment_Credit(A_AnnualTaxableIncome);
            decimal T3_AnnualBasicFederalTax = Math.Max(R_FederalTaxRate * A_AnnualTaxableIncome - K_FederalRateAdjustment - K1_FederalPersonalTaxCredit - K2_FederalCPPContributionsAndEIPremiumsTaxCredits - K3_OtherFederalTaxCredits - K4_EmploymentCredit, 0);
            return RoundNumber(T3_AnnualBasicFederalTax, 2);
        }
        /// <summary>
        /// For "QC", Quebec personal, special and FTQ/Fondaction credits are subtracted. Otherwise
        /// the claim-code, CPP/EI, other and Yukon employment credits are subtracted. Both results
        /// are floored at zero.
        /// </summary>
        private static decimal T4_Annual_Basic_Provincial_Tax(
            decimal A_AnnualTaxableIncome, 
            decimal C_CanadaPensionPlan, 
            decimal EI_EmploymentInsurancePremium, 
            decimal K3P_OtherProvincialTaxCredits, 
            int P_AnnualNumberPayPeriods, 
            int td1_ProvincialClaimCode, 
            decimal E_Quebec_PersonalTaxCredits, 
            decimal K1_Quebec_SpecialCredits, 
            decimal Q_Quebec_FTQPurchase, 
            decimal Q1_Quebec_FondactionPurchase, 
            decimal ytdQuebecFtqPurchases, 
            decimal ytdQuebecFondactionPurchases, 
            decimal cppTaxCreditBase, 
            decimal eiTaxCreditBase, 
            string province)
        {
            decimal T4_AnnualBasicProvincialTax = 0m;
            decimal V_ProvincialRate = V_Provincial_Tax_Rate(province, A_AnnualTaxableIncome);
            decimal KP_ProvincialRateAdjustment = KP_Provincial_Rate_Adjustment(province, A_AnnualTaxableIncome);
            if (province == "QC")
            {
                decimal R = V_ProvincialRate;
                decimal A = A_AnnualTaxableIncome;
                decimal KP = KP_ProvincialRateAdjustment;
                decimal QuebecPersonalTaxCredit = 0m;
                decimal quebecFtqCreditRate = 0m;
                decimal quebecFondactionCreditRate = 0m;

                // The Quebec personal amount is rounded to whole dollars and then to the nearest
                // multiple of 5. A remainder of 0 to 2 rounds down and 3 or 4 rounds up, so 12347
                // becomes 12345 and 12348 becomes 12350.
                int eqpt = (int)RoundNumber(E_Quebec_PersonalTaxCredits, 0);
                int eqpt_Adj = 0;

                // DivRem gives the remainder with the sign of the dividend, so for a negative
                // amount the remainder is never 2.5 or more and the step moves toward zero.
                Math.DivRem(eqpt, 5, out eqpt_Adj);
                if (eqpt_Adj < 2.5)
                {
                    eqpt = eqpt - eqpt_Adj;

                } else
                {
                    eqpt = eqpt + (5 - eqpt_Adj);
                }

                QuebecPersonalTaxCredit = Quebec_PersonalTaxCreditFactor * eqpt;
                QuebecPersonalTaxCredit = RoundNumber(QuebecPersonalTaxCredit, 2);

                // The test uses strict "less than", so once the year's combined purchases
                // including this pay reach 5000 neither credit applies. Both credits are
                // annualised: 26 periods × 50 FTQ × 0.15 = 195.
                if ((ytdQuebecFtqPurchases + Q_Quebec_FTQPurchase + ytdQuebecFondactionPurchases + Q1_Quebec_FondactionPurchase) < Quebec_FtqAndFondactionCreditLimit)
                {
                    quebecFtqCreditRate = RoundNumber(P_AnnualNumberPayPeriods * Q_Quebec_FTQPurchase * Quebec_FtqCreditRate, 2);
                    quebecFondactionCreditRate = RoundNumber(P_AnnualNumberPayPeriods * Q1_Quebec_FondactionPurchase * Quebec_FondactionCreditRate, 2);
                }
                // Quebec basic tax leaves out the CPP/EI credits and K3P. The variables named with
                // "Rate" hold credit amounts, not rates.
                T4_AnnualBasicProvincialTax = Math.Max(R * A - KP - K1_Quebec_SpecialCredits - QuebecPersonalTaxCredit - quebecFtqCreditRate - quebecFondactionCreditRate, 0);
            }
            else
            {
                // All three credits depend on the province's own tables. Unknown codes get 0 for
                // each, and their rate lookup also gives 0.
                decimal K1_ProvincialPersonalTaxCredit = K1P_Provincial_Personal_Tax_Credit(province, td1_ProvincialClaimCode);
                decimal K2_ProvincialCPPContributionsAndEIPremiumsTaxCredits = K2P_Provincial_CPPContributions_And_EIPremiums_Tax_Credits(province, cppTaxCreditBase, eiTaxCreditBase);
                decimal K4_ProvincialEmploymentCredit = K4P_Employment_Credit(province, A_AnnualTaxableIncome);
                T4_AnnualBasicProvincialTax = Math.Max(V_ProvincialRate * A_AnnualTaxableIncome - KP_ProvincialRateAdjustment - K1_ProvincialPersonalTaxCredit - K2_ProvincialCPPContributionsAndEIPremiumsTaxCredits - K3P_OtherProvincialTaxCredits - K4_ProvincialEmploymentCredit, 0);
            }
            return RoundNumber(T4_AnnualBasicProvincialTax, 2);
        }
        /// <summary>
        /// Unknown codes leave the lists empty and return a rate of 0. Income above the last finite
        /// threshold takes the int.MaxValue bracket.
        /// </summary>
        private static decimal V_Provincial_Tax_Rate(string province, decimal A_AnnualTaxableIncome)
        {
            decimal V_ProvincialRate = 0m;
            List<int> provincialBracketTs = new List<int>();
            List<decimal> provincialBracketRates = new List<decimal>();
            switch (province)
            {
                case "AB":
                    provincialBracketTs = Alberta_BracketThresholds;
                    provincialBracketRates = Alberta_BracketRates;
                    break;
                case "BC":
                    provincialBracketTs = BritishColumbia_BracketThresholds;
                    provincialBracketRates = BritishColumbia_BracketRates;
                    break;
                case "MB":
                    provincialBracketTs = Manitoba_BracketThresholds;
                    provincialBracketRates = Manitoba_BracketRates;
                    break;
                case "NB":
                    provincialBracketTs = NewBrunswick_BracketThresholds;
                    provincialBracketRates = NewBrunswick_BracketRates;
                    break;
                case "NL":
                    provincialBracketTs = NewfoundlandLabrador_BracketThresholds;
                    provincialBracketRates = NewfoundlandLabrador_BracketRates;
                    break;
                case "NS":
                    provincialBracketTs = NovaScotia_BracketThresholds;
                    provincialBracketRates = NovaScotia_BracketRates;
                    break;
                case "NT":
                    provincialBracketTs = NorthwestTerritories_BracketThresholds;
                    provincialBracketRates = NorthwestTerritories_BracketRates;
                    break;
                case "NU":
                    provincialBracketTs = Nunavut_BracketThresholds;
                    provincialBracketRates = Nunavut_BracketRates;
                    break;
                case "ON":
                    provincialBracketTs = Ontario_BracketThresholds;
                    provincialBracketRates = Ontario_BracketRates;
                    break;
                case "PE":
                    provincialBracketTs = PrinceEdwardIsland_BracketThresholds;
                    provincialBracketRates = PrinceEdwardIsland_BracketRates;
                    break;
                case "QC":
                    provincialBracketTs = Quebec_BracketThresholds;
                    provincialBracketRates = Quebec_BracketRates;
                    break;
                case "SK":
                    provincialBracketTs = Saskatchewan_BracketThresholds;
                    provincialBracketRates = Saskatchewan_BracketRates;
                    break;
                case "YT":
                    provincialBracketTs = Yukon_BracketThresholds;
                    provincialBracketRates = Yukon_BracketRates;
                    break;
            }
            for (int i = 0; i < provincialBracketTs.Count; i++)
            {
                if (A_AnnualTaxableIncome <= provincialBracketTs[i])
                {
                    V_ProvincialRate = provincialBracketRates[i];
                    break;
                }
            }
            return V_ProvincialRate;
        }
        /// <summary>
        /// Only "ON" and "PE" have surtax tiers. For any other code the loop does not run and the
        /// result is 0.
        /// </summary>
        private static decimal V1_Provincial_Surtax(string province, decimal T4_AnnualBasicProvincialTax)
        {
            decimal V1_ProvincialSurtax = 0m;
            List<decimal> provinicialSurtaxRates = new List<decimal>();
            List<int> provinicialSurtaxTs = new List<int>();

            switch (province)
            {
                case "ON":
                    provinicialSurtaxRates = Ontario_V1Rates;
                    provinicialSurtaxTs = Ontario_V1Brackets;
                    break;
                case "PE":
                    provinicialSurtaxRates = PrinceEdwardIsland_V1Rates;
                    provinicialSurtaxTs = PrinceEdwardIsland_V1Brackets;
                    break;
            }
            // Each tier past the first adds its rate on tax above the previous threshold. The loop
            // stops at the first threshold the tax does not exceed, after adding that tier. Tax at
            // or below the first threshold adds nothing.
            for (int i = 0; i < provinicialSurtaxTs.Count; i++)
            {
                if (T4_AnnualBasicProvincialTax <= provinicialSurtaxTs[i])
                {
                    if (i > 0)
                    {
                        V1_ProvincialSurtax = V1_ProvincialSurtax + provinicialSurtaxRates[i] * (T4_AnnualBasicProvincialTax - provinicialSurtaxTs[i - 1]);
                    }
                    break;
                }
                else
                {
                    if (i > 0)
                    {
                        V1_ProvincialSurtax = V1_ProvincialSurtax + provinicialSurtaxRates[i] * (T4_AnnualBasicProvincialTax - provinicialSurtaxTs[i - 1]);
                    }
                }
            }
            return RoundNumber(V1_ProvincialSurtax, 2);
        }
        /// <summary>
        /// A tiered extra amount on taxable income for "ON" and "NL". Ontario examples: 22000 gives
        /// 120, 30000 gives 300, 40000 gives min(450, 540) = 450, and 60000 gives 600.
        /// </summary>
        private static decimal V2_Extra_Tax(string province, decimal A_AnnualTaxableIncome)
        {
            decimal v2Extra = 0m;
            if (province == "ON")
            {
                if (A_AnnualTaxableIncome <= 20000)
                {
                    v2Extra = 0;
                }
                else if (A_AnnualTaxableIncome <= 36000)
                {
                    v2Extra = Math.Min(300, 0.06m * (A_AnnualTaxableIncome - 20000));
                }
                else if (A_AnnualTaxableIncome <= 48000)
                {
                    v2Extra = Math.Min(450, 300 + 0.06m * (A_AnnualTaxableIncome - 36000));
                }
                else if (A_AnnualTaxableIncome <= 72000)
                {
                    v2Extra = Math.Min(600, 450 + 0.25m * (A_AnnualTaxableIncome - 48000));
                }
                else if (A_AnnualTaxableIncome <= 200000)
                {
                    v2Extra = Math.Min(750, 600 + 0.25m * (A_AnnualTaxableIncome - 72000));
                }
                else
                {
                    v2Extra = Math.Min(900, 750 + 0.25m * (A_AnnualTaxableIncome - 200000));
                }
            }
            // Each Newfoundland and Labrador band adds 10% of income above its floor, capped at
            // 100 per band, on top of a fixed base. 52000 gives 100, and 57000 gives 100 + 100 =
            // 200.
            if (province == "NL")
            {
                if (A_AnnualTaxableIncome <= 50000)
                {
                    v2Extra = 0;
                }
                else if (A_AnnualTaxableIncome <= 55000)
                {
                    v2Extra = .10m * Math.Min(1000, (A_AnnualTaxableIncome - 50000));
                }
                else if (A_AnnualTaxableIncome <= 60000)
                {
                    v2Extra = 100 + .10m * Math.Min(1000, (A_AnnualTaxableIncome - 55000));
                }
                else if (A_AnnualTaxableIncome <= 65000)
                {
                    v2Extra = 200 + .10m * Math.Min(1000, (A_AnnualTaxableIncome - 60000));
                }
                else if (A_AnnualTaxableIncome <= 70000)
                {
                    v2Extra = 300 + .10m * Math.Min(1000, (A_AnnualTaxableIncome - 65000));
                }
                else if (A_AnnualTaxableIncome <= 75000)
                {
                    v2Extra = 400 + .10m * Math.Min(1000, (A_AnnualTaxableIncome - 70000));
                }
                else if (A_AnnualTaxableIncome <= 80000)
                {
                    v2Extra = 500 + .10m * Math.Min(1000, (A_AnnualTaxableIncome - 75000));
                }
                else if (A_AnnualTaxableIncome <= 100000)
                {
                    v2Extra = 600 + .10m * Math.Min(1000, (A_AnnualTaxableIncome - 80000));
                }
                else if (A_AnnualTaxableIncome <= 125000)
                {
                    v2Extra = 700 + .10m * Math.Min(1000, (A_AnnualTaxableIncome - 100000));
                }
                else if (A_AnnualTaxableIncome <= 175000)
                {
                    v2Extra = 800 + .10m * Math.Min(1000, (A_AnnualTaxableIncome - 125000));
                }
                else if (A_AnnualTaxableIncome <= 250000)
                {
                    v2Extra = 900 + .10m * Math.Min(1000, (A_AnnualTaxableIncome - 175000));
                }
                else if (A_AnnualTaxableIncome <= 300000)
                {
                    v2Extra = 1000 + .10m * Math.Min(1000, (A_AnnualTaxableIncome - 250000));
                }
                else if (A_AnnualTaxableIncome <= 350000)
                {
                    v2Extra = 1100 + .10m * Math.Min(1000, (A_AnnualTaxableIncome - 300000));
                }
                else if (A_AnnualTaxableIncome <= 400000)
                {
                    v2Extra = 1200 + .10m * Math.Min(1000, (A_AnnualTaxableIncome - 350000));
                }
                else if (A_AnnualTaxableIncome <= 450000)
                {
                    v2Extra = 1300 + .10m * Math.Min(1000, (A_AnnualTaxableIncome - 400000));
                }
                else if (A_AnnualTaxableIncome <= 500000)
                {
                    v2Extra = 1400 + .10m * Math.Min(1000, (A_AnnualTaxableIncome - 450000));
                }
                else if (A_AnnualTaxableIncome <= 550000)
                {
                    v2Extra = 1500 + .10m * Math.Min(1000, (A_AnnualTaxableIncome - 500000));
                }
                else if (A_AnnualTaxableIncome <= 600000)
                {
                    v2Extra = 1600 + .10m * Math.Min(1000, (A_AnnualTaxableIncome - 550000));
                }
                else
                {
                    v2Extra = 1700 + .10m * Math.Min(1000, (A_AnnualTaxableIncome - 600000));
                }
            }
            return RoundNumber(v2Extra, 2);

        }
        /// <summary>
        /// Once year-to-date plus this pay's subject wages reach the year's maximum insurable wage,
        /// the full maximum credit base is used. Otherwise the per-pay contribution times the
        /// number of periods is used, capped at that maximum. With 26 periods, a contribution of
        /// 100 and a maximum of 3000, the base is 2600.
        /// </summary>
        private static decimal CalculateBaseAmountForFederalTaxCreditsByWage(
            int annualNumberPayPeriods, 
            decimal thisCheckSubjectWages, 
            decimal ytdSubjectWages, 
            decimal calcWageMax, 
            decimal thisCheckAmount, 
            decimal maxAmountForCreditBase, 
            bool isBonusCheck)
        {
            decimal result = 0m;
            // A bonus contribution is counted once rather than annualised, because the parameter
            // is overwritten with 1.
            if (isBonusCheck == true)
            { 
                // This is a bonus check calculation.
                annualNumberPayPeriods = 1;
            }
            if ((ytdSubjectWages + thisCheckSubjectWages) >= calcWageMax)
            {
                result = maxAmountForCreditBase;
            }
            else
            {
                result = Math.Min((annualNumberPayPeriods * thisCheckAmount), maxAmountForCreditBase);
            }
            return RoundNumber(result, 2);
        }
        /// <summary>
        /// The same pattern as the wage version, but the trigger compares premiums paid against
        /// employeeMax. The cap and the full value come from maxAmountForCreditBase. There is no
        /// bonus flag, so bonus callers still annualise this pay's premium.
        /// </summary>
        private static decimal CalculateBaseAmountForFederalTaxCreditsByDollars(
            int annualNumberPayPeriods, 
            decimal thisCheckAmount, 
            decimal ytdAmount, 
            decimal employeeMax, 
            decimal maxAmountForCreditBase)
        {
            decimal result = 0m;
            if ((ytdAmount + thisCheckAmount) >= employeeMax)
            {
                result = maxAmountForCreditBase;
            }
            else
            {
                result = Math.Min((annualNumberPayPeriods * thisCheckAmount), maxAmountForCreditBase);
            }
            return RoundNumber(result, 2);
        }
        /// <summary>
        /// Tests whether the code occurs as text inside the comma-separated list of thirteen codes,
        /// and does not split the list into separate entries. Codes that fail send the federal
        /// calculation to the outside-Canada surtax and skip provincial tax.
        /// </summary>
        private static bool IsCanadianProvince(string province)
        {
            string provinces = "AB,BC,MB,NB,NL,NS,NT,NU,ON,PE,QC,SK,YT";
            return provinces.Contains(province);
        }
        /// <summary>
        /// Midpoints round away from zero, so 2.345 becomes 2.35 and −2.345 becomes −2.35.
        /// Math.Round's default banker's rounding would give 2.34. Every cent rounding in this
        /// class goes through here.
        /// </summary>
        internal static decimal RoundNumber(decimal Num, int Decs)
        {
            return Math.Round(Num, Decs, MidpointRounding.AwayFromZero);
        }
    }
}
