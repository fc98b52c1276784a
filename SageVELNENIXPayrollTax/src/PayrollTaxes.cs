using System;

namespace Sage.VELNENIX.PayrollTax
{
    public class PayrollTaxes
    {
        #region Private Member

        /// <summary>
        /// This is per instance, so every new PayrollTaxes needs its own Init call before its
        /// Compute methods return anything but 0.
        /// </summary>
        private bool isInitialized = false;
        
        #endregion Private Member
        /// <summary>
        /// The rate is in percent form, so 0.9 means 0.9%, matching the percent-style FICA rates
        /// below. Years outside 2013 to 2017 get 0, which callers must read as "no rate known", not
        /// as a real rate.
        /// </summary>
        public decimal AdditionalMedicareTaxRate(int taxYear)
        {
            switch (taxYear)
            {
                case 2013:
                case 2014:
                case 2015:
                case 2016:
                case 2017:
                    return .9M;
                default:
                    return 0;
            }
        }
        /// <summary>
        /// This returns 200000 of wages for 2013 to 2017 and 0 otherwise. A 0 here must not be
        /// taken as "applies from the first dollar".
        /// </summary>
        public decimal AdditionalMedicareTaxThreshold(int taxYear)
        {
            switch (taxYear)
            {
                case 2013:
                case 2014:
                case 2015:
                case 2016:
                case 2017:
                    return 200000M;
                default:
                    return 0;
            }
        }
        
        /// <summary>
        /// Must call Init() with the exact handshake to unlock the DLL methods
        /// </summary>
        /// <param name="handshake"></param>
        public void Init(string handshake)
        {
            // Only an exact, case-sensitive match sets the flag. Any other value leaves the state
            // unchanged, including a wrong string after a successful call, so the library stays
            // unlocked. Until then every Compute method returns 0.
            if (handshake == "FUZZYSAUSAGE")
            {
                isInitialized = true;
            }
        }
        
        #region Properties

        /// <summary>
        /// TaxYear reports this field. ComputeFederalTax uses the previous table for a check dated
        /// in an earlier year.
        /// </summary>
        private int _taxYear = 2017;

        /// <summary>
        /// Retrieve the version number for the tax table
        /// </summary>
        public string TaxFileVersion { get { return _taxFileVersion; } }
        private string _taxFileVersion = "2017.5";

        /// <summary>
        /// Retrieve the date for the tax table
        /// </summary>
        public string TaxFileDate { get { return _taxFileDate; } }
        private string _taxFileDate = "07/01/2017";

        /// <summary>
        /// Retrieve the year for the tax table
        /// </summary>
        public int TaxYear { get { return _taxYear; } }

        /// <summary>
        /// Retrieve the Social Security tax rate for employees
        /// </summary>
        public decimal EmployeeSocialSecurityTaxRate { get { return _employeeSocialSecurityTaxRate; } }
        /// <summary>
        /// Rates are stored as percents (6.2 means 6.2%), unlike the fractional hourly rates (0.05)
        /// in the Compute methods. Divide by 100 before multiplying wages.
        /// </summary>
        private decimal _employeeSocialSecurityTaxRate = 6.2M;

        /// <summary>
        /// Retrieve the maximum wages subject to Social Security tax for employees
        /// </summary>
        public decimal EmployeeSocialSecurityMaxWage { get { return _employeeSocialSecurityMaxWage; } }
        private decimal _employeeSocialSecurityMaxWage = 127200M;

        /// <summary>
        /// Retrieve the maximum Social Security tax dollars for employees
        /// </summary>
        public decimal EmployeeSocialSecurityMaxDollars { get { return _employeeSocialSecurityMaxDollars; } }
        /// <summary>
        /// This is the wage base times the rate: 127200 × 6.2% = 7886.40. Keep it in step if either
        /// value changes.
        /// </summary>
        private decimal _employeeSocialSecurityMaxDollars = 7886.40M;

        /// <summary>
        /// Retrieve the Social Security tax rate for employers
        /// </summary>
        public decimal EmployerSocialSecurityTaxRate { get { return _employerSocialSecurityTaxRate; } }
        private decimal _employerSocialSecurityTaxRate = 6.2M;

        /// <summary>
        /// Retrieve the maximum wages subject to Social Security tax for employers
        /// </summary>
        public decimal EmployerSocialSecurityMaxWage { get { return _employerSocialSecurityMaxWage; } }
        private decimal _employerSocialSecurityMaxWage = 127200M;

