/*
 * Models an email send request. JsonProperty attributes fix the camel-case field names that
 * EmailService posts, and Recipients is nested as its own object.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace zenraLix.Services
{
    public class Email
    {
        [JsonProperty("sender")]
        public string Sender { get; set; }
        [JsonProperty("senderName")]
        public string SenderName { get; set; }
        /// <summary>
        /// Reply-to addresses are serialized as a JSON array.
        /// </summary>
        [JsonProperty("replyTo")]
        public IEnumerable<string> ReplyTo { get; set; }
        [JsonProperty("subject")]
        public string Subject { get; set; }
        [JsonProperty("bodyHtml")]
        public string BodyHtml { get; set; }
        [JsonProperty("bodyText")]
        public string BodyText { get; set; }
        [JsonProperty("recipients")]
        public Recipients Recipients { get; set; }
    }
}
