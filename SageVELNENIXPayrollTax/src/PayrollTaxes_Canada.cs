/*
 * Holds one tax year's Canadian payroll contribution constants (CPP, EI, QPP, Quebec EI and PPIP
 * rates, wage ceilings and dollar maximums) behind read-only properties, and gates two income tax
 * entry points behind an initialization flag. A caller creates an instance, calls Init with the
 * expected handshake, then calls ComputeIncomeTaxes or ComputeIncomeTaxesOnBonus. Each of these
 * forwards every argument unchanged to a static TaxTables_Canada method and returns federal and
 * provincial tax through out parameters. Without a successful Init both return zero instead of
 * failing. The stored constants are not passed into those calls; callers read the properties and
 * pass what they need.
 */
namespace Sage.VELNENIX.PayrollTax
{
    /// <summary>
    /// Every value here is fixed when the instance is created except isInitialized, so each new
    /// instance needs its own Init call before it computes anything.
    /// </summary>
    public class PayrollTaxes_Canada
    {
        #region Private members

        /// <summary>
        /// Set to true only by Init on an exact handshake match and never set back to false; both
        /// compute methods check it and leave their outputs at zero while it is false.
        /// </summary>
        private bool isInitialized = false;

        private int _taxYear    = 2017;
        private string _taxFileVersion = "2017.2";
        /// <summary>
        /// Must keep a two-digit day, separator, two-digit month, separator, year layout, because
        /// TaxFileDate cuts it at fixed positions to build the US form.
        /// </summary>
        private string _taxFileDate = "01/07/2017";

        /// <summary>
        /// Rates are stored as percentages, not fractions: 4.95 means 4.95 per cent, so multiplying
        /// a wage by the raw value would overstate the amount a hundredfold.
        /// </summary>
        private decimal _employeeCPPTaxRate                 = 4.95M;
        private decimal _employeeCPPMaxWage                 = 55300M;
        /// <summary>
        /// The dollar maximum matches the wage ceiling less the 3500 exemption from
        /// CppAnnualBasicExemption, times the rate: (55300 − 3500) × 4.95 % = 2564.10. The three
        /// values are separate literals, so changing one means recomputing the others by hand.
        /// </summary>
        private decimal _employeeCPPMaxDollars              = 2564.10M;
        private decimal _employerCPPTaxRate                 = 4.95M;
        private decimal _employerCPPMaxWage                 = 55300M;
        private decimal _employerCPPMaxDollars              = 2564.10M;

        /// <summary>
        /// EI figures carry no exemption: 51300 × 1.63 % = 836.19.
        /// </summary>
        private decimal _employeeEITaxRate                  = 1.63M;
        private decimal _employeeEIMaxWage                  = 51300M;
        private decimal _employeeEIMaxDollars               = 836.19M;
        /// <summary>
        /// The employer EI rate is 1.4 times the employee rate (1.63 × 1.4 = 2.282), and its
        /// maximum is 51300 × 2.282 % = 1170.666, rounded to 1170.67.
        /// </summary>
        private decimal _employerEITaxRate                  = 2.282M;
        private decimal _employerEIMaxWage                  = 51300M;
        private decimal _employerEIMaxDollars               = 1170.67M;

        /// <summary>
        /// QPP uses the same ceiling and 3500 exemption as CPP with its own rate: (55300 − 3500) ×
        /// 5.4 % = 2797.20.
        /// </summary>
        private decimal _employeeQPPTaxRate                 = 5.4M;
        private decimal _employeeQPPMaxWage                 = 55300M;
        private decimal _employeeQPPMaxDollars              = 2797.20M;
        private decimal _employerQPPTaxRate                 = 5.4M;
        private decimal _employerQPPMaxWage                 = 55300M;
        private decimal _employerQPPMaxDollars              = 2797.20M;

