namespace Dordatro.Mobile.CustomerMaster
{
    /// <summary>
    /// A store of the organization, as listed by the customer master.
    /// </summary>
    public class Store : StoreInformation
    {
        public string Id { get; set; }

        public string Reference { get; set; }

        public string LastName { get; set; }

        public string FullAddress { get; set; }

        public double Latitude { get; set; }

        public double Longitude { get; set; }
    }
}
