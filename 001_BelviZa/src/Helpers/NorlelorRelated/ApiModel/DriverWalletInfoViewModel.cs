using System;

namespace BelviZa.Helpers.NorlelorRelated.ApiModel
{
    /// <summary>
    /// Wallet summary for the driver; carries only the current balance.
    /// </summary>
    public class DriverWalletInfoViewModel
    {
        public decimal Balance { get; set; }
    }

    /// <summary>
    /// One wallet entry for a booking, seen from the driver named by CurrentDriverType.
    /// </summary>
    public partial class DriverWalletTransactionViewModel
    {
       public int DriverWalletTransactionId  { get; set; }
       public int BookingId { get; set; }
       public DateTime BookingDateTime { get; set; }
       public string BookingReferenceNo { get; set; }
       public int ActualDriverId { get; set; }
       public int? IntroducerDriverId { get; set; }
       public decimal TripFare { get; set; }
       public decimal? IntroducerCommissionDebit { get; set; }
       public decimal? DobgrossIncomeFromActualDriverDebit { get; set; }
       public decimal? IntroducerNetIncomeCredit { get; set; }
       public int? ReferrerDriverId { get; set; }
       public decimal? ReferrerRewardCredit { get; set; }
       public string CurrentDriverType { get; set; }
       /// <summary>
       /// Signed amount text for the list. Comparisons on nullable decimals are false when the
       /// value is null, so a null debit takes the else branch; a null credit shows nothing.
       /// </summary>
       public string DriverDebitCreditCustomized
        {
            get
            {
                string driverDebitCreditText = "";

                // Any CurrentDriverType other than these two values yields an empty string.
                if (CurrentDriverType.Equals("ActualDriver", StringComparison.OrdinalIgnoreCase))
                {
                    if (IntroducerCommissionDebit <= 0)
                    {
                        
                        // A minus sign is shown only when the introducer and the actual driver are
                        // the same driver.
                        if (IntroducerDriverId == ActualDriverId)
                        {
                            driverDebitCreditText = "- " + DobgrossIncomeFromActualDriverDebit;
                        }
                        else 
                        {
                            driverDebitCreditText = DobgrossIncomeFromActualDriverDebit.ToString();
                        }
                        
                    }
                    
                    else
                    {
                        // Both debits are summed, e.g. commission 2 and gross income 5 give "- 7".
                        // A null commission (no introducer) counts as zero; a null gross income
                        // makes the sum null, and only "- " is shown.
                        driverDebitCreditText = "- " + ((IntroducerCommissionDebit ?? 0) + DobgrossIncomeFromActualDriverDebit);
                    }
                }
                else if (CurrentDriverType.Equals("DefaultDriver", StringComparison.OrdinalIgnoreCase))
                {
                    if ((IntroducerNetIncomeCredit ?? 0) <= 0)
                    {
                        driverDebitCreditText = IntroducerNetIncomeCredit.ToString();
                    }
                    else
                    {
                        // A credit of 3 shows as "+ 3". Zero or negative values are shown unsigned
                        // by the branch above.
                        driverDebitCreditText = "+ " + IntroducerNetIncomeCredit;
                    }
                }

                return driverDebitCreditText;
            }
        }


        public int CurrentDriverId { get; set; }
        public DateTime CreatedDateTime { get; set; }

        public string bookingRefrence = "";
    }
}
