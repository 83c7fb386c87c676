/*
 * Hobby entry pairing an identifier with its display label.
 */
namespace Dordatro.Mobile.CustomerMaster
{
    public class Hobby
    {
        public string Id { get; set; }

        public string Label { get; set; }
    }
}
