namespace TORTEZA.ADExchangeManager
{
    /// <summary>
    /// The Exchange server versions the wizard migrates to.
    /// </summary>
    public enum ExchangeVer
    {
        /// <summary>
        /// Members take the values 0 to 4 in this order. Reordering or inserting members changes
        /// the number behind each name wherever that number is cast or kept.
        /// </summary>
        Exchange_Server_2003,
        Exchange_Server_2007,
        Exchange_Server_2010,
        Exchange_Server_2013,
        Exchange_Server_2016
    }
}