        /// <summary>
        /// The Quebec EI pair keeps the 1.4 employer ratio at a lower rate: 51300 × 1.27 % = 651.51
        /// for the employee and 51300 × 1.778 % = 912.114, rounded to 912.11, for the employer.
        /// </summary>
        private decimal _employeeQuebecEITaxRate            = 1.27M;
        private decimal _employeeQuebecEIMaxWage            = 51300M;
        private decimal _employeeQuebecEIMaxDollars         = 651.51M;
        private decimal _employerQuebecEITaxRate            = 1.778M;
        private decimal _employerQuebecEIMaxWage            = 51300M;
        private decimal _employerQuebecEIMaxDollars         = 912.11M;

        /// <summary>
        /// PPIP maximums are the ceiling times each rate with no exemption: 72500 × 0.548 % =
        /// 397.30 and 72500 × 0.767 % = 556.075, rounded to 556.08.
        /// </summary>
        private decimal _employeePPIPTaxRate                = 0.548M;
        private decimal _employeePPIPMaxWage                = 72500M;
        private decimal _employeePPIPMaxDollars             = 397.30M;
        private decimal _employerPPIPTaxRate                = 0.767M;
        private decimal _employerPPIPMaxWage                = 72500M;
        private decimal _employerPPIPMaxDollars             = 556.08M;

        /// <summary>
        /// Only exposed through its property; nothing in this class reads it.
        /// </summary>
        private decimal _quebecPersonalTaxCreditIndexationFactor = 0.74M;

        #endregion

        #region Public Methods

        /// <summary>
        /// Ignores the instance's _taxYear and answers purely from the argument: each listed year
        /// gets 3500 and every other year, earlier or later, falls to the default and gets 0. A
        /// newly added tax year therefore returns no exemption until a case is added for it.
        /// </summary>
        public decimal CppAnnualBasicExemption(int taxYear)
        {
            switch (taxYear)
            {
                case 2010:
                case 2011:
                case 2012:
                case 2013:
                case 2014:
                case 2015:
                case 2016:
                case 2017:
                    return 3500;
                default:
                    return 0;
            }
        }
        /// <summary>
        /// Only the exact, case-sensitive string turns the flag on; any other value, including
        /// null, leaves the flag as it was, so a later call with a wrong value does not undo an
        /// earlier successful one. No return value or exception tells the caller whether it worked.
        /// </summary>
        public void Init(string handshake)
        {
            if (handshake == "FUZZYSAUSAGE")
                isInitialized = true;
        }

        #endregion

        #region Public Properties

        public string TaxFileVersion
        {
            get { return _taxFileVersion; }
        }
        /// <summary>
        /// Returns the stored date unchanged by default; with isUSDateFormat true it swaps the day
        /// and month fields, so a value laid out as "DD/MM/YYYY" comes back as "MM/DD/YYYY".
        /// </summary>
        public string TaxFileDate(bool isUSDateFormat = false)
        {
            string taxFileDate = _taxFileDate;
            if (isUSDateFormat)
            {
                // Fixed offsets, not a date parse: day at indexes 0–1, month at 3–4 and everything
                // from index 6 as the year; a stored value shorter than six characters would make
                // Substring throw ArgumentOutOfRangeException.
                string taxFileDayOfMonth = taxFileDate.Substring(0, 2);
                string taxFileMonth = taxFileDate.Substring(3, 2);
                string taxFileYear = taxFileDate.Substring(6);

                // The separators are rebuilt as "/" regardless of which separator the stored value
                // used.
                taxFileDate = taxFileMonth + "/" + taxFileDayOfMonth + "/" + taxFileYear;
            }
            return taxFileDate;
        }

        public int TaxYear
        {
            get { return _taxYear; }
        }

        /// <summary>
        /// Each getter hands back its private field unchanged, so the values keep the percentage
        /// and dollar scales described on the fields.
        /// </summary>
        public decimal EmployeeCPPTaxRate
        {
            get { return _employeeCPPTaxRate; }
        }
        public decimal EmployeeCPPMaxWage
        {
            get { return _employeeCPPMaxWage; }
        }
        public decimal EmployeeCPPMaxDollars
        {
            get { return _employeeCPPMaxDollars; }
        }
        public decimal EmployerCPPTaxRate
        {
            get { return _employerCPPTaxRate; }
        }
        public decimal EmployerCPPMaxWage
        {
            get { return _employerCPPMaxWage; }
        }
        public decimal EmployerCPPMaxDollars
        {
            get { return _employerCPPMaxDollars; }
        }

