/*
 * Plain record of one loyalty transaction: string ids, a label, a decimal count, a date, and unit
 * and transaction types.
 */
using System;

namespace Dordatro.Mobile.Loyalty
{
	public class Transaction
	{
		public string LoyaltyRule_Id { get; set; }
		public string LoyaltyVoucher_Id { get; set; }
		public string ImmediateBenefit_Id { get; set; }
		public string Label { get; set; }
		public string Event_Id { get; set; }
		public decimal Count { get; set; }
		public DateTime Date { get; set; }
		public LoyaltyUnitType UnitType { get; set; }
		public LoyaltyTransactionType TransactionType { get; set; }

		/// <summary>
		/// Returns the instance itself as a property value.
		/// </summary>
		public object Self { get { return this; } }
	}
}
