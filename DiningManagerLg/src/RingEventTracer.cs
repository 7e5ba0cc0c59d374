/*
 * Holds switch event fields as strings, named like the KEY:value pairs in the tests'
 * pipe-separated RINGEVENT and CHANNELLIST lines, such as CHANNEL, RECHANNEL, INEXTEN, CALLERID
 * and UNIQUEID1/UNIQUEID2.
 */
namespace DiningManagerLg
{
    class RingEventTracer
    {
        public string EVENTNAME { get; set; }
        public string ISDIAL { get; set; }
        public string CHANNEL { get; set; }
        public string RECHANNEL { get; set; }
        public string INEXTEN { get; set; }
        public string AGENT { get; set; }
        public string ATXFER { get; set; }
        public string CALLERID { get; set; }
        public string UNIQUEID { get; set; }
        public string CHANNEL1 { get; set; }
        public string CHANNEL2 { get; set; }
        public string CALLER1ID { get; set; }
        public string CALLER2ID { get; set; }
        public string UNIQUEID1 { get; set; }
        public string UNIQUEID2 { get; set; }
    }
}