        public decimal EmployeeEITaxRate
        {
            get { return _employeeEITaxRate; }
        }
        public decimal EmployeeEIMaxWage
        {
            get { return _employeeEIMaxWage; }
        }
        public decimal EmployeeEIMaxDollars
        {
            get { return _employeeEIMaxDollars; }
        }
        public decimal EmployerEITaxRate
        {
            get { return _employerEITaxRate; }
        }
        public decimal EmployerEIMaxWage
        {
            get { return _employerEIMaxWage; }
        }
        public decimal EmployerEIMaxDollars
        {
            get { return _employerEIMaxDollars; }
        }

        public decimal EmployeeQPPTaxRate
        {
            get { return _employeeQPPTaxRate; }
        }
        public decimal EmployeeQPPMaxWage
        {
            get { return _employeeQPPMaxWage; }
        }
        public decimal EmployeeQPPMaxDollars
        {
            get { return _employeeQPPMaxDollars; }
        }
        public decimal EmployerQPPTaxRate
        {
            get { return _employerQPPTaxRate; }
        }
        public decimal EmployerQPPMaxWage
        {
            get { return _employerQPPMaxWage; }
        }
        public decimal EmployerQPPMaxDollars
        {
            get { return _employerQPPMaxDollars; }
        }

        public decimal EmployeeQuebecEITaxRate
        {
            get { return _employeeQuebecEITaxRate; }
        }
        public decimal EmployeeQuebecEIMaxWage
        {
            get { return _employeeQuebecEIMaxWage; }
        }
        public decimal EmployeeQuebecEIMaxDollars
        {
            get { return _employeeQuebecEIMaxDollars; }
        }
        public decimal EmployerQuebecEITaxRate
        {
            get { return _employerQuebecEITaxRate; }
        }
        public decimal EmployerQuebecEIMaxWage
        {
            get { return _employerQuebecEIMaxWage; }
        }
        public decimal EmployerQuebecEIMaxDollars
        {
            get { return _employerQuebecEIMaxDollars; }
        }

        public decimal EmployeePPIPTaxRate
        {
            get { return _employeePPIPTaxRate; }
        }
        public decimal EmployeePPIPMaxWage
        {
            get { return _employeePPIPMaxWage; }
        }
        public decimal EmployeePPIPMaxDollars
        {
            get { return _employeePPIPMaxDollars; }
        }
        public decimal EmployerPPIPTaxRate
        {
            get { return _employerPPIPTaxRate; }
        }
        public decimal EmployerPPIPMaxWage
        {
            get { return _employerPPIPMaxWage; }
        }
        public decimal EmployerPPIPMaxDollars
        {
            get { return _employerPPIPMaxDollars; }
        }

