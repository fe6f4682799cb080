/*
 * Pairs a call record id with transcription text as fields 1 and 2. The body class carries only
 * the transcription.
 */
using System.Runtime.Serialization;

namespace CYVITIX.Twilio.Contract.Models
{
    [DataContract]
    public class CallOpenAiSummaryRequest
    {
        [DataMember(Order = 1)]
        public string CallRecordId { get; set; } = string.Empty;

        [DataMember(Order = 2)]
        public string Transcription { get; set; } = string.Empty;
    }

    public class CallOpenAiSummaryBodyRequest
    {
        public string Transcription { get; set; } = string.Empty;
    }
}
