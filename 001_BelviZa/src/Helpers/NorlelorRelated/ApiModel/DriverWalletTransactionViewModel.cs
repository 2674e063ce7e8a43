/*
 * Holds one wallet transaction as plain settable properties: numeric identifiers, the amount, the
 * resulting total balance, its date, and text fields for type, channel, both parties' names, job
 * reference, colour and source.
 */
using System;

namespace BelviZa.Helpers.NorlelorRelated.ApiModel
{
    public partial class DriverWalletTransactionViewModel
    {
        public long Id{ get; set; }
        public long TransactionNumber { get; set; }
        public decimal Amount { get; set; }
        public decimal TotalBalance { get; set; }
        public DateTime Date { get; set; }
        public string Type { get; set; }
        public string Channel { get; set; }
        public string DriverFullName { get; set; }
        public string CustomerFullName { get; set; }
        public string JobReference { get; set; }
        public string Colour { get; set; }
        public string Source { get; set; }
    }
}