        public decimal QuebecPersonalTaxCreditIndexationFactor
        {
            get { return _quebecPersonalTaxCreditIndexationFactor; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// All arguments are passed through to the calculator in the same order, so adding,
        /// removing or reordering a parameter needs the same change in the call below. The PPIP
        /// maximum comes from the caller as employeePPIPMaxDolllars, not from
        /// _employeePPIPMaxDollars.
        /// </summary>
        public void ComputeIncomeTaxes(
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
            decimal C_CanadaPensionPlan, 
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
            out decimal federalTax, out decimal provincialTax)
        {
            // C# requires out parameters to be assigned on every path; these zeros are what the
            // caller receives when Init has not succeeded.
            federalTax = 0M;
            provincialTax = 0M;
            
            // Without a successful Init the static calculator is never reached and both taxes stay
            // 0.
            if (isInitialized)
            {
                // The out parameters are passed straight through, so whatever the calculator
                // assigns replaces the zeros set above.
                TaxTables_Canada.CalculateFederalAndProvincialIncomeTaxes(
                    P_AnnualNumberPayPeriods,
                    I_GrossPay,
                    F_PensionPlanContributions,
                    F1_OtherDeductions,
                    F2_AlimonyPayments,
                    U1_UnionDues,
                    HD_PrescribedZoneDeduction,
                    LCF_LabourSponsoredFunds_FederallyRegistered,
                    LCF_LabourSponsoredFunds_ProvinciallyRegistered,
                    L_AdditionalTax,
                    C_CanadaPensionPlan,
                    EI_EmploymentInsurancePremium,
                    K2Q3_ProvincialParentalInsurancePlanPremium,
                    K3_OtherFederalTaxCredits,
                    K3P_OtherProvincialTaxCredits,
                    td1_FederalClaimCode,
                    td1_ProvincialClaimCode,
                    disabledDependents,
                    E_Quebec_PersonalTaxCredits,
                    F_Quebec_CIPPurchase,
                    J_Quebec_SpecialDeductions,
                    K1_Quebec_SpecialCredits,
                    Q_Quebec_FTQPurchase,
                    Q1_Quebec_FondactionPurchase,
                    L_Quebec_AdditionalTax,
                    cppWages,
                    eiWages,
                    ytdCPPWages,
                    ytdEIWages,
                    ytdPPIPPremiums,
                    ytdQuebecFtqPurchases,
                    ytdQuebecFondactionPurchases,
                    employeePPIPMaxDolllars,
                    province,
                    out federalTax, out provincialTax);
            }
        }

        /// <summary>
        /// Differs from ComputeIncomeTaxes only in its inputs. Pay deductions arrive combined as
        /// F_F2_U1_TaxDeductions, the current bonus and all previous bonuses bring their own gross
        /// and deduction amounts, Quebec pension and CIP amounts are split across current bonus,
        /// previous bonuses and last regular pay, and year-to-date gross wages are added. There are
        /// no separate alimony, union dues, additional tax, Quebec credit or FTQ/Fondaction inputs.
        /// The initialization gate and pass-through flow are the same.
        /// </summary>
        public void ComputeIncomeTaxesOnBonus(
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
            decimal C_CanadaPensionPlan,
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
            out decimal federalTax, out decimal provincialTax)
        {
            // Same zero default as the regular method, so an uninitialized instance reports no tax
            // on the bonus.
            federalTax = 0M;
            provincialTax = 0M;

            if (isInitialized)
            {
                // Arguments are positional and mostly decimal, so their order here must match the
                // calculator's signature exactly; a swap still compiles and silently feeds one
                // amount in place of another.
                TaxTables_Canada.CalculateFederalAndProvincialIncomeTaxesOnBonus(
                    P_AnnualNumberPayPeriods,
                    I_GrossPay,
                    F_F2_U1_TaxDeductions,
                    HD_PrescribedZoneDeduction,
                    LCF_LabourSponsoredFunds_FederallyRegistered,
                    LCF_LabourSponsoredFunds_ProvinciallyRegistered,
                    F1_OtherDeductions,
                    B_GrossForCurrentBonus,
                    F3_TaxDeductionsForCurrentBonus,
                    B1_GrossForAllPreviousBonuses,
                    F4_TaxDeductionsForAllPreviousBonuses,
                    C_CanadaPensionPlan,
                    EI_EmploymentInsurancePremium,
                    K2Q3_ProvincialParentalInsurancePlanPremium,
                    K3_OtherFederalTaxCredits,
                    K3P_OtherProvincialTaxCredits,
                    td1_FederalClaimCode,
                    td1_ProvincialClaimCode,
                    disabledDependents,
                    F_Quebec_PensionPlanContributionsForCurrentBonus,
                    F_Quebec_CIPPurchaseForCurrentBonus,
                    F_Quebec_PensionPlanContributionsForAllPreviousBonuses,
                    F_Quebec_CIPPurchaseForAllPreviousBonuses,
                    F_Quebec_PensionPlanContributionsForLastRegularPay,
                    F_Quebec_CIPPurchaseForLastRegularPay,
                    J_Quebec_SpecialDeductions,
                    cppWages,
                    eiWages,
                    ytdGrossWages,
                    ytdCPPWages,
                    ytdEIWages,
                    ytdPPIPPremiums,
                    employeePPIPMaxDolllars,
                    province,
                    out federalTax, out provincialTax);
            }
        }
        #endregion
    }
}
