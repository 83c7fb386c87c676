/*
 * Event record whose fields are all strings except EventData, an untyped payload; EventDate holds
 * preformatted text rather than a DateTime.
 */
namespace Dordatro.Mobile.CustomerMaster
{
    public class DordatroEvent
    {
        public string EventType { get; set; }

        public string EventSource { get; set; }

        public string Brand { get; set; }

        public string EventDate { get; set; }

        public string PersonIdentifier { get; set; }

        public object EventData { get; set; }

        public string CorrelationId { get; set; }
    }
}