        /// <summary>
        /// Retrieve the maximum Social Security tax dollars for employers
        /// </summary>
        public decimal EmployerSocialSecurityMaxDollars { get { return _employerSocialSecurityMaxDollars; } }
        /// <summary>
        /// The same product as for the employee: 127200 × 6.2% = 7886.40.
        /// </summary>
        private decimal _employerSocialSecurityMaxDollars = 7886.40M;

        /// <summary>
        /// Retrieve the Medicare tax rate for employees
        /// </summary>
        public decimal EmployeeMedicareTaxRate { get { return _employeeMedicareTaxRate; } }
        private decimal _employeeMedicareTaxRate = 1.45M;

        /// <summary>
        /// Retrieve the maximum wages subject to Medicare tax for employees
        /// </summary>
        public decimal EmployeeMedicareMaxWage { get { return _employeeMedicareMaxWage; } }
        /// <summary>
        /// Zero here means no wage cap. Medicare has no maximum, unlike Social Security.
        /// </summary>
        private decimal _employeeMedicareMaxWage = 0;

        /// <summary>
        /// Retrieve the maximum Medicare tax dollars for employees
        /// </summary>
        public decimal EmployeeMedicareMaxDollars { get { return _employeeMedicareMaxDollars; } }

        /// <summary>
        /// Zero here means no dollar cap, following the uncapped wage base.
        /// </summary>
        private decimal _employeeMedicareMaxDollars = 0;

        /// <summary>
        /// Retrieve the Medicare tax rate for employers
        /// </summary>
        public decimal EmployerMedicareTaxRate { get { return _employerMedicareTaxRate; } }
        private decimal _employerMedicareTaxRate = 1.45M;

        /// <summary>
        /// Retrieve the maximum wages subject to Medicare tax for employers
        /// </summary>
        public decimal EmployerMedicareMaxWage { get { return _employerMedicareMaxWage; } }

        /// <summary>
        /// Zero means uncapped, as on the employee side.
        /// </summary>
        private decimal _employerMedicareMaxWage = 0;

        /// <summary>
        /// Retrieve the maximum Medicare tax dollars for employers
        /// </summary>
        public decimal EmployerMedicareMaxDollars { get { return _employerMedicareMaxDollars; } }

        /// <summary>
        /// Zero means no dollar cap for the employer share.
        /// </summary>
        private decimal _employerMedicareMaxDollars = 0;
        
        #endregion Properties

        /// <summary>
        /// Compute an employee's Federal withholding tax
        /// </summary>
        /// <param name="checkDate">
        /// This is employee's check date
        /// </param>
        /// <param name="payType">
        /// This is employee's pay type (1 = Salary, 2 = Hourly)
        /// </param>
        /// <param name="grossPay">
        /// This is employee's gross pay for the check's pay period
        /// </param>
        /// <param name="fixedRate">
        /// Fixed tax amount used for this employee, if any
        /// </param>
        /// <param name="annualNumberPayPeriods">
        /// This is the number of times per year this employee is paid (calcuated by Payroll)
        /// </param>
        /// <param name="maritalStatus">
        /// This is employee's marital status for tax purposes
        /// </param>
        /// <param name="federalAllowances">
        /// This is employee's number of federal tax allowances
        /// </param>
        /// <param name="additionalFederalWithholding">
        /// This is the additional amount employee wants withheld from each paycheck (manual amount entered via Employee Maintenance)
        /// </param>
        public decimal ComputeFederalTax(string checkDate, int payType, decimal grossPay, decimal fixedRate, int annualNumberPayPeriods, int maritalStatus, int federalAllowances, decimal additionalFederalWithholding)
        {
            decimal taxWH = 0;

            // Check if this DLL is initialized; if no, just return 0
            if (!isInitialized)
            {
                return 0;
            }
            // Check to see if a fixed tax amount is used for this employee
            if (fixedRate > 0)
            {
                taxWH = fixedRate;
            }
            else
            {
                if (payType == 2)       // Hourly employees use a flat 25%
                {
                    // Hourly pay ignores allowances, marital status and pay periods. For example,
                    // grossPay 1000 gives 250.00.
                    taxWH = RoundNumber((grossPay * 0.25M), 2);
                }
                else
                {
                    // Salaried employees go through the table with pay periods, marital status and
                    // allowances. A check dated before the tax year uses the previous table.
                    DateTime paidOn;
                    if (DateTime.TryParse(checkDate, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out paidOn) && paidOn.Year < _taxYear)
                        taxWH = TaxTables.Federal_PreviousTable(grossPay, annualNumberPayPeriods, maritalStatus, federalAllowances);
                    else
                        taxWH = TaxTables.Federal_CurrentTable(grossPay, annualNumberPayPeriods, maritalStatus, federalAllowances);
                }
            }
            //Additional Federal Withholding is added after rounding
            taxWH = RoundNumber(taxWH + additionalFederalWithholding, 2);
            return taxWH;
        }

