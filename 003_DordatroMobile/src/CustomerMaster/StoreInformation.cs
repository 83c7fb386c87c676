/*
 * Identifies a store by its reference code only.
 */
namespace Dordatro.Mobile.CustomerMaster
{
    public class StoreInformation
    {
        public string StoreReferenceCode { get; set; }
    }
}
