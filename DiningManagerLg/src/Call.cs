/*
 * Holds the five string fields of one call; the tests expect them serialized to JSON in this
 * order.
 */
namespace DiningManagerLg
{
    class Call
    {
        public string caller { get; set; }
        public string callee { get; set; }
        public string clSeq { get; set; }
        public string miSeq { get; set; }
        public string result { get; set; }
    }
}