        /// <summary>
        /// Retrieve the State list elements from payroll
        /// </summary>
        /// <param name="checkDate">
        /// This is employee's check date
        /// </param>
        /// <param name="payType">
        /// This is employee's pay type (1 = Salary, 2 = Hourly)
        /// </param>
        /// <param name="taxState">
        /// This is the state where employee resides (2-Letter code)
        /// </param>
        /// <param name="grossPay">
        /// This is employee's gross pay for the check's pay period
        /// </param>
        /// <param name="fixedRate">
        /// Fixed tax amount used for this employee, if any
        /// </param>
        /// <param name="federalWithholding">
        /// This is the amount of Federal income tax withheld from employee's paycheck
        /// </param>
        /// <param name="thisCheckFica">
        /// This is the amount of Social Security and Medicare tax withheld from employee's paycheck
        /// </param>
        /// <param name="ytdFica">
        /// This is the amount of YTD Social Security and Medicare tax withheld from employee's paycheck
        /// </param>
        /// <param name="annualNumberPayPeriods">
        /// This is the number of times per year this employee is paid (calcuated by Payroll)
        /// </param>
        /// <param name="maritalStatus">
        /// This is employee's marital status for tax purposes
        /// </param>
        /// <param name="stateAllowances">
        /// This is employee's number of State tax allowances
        /// </param>
        /// <param name="additionalStateAllowances">
        /// This is employee's number of additional State tax allowances
        /// </param>
        /// <param name="additionalStateWithholding">
        /// This is the additional amount employee wants withheld from each paycheck (manual amount entered via Employee Maintenance)
        /// </param>
        public decimal ComputeStateTax(string checkDate, int payType, string taxState, decimal grossPay, decimal fixedRate, decimal federalWithholding, decimal thisCheckFica, decimal ytdFica, int annualNumberPayPeriods, int maritalStatus, int stateAllowances, int additionalStateAllowances, decimal additionalStateWithholding, int tableNumber, decimal employeeNumber)
        {
            decimal taxWH = 0;
            // This is only true on the "MD_DE" path. Plain "MD" passes false explicitly, so the
            // Maryland table is told which variant to apply.
            bool isMarylandAndDelaware = false;

            // Check if this DLL is initialized; if no, just return 0
            if (!isInitialized)
            {
                return 0;
            }
            try
            {
                switch (taxState)
                {
                    case "AL":      // Alabama
                        // Each state follows the same precedence: a fixed amount above zero, then
                        // the hourly flat rate where the state has one, then the table. States
                        // without an hourly branch send hourly employees through the table too.
                        if (fixedRate > 0)          // Check to see if a fixed tax amount is used for this employee
                        {
                            taxWH = fixedRate;
                        }
                        else if (payType == 2)      // Hourly employees use a flat 5%
                        {
                            taxWH = RoundNumber((grossPay * 0.05M), 2);
                        }
                        else
                        {
                            // Alabama, Iowa, Missouri and Oregon receive federalWithholding. In
                            // those states the federal amount must be computed before the state
                            // tax.
                            taxWH = TaxTables.Alabama(grossPay, annualNumberPayPeriods, tableNumber, stateAllowances, federalWithholding);
                        }
                        break;
                    case "AR":      // Arkansas
                        if (fixedRate > 0)          // Check to see if a fixed tax amount is used for this employee
                        {
                            taxWH = fixedRate;
                        }
                        else if (payType == 2)      // Hourly employees use a flat 6.9%
                        {
                            taxWH = RoundNumber((grossPay * 0.069M), 2);
                        }
                        else
                        {
                            taxWH = TaxTables.Arkansas(grossPay, annualNumberPayPeriods, stateAllowances);
                        }
                        break;
                    case "AZ":      // Arizona
                        // Arizona and Mississippi (below) pass fixedRate straight into the table,
                        // so any fixed-amount handling for them happens in TaxTables. The hourly
                        // flat rate never applies to them.
                        taxWH = TaxTables.Arizona(grossPay, fixedRate);
                        break;
                    case "CA":      // California
                        if (fixedRate > 0)          // Check to see if a fixed tax amount is used for this employee
                        {
                            taxWH = fixedRate;
                        }
                        else if (payType == 2)      // Hourly employees use a flat 10.23%
                        {
                            taxWH = RoundNumber((grossPay * 0.1023M), 2);
                        }
                        else
                        {
                            taxWH = TaxTables.California(grossPay, annualNumberPayPeriods, maritalStatus, stateAllowances, additionalStateAllowances);
                        }
                        break;
                    case "CO":      // Colorado
                        if (fixedRate > 0)          // Check to see if a fixed tax amount is used for this employee
                        {
                            taxWH = fixedRate;
                        }
                        else if (payType == 2)      // Hourly employees use a flat 4.63%
                        {
                            // Colorado rounds to 0 decimals, unlike the 2-decimal states. For
                            // example, 1000 × 0.0463 = 46.30 becomes 46. ID, KS, MD, ME, MN, MO,
                            // MT, NC, ND and OR hourly results are also whole dollars.
                            taxWH = RoundNumber((grossPay * 0.0463M), 0);
                        }
                        else
                        {
                            taxWH = TaxTables.Colorado(grossPay, annualNumberPayPeriods, maritalStatus, stateAllowances);
                        }
                        break;
                    case "CT":      // Connecticut
                        if (fixedRate > 0)          // Check to see if a fixed tax amount is used for this employee
                        {
                            taxWH = fixedRate;
                        }
                        else
                        {
                            taxWH = TaxTables.Connecticut(grossPay, annualNumberPayPeriods, tableNumber);
                        }
                        break;
                    case "DC":      // District of Columbia
                        if (fixedRate > 0)          // Check to see if a fixed tax amount is used for this employee
                        {
                            taxWH = fixedRate;
                        }
                        else
                        {
                            taxWH = TaxTables.DistrictOfColumbia(grossPay, annualNumberPayPeriods, maritalStatus, stateAllowances);
                        }
                        break;
                    case "DE":      // Delaware
                        if (fixedRate > 0)          // Check to see if a fixed tax amount is used for this employee
                        {
                            taxWH = fixedRate;
                        }
                        else
                        {
                            taxWH = TaxTables.Delaware(grossPay, annualNumberPayPeriods, maritalStatus, stateAllowances);
                        }
                        break;
                    case "GA":      // Georgia
                        if (fixedRate > 0)          // Check to see if a fixed tax amount is used for this employee
                        {
                            taxWH = fixedRate;
                        }
                        else
                        {
                            taxWH = TaxTables.Georgia(grossPay, annualNumberPayPeriods, maritalStatus, stateAllowances, additionalStateAllowances);
                        }
                        break;
                    case "HI":      // Hawaii
                        if (fixedRate > 0)          // Check to see if a fixed tax amount is used for this employee
                        {
                            taxWH = fixedRate;
                        }
                        else
                        {
                            taxWH = TaxTables.Hawaii(grossPay, annualNumberPayPeriods, maritalStatus, stateAllowances, additionalStateAllowances);
                        }
                        break;
                    case "IA":      // Iowa
                        if (fixedRate > 0)          // Check to see if a fixed tax amount is used for this employee
                        {
                            taxWH = fixedRate;
                        }
                        else
                        {
                            taxWH = TaxTables.Iowa(grossPay, annualNumberPayPeriods, stateAllowances, federalWithholding);
                        }
                        break;
                    case "ID":      // Idaho
                        if (fixedRate > 0)          // Check to see if a fixed tax amount is used for this employee
                        {
                            taxWH = fixedRate;
                        }
                        else if (payType == 2)      // Hourly employees use a flat 7.4%
                        {
                            taxWH = RoundNumber((grossPay * 0.074M), 0);
                        }
                        else
                        {
                            taxWH = TaxTables.Idaho(grossPay, annualNumberPayPeriods, maritalStatus, stateAllowances);
                        }
                        break;
                    case "IL":      // Illinois
                        if (fixedRate > 0)          // Check to see if a fixed tax amount is used for this employee
                        {
                            taxWH = fixedRate;
                        }
                        else
                        {
                            taxWH = TaxTables.Illinois(grossPay, annualNumberPayPeriods, stateAllowances, additionalStateAllowances);
                        }
                        break;
                    case "IN":      // Indiana
                        if (fixedRate > 0)          // Check to see if a fixed tax amount is used for this employee
                        {
                            taxWH = fixedRate;
                        }
                        else
                        {
                            taxWH = TaxTables.Indiana(grossPay, annualNumberPayPeriods, stateAllowances, additionalStateAllowances);
                        }
                        break;
                    case "KS":      // Kansas
                        if (fixedRate > 0)          // Check to see if a fixed tax amount is used for this employee
                        {
                            taxWH = fixedRate;
                        }
                        else if (payType == 2)      // Hourly employees use a flat 5%
                        {
                            taxWH = RoundNumber((grossPay * 0.05M), 0);
                        }
                        else
                        {
                            taxWH = TaxTables.Kansas(grossPay, annualNumberPayPeriods, maritalStatus, stateAllowances);
                        }
                        break;
                    case "KY":      // Kentucky
                        if (fixedRate > 0)          // Check to see if a fixed tax amount is used for this employee
                        {
                            taxWH = fixedRate;
                        }
                        else
                        {
                            taxWH = TaxTables.Kentucky(grossPay, annualNumberPayPeriods, stateAllowances);
                        }
                        break;
                    case "LA":      // Louisiana
                        if (fixedRate > 0)          // Check to see if a fixed tax amount is used for this employee
                        {
                            taxWH = fixedRate;
                        }
                        else
                        {
                            taxWH = TaxTables.Louisiana(grossPay, annualNumberPayPeriods, stateAllowances, additionalStateAllowances);
                        }
                        break;
                    case "MA":      // Massachusetts
                        if (fixedRate > 0)          // Check to see if a fixed tax amount is used for this employee
                        {
                            taxWH = fixedRate;
                        }
                        else
                        {
                            // Massachusetts is the only state given both this check's and the
                            // year-to-date FICA, so the table can take FICA into account.
                            taxWH = TaxTables.Massachusetts(grossPay, annualNumberPayPeriods, maritalStatus, stateAllowances, ytdFica, thisCheckFica);
                        }
                        break;
                    case "MD":      // Maryland
                        if (fixedRate > 0)          // Check to see if a fixed tax amount is used for this employee
                        {
                            taxWH = fixedRate;
                        }
                        else if (payType == 2)      // Hourly employees use the flat 7.5% + Local tax rate difference from County code 10
                        {
                            decimal MDCounty10 = TaxTables.Maryland_GetLocalTaxRateForCounty(10);
                            decimal empLocalRate = TaxTables.Maryland_GetLocalTaxRateForCounty(tableNumber);
                            // Hourly Maryland is 7.5% plus the employee's county rate minus county
                            // 10's rate. That difference is added to the fraction, so the county
                            // rates must be in the same fractional form, not percent. If the
                            // employee's county rate is above county 10's, the total rises above
                            // 7.5%; if below, it falls. The result is rounded to whole dollars.
                            taxWH = RoundNumber((grossPay * (0.075M + (empLocalRate - MDCounty10))), 0);
                        }
                        else
                        {
                            // calculate as MD
                            isMarylandAndDelaware = false;
                            taxWH = TaxTables.Maryland(grossPay, annualNumberPayPeriods, maritalStatus, stateAllowances, tableNumber, employeeNumber, isMarylandAndDelaware);
                        }
                        break;
                    // This is a separate code from "MD" and has no fixed-amount or hourly branch.
                    // It always goes to the Maryland table with the flag set, so a fixedRate
                    // passed here is ignored.
                    case "MD_DE":      // Maryland
                        // calculate as MD - Specia Logics
                        isMarylandAndDelaware = true;
                        taxWH = TaxTables.Maryland(grossPay, annualNumberPayPeriods, maritalStatus, stateAllowances, tableNumber, employeeNumber, isMarylandAndDelaware);
                        break;
                    case "ME":      // Maine
                        if (fixedRate > 0)          // Check to see if a fixed tax amount is used for this employee
                        {
                            taxWH = fixedRate;
                        }
                        else if (payType == 2)      // Hourly employees use a flat 5%
                        {
                            taxWH = RoundNumber((grossPay * 0.05M), 0);
                        }
                        else
                        {
                            taxWH = TaxTables.Maine(grossPay, annualNumberPayPeriods, maritalStatus, stateAllowances);
                        }
                        break;
                    case "MI":      // Michigan
                        if (fixedRate > 0)          // Check to see if a fixed tax amount is used for this employee
                        {
                            taxWH = fixedRate;
                        }
                        else if (payType == 2)      // Hourly employees use a flat 4.25%
                        {
                            taxWH = RoundNumber((grossPay * 0.0425M), 2);
                        }
                        else
                        {
                            taxWH = TaxTables.Michigan(grossPay, annualNumberPayPeriods, stateAllowances);
                        }
                        break;
                    case "MN":      // Minnesota
                        if (fixedRate > 0)          // Check to see if a fixed tax amount is used for this employee
                        {
                            taxWH = fixedRate;
                        }
                        else if (payType == 2)      // Hourly employees use a flat 6.25%
                        {
                            taxWH = RoundNumber((grossPay * 0.0625M), 0);
                        }
                        else
                        {
                            taxWH = TaxTables.Minnesota(grossPay, annualNumberPayPeriods, maritalStatus, stateAllowances);
                        }
                        break;
                    case "MO":      // Missouri
                        if (fixedRate > 0)          // Check to see if a fixed tax amount is used for this employee
                        {
                            taxWH = fixedRate;
                        }
                        else if (payType == 2)      // Hourly employees use a flat 6%
                        {
                            taxWH = RoundNumber((grossPay * 0.06M), 0);
                        }
                        else
                        {
                            taxWH = TaxTables.Missouri(grossPay, annualNumberPayPeriods, maritalStatus, stateAllowances, federalWithholding);
                        }
                        break;
                    case "MS":      // Mississippi
                        // Like Arizona, fixedRate is passed to the table and payType is not
                        // consulted.
                        taxWH = TaxTables.Mississippi(grossPay, annualNumberPayPeriods, maritalStatus, fixedRate);
                        break;
                    case "MT":      // Montana
                        if (fixedRate > 0)          // Check to see if a fixed tax amount is used for this employee
                        {
                            taxWH = fixedRate;
                        }
                        else if (payType == 2)      // Hourly employees use a flat 6%
                        {
                            taxWH = RoundNumber((grossPay * 0.06M), 0);
                        }
                        else
                        {
                            taxWH = TaxTables.Montana(grossPay, annualNumberPayPeriods, stateAllowances);
                        }
                        break;
                    case "NC":      // North Carolina
                        if (fixedRate > 0)          // Check to see if a fixed tax amount is used for this employee
                        {
                            taxWH = fixedRate;
                        }
                        else if (payType == 2)      // Hourly employees use a flat 5.599%
                        {
                            taxWH = RoundNumber((grossPay * 0.05599M), 0);
                        }
                        else
                        {
                            taxWH = TaxTables.NorthCarolina(grossPay, annualNumberPayPeriods, maritalStatus, stateAllowances);
                        }
                        break;
                    case "ND":      // North Dakota
                        if (fixedRate > 0)          // Check to see if a fixed tax amount is used for this employee
                        {
                            taxWH = fixedRate;
                        }
                        else if (payType == 2)      // Hourly employees use a flat 1.84%
                        {
                            taxWH = RoundNumber((grossPay * 0.0184M), 0);
                        }
                        else
                        {
                            taxWH = TaxTables.NorthDakota(grossPay, annualNumberPayPeriods, maritalStatus, stateAllowances);
                        }
                        break;
                    case "NE":      // Nebraska
                        if (fixedRate > 0)          // Check to see if a fixed tax amount is used for this employee
                        {
                            taxWH = fixedRate;
                        }
                        else if (payType == 2)      // Hourly employees use a flat 5%
                        {
                            taxWH = RoundNumber((grossPay * 0.05M), 2);
                        }
                        else
                        {
                            taxWH = TaxTables.Nebraska(grossPay, annualNumberPayPeriods, maritalStatus, stateAllowances);
                        }
                        break;
                    case "NJ":      // New Jersey
                        if (fixedRate > 0)          // Check to see if a fixed tax amount is used for this employee
                        {
                            taxWH = fixedRate;
                        }
                        else
                        {
                            taxWH = TaxTables.NewJersey(grossPay, annualNumberPayPeriods, maritalStatus, stateAllowances, tableNumber);
                        }
                        break;
                    case "NM":      // New Mexico
                        if (fixedRate > 0)          // Check to see if a fixed tax amount is used for this employee
                        {
                            taxWH = fixedRate;
                        }
                        else if (payType == 2)      // Hourly employees use a flat 4.9%
                        {
                            taxWH = RoundNumber((grossPay * 0.049M), 2);
                        }
                        else
                        {
                            taxWH = TaxTables.NewMexico(grossPay, annualNumberPayPeriods, maritalStatus, stateAllowances);
                        }
                        break;
                    case "NY":      // New York
                        if (fixedRate > 0)          // Check to see if a fixed tax amount is used for this employee
                        {
                            taxWH = fixedRate;
                        }
                        else if (payType == 2)      // Hourly employees use a flat 9.62%
                        {
                            taxWH = RoundNumber((grossPay * 0.0962M), 2);
                        }
                        else
                        {
                            taxWH = TaxTables.NewYork(grossPay, annualNumberPayPeriods, maritalStatus, stateAllowances);
                        }
                        break;
                    case "OH":      // Ohio
                        if (fixedRate > 0)          // Check to see if a fixed tax amount is used for this employee
                        {
                            taxWH = fixedRate;
                        }
                        else
                        {
                            taxWH = TaxTables.Ohio(grossPay, annualNumberPayPeriods, stateAllowances);
                        }
                        break;
                    case "OK":      // Oklahoma
                        if (fixedRate > 0)          // Check to see if a fixed tax amount is used for this employee
                        {
                            taxWH = fixedRate;
                        }
                        else
                        {
                            taxWH = TaxTables.Oklahoma(grossPay, annualNumberPayPeriods, maritalStatus, stateAllowances);
                        }
                        break;
                    case "OR":      // Oregon
                        if (fixedRate > 0)          // Check to see if a fixed tax amount is used for this employee
                        {
                            taxWH = fixedRate;
                        }
                        else if (payType == 2)      // Hourly employees use a flat 9%
                        {
                            taxWH = RoundNumber((grossPay * 0.09M), 0);
                        }
                        else
                        {
                            taxWH = TaxTables.Oregon(grossPay, annualNumberPayPeriods, maritalStatus, stateAllowances, federalWithholding);
                        }
                        break;
                    case "PA":      // Pennsylvania
                        if (fixedRate > 0)          // Check to see if a fixed tax amount is used for this employee
                        {
                            taxWH = fixedRate;
                        }
                        else
                        {
                            taxWH = TaxTables.Pennsylvania(grossPay);
                        }
                        break;
                    case "PR":      // Puerto Rico
                        if (fixedRate > 0)          // Check to see if a fixed tax amount is used for this employee
                        {
                            taxWH = fixedRate;
                        }
                        else
                        {
                            taxWH = TaxTables.PuertoRico(grossPay, annualNumberPayPeriods, maritalStatus, stateAllowances, additionalStateAllowances, tableNumber);
                        }
                        break;
                    case "RI":      // Rhode Island
                        if (fixedRate > 0)          // Check to see if a fixed tax amount is used for this employee
                        {
                            taxWH = fixedRate;
                        }
                        else if (payType == 2)      // Hourly employees use a flat 5.99%
                        {
                            taxWH = RoundNumber((grossPay * 0.0599M), 2);
                        }
                        else
                        {
                            taxWH = TaxTables.RhodeIsland(grossPay, annualNumberPayPeriods, maritalStatus, stateAllowances);
                        }
                        break;
                    case "SC":      // South Carolina
                        if (fixedRate > 0)          // Check to see if a fixed tax amount is used for this employee
                        {
                            taxWH = fixedRate;
                        }
                        else
                        {
                            taxWH = TaxTables.SouthCarolina(grossPay, annualNumberPayPeriods, stateAllowances);
                        }
                        break;
                    case "UT":      // Utah
                        if (fixedRate > 0)          // Check to see if a fixed tax amount is used for this employee
                        {
                            taxWH = fixedRate;
                        }
                        else
                        {
                            taxWH = TaxTables.Utah(grossPay, annualNumberPayPeriods, maritalStatus, stateAllowances);
                        }
                        break;
                    case "VA":      // Virginia
                        if (fixedRate > 0)          // Check to see if a fixed tax amount is used for this employee
                        {
                            taxWH = fixedRate;
                        }
                        else
                        {
                            taxWH = TaxTables.Virginia(grossPay, annualNumberPayPeriods, stateAllowances, additionalStateAllowances);
                        }
                        break;
                    case "VT":      // Vermont
                        if (fixedRate > 0)          // Check to see if a fixed tax amount is used for this employee
                        {
                            taxWH = fixedRate;
                        }
                        else if (payType == 2)      // Hourly employees use a flat 6%
                        {
                            taxWH = RoundNumber((grossPay * 0.06M), 2);
                        }
                        else
                        {
                            taxWH = TaxTables.Vermont(grossPay, annualNumberPayPeriods, maritalStatus, stateAllowances);
                        }
                        break;
                    case "WI":      // Wisconsin
                        if (fixedRate > 0)          // Check to see if a fixed tax amount is used for this employee
                        {
                            taxWH = fixedRate;
                        }
                        else
                        {
                            taxWH = TaxTables.Wisconsin(grossPay, annualNumberPayPeriods, maritalStatus, stateAllowances);
                        }
                        break;
                    case "WV":      // West Virginia
                        if (fixedRate > 0)          // Check to see if a fixed tax amount is used for this employee
                        {
                            taxWH = fixedRate;
                        }
                        else
                        {
                            taxWH = TaxTables.WestVirginia(grossPay, annualNumberPayPeriods, maritalStatus, stateAllowances);
                        }
                        break;
                    // A state not listed here, including a lowercase code, falls through with no
                    // income tax. The switch is case-sensitive and has no lookup fallback.
                    default:
                        taxWH = 0;
                        break;
                }
            }
            catch (Exception ex)
            {
                // The new exception keeps the message of the caught one and holds the caught
                // exception as its inner exception. Callers see the type Exception whatever was
                // thrown by the tables.
                throw new Exception(ex.Message, ex);
            }

            //Additional State Withholding is added after rounding
            taxWH = RoundNumber(taxWH + additionalStateWithholding, 2);
            return taxWH;
        }
        /// <summary>
        /// Compute an employee's New York City tax
        /// </summary>
        /// <param name="checkDate">
        /// This is employee's check date
        /// </param>        
        /// <param name="isResident">
        /// True =  employee resides in New York City
        /// False = employee non-residing in NYC, but working in the city
        /// </param>
        /// <param name="payType">
        /// This is employee's pay type (1 = Salary, 2 = Hourly)
        /// </param>
        /// <param name="grossPay">
        /// This is employee's gross pay for the check's pay period
        /// </param>
        /// <param name="annualNumberPayPeriods">
        /// This is the number of times per year this employee is paid (calcuated by Payroll)
        /// </param>
        /// <param name="maritalStatus">
        /// This is employee's marital status for tax purposes
        /// </param>
        /// <param name="stateAllowances">
        /// This is employee's number of State tax allowances
        /// </param>
        public decimal ComputeNewYorkCityTax(string checkDate, bool isResident, int payType, decimal grossPay, int annualNumberPayPeriods, int maritalStatus, int stateAllowances)
        {
            decimal taxWH = 0;

            // Check if this DLL is initialized; if no, just return 0
            if (!isInitialized)
            {
                return 0;
            }
            // Hourly NYC tax uses 4.25% whether or not the employee is a resident. Residency only
            // affects the salaried table path. Unlike the federal and state methods, there is no
            // fixed amount and no additional withholding here.
            if (payType == 2)       // Hourly employees use a flat 4.25% (same as Michigan)
            {
                taxWH = RoundNumber((grossPay * 0.0425M), 2);
            }
            else
            {
                // The table result is returned without the extra rounding step that the federal
                // and state methods apply.
                taxWH = TaxTables.NewYorkCity(isResident, grossPay, annualNumberPayPeriods, maritalStatus, stateAllowances);
            }
            return taxWH;
        }
        /// <summary>
        /// Compute an employee's Yonkers tax
        /// </summary>
        /// <param name="checkDate">
        /// This is employee's check date
        /// </param>        
        /// <param name="isResident">
        /// True =  employee resides in Yonkes
        /// False = employee non-residing in Yonkers, but working in the city
        /// </param>
        /// <param name="payType">
        /// This is employee's pay type (1 = Salary, 2 = Hourly)
        /// </param>
        /// <param name="grossPay">
        /// This is employee's gross pay for the check's pay period
        /// </param>
        /// <param name="annualNumberPayPeriods">
        /// This is the number of times per year this employee is paid (calcuated by Payroll)
        /// </param>
        /// <param name="maritalStatus">
        /// This is employee's marital status for tax purposes
        /// </param>
        /// <param name="stateAllowances">
        /// This is employee's number of State tax allowances
        /// </param>
        public decimal ComputeYonkersCityTax(string checkDate, bool isResident, int payType, decimal grossPay, int annualNumberPayPeriods, int maritalStatus, int stateAllowances)
        {
            decimal taxWH = 0;

            // Check if this DLL is initialized; if no, just return 0
            if (!isInitialized)
            {
                return 0;
            }
            // The hourly flat rate depends on residency. For a resident, 1000 × 0.0161135 =
            // 16.1135, which rounds to 16.11. For a non-resident, 1000 × 0.005 = 5.00.
            if (payType == 2)       // Hourly employees use a flat rate
            {
                if (isResident)
                {
                    taxWH = RoundNumber((grossPay * 0.0161135M), 2);
                }
                else
                {
                    taxWH = RoundNumber((grossPay * 0.005M), 2);
                }
            }
            else
            {
                // Salaried Yonkers tax comes from the table with residency, and the result is not
                // re-rounded here.
                taxWH = TaxTables.YonkersCity(isResident, grossPay, annualNumberPayPeriods, maritalStatus, stateAllowances);
            }
            return taxWH;
        }

        /// <summary>
        /// Main rounding function
        /// </summary>
        /// <param name="Num">Number to be rounded</param>
        /// <param name="Decs">Number of decimals to round to</param>
        internal static decimal RoundNumber(decimal Num, int Decs)
        {
            // Midpoints round away from zero, so 2.345 becomes 2.35 and 2.5 becomes 3.
            // Math.Round's default banker's rounding would give 2.34 and 2. Every withholding
            // figure here goes through this method, so changing the mode changes cents on checks.
            return Math.Round(Num, Decs, MidpointRounding.AwayFromZero);
        }
    }
}
