namespace DataAccess
{
    /// <summary>
    /// How a deal is financed, as stored in Deals.FinanceType.
    /// </summary>
    public enum FinanceType : byte
    {
        HouseLoanCustomer = 2
    }
}
