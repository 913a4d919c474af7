/*
 * Base analytics event with a name, a creation timestamp, and optional event and user property
 * dictionaries that subclasses set and Amplitude.Track reads.
 */
using FenteVik.Utils;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace FenteVik.Pip.Events
{
    public class AmpliEvent
    {
        public string Name { get; set; }
        /// <summary>
        /// Unix milliseconds taken when the object is created, not when it is sent.
        /// </summary>
        public long EventTime { get; set; } = DateTimeOffset.Now.ToUnixTimeMilliseconds();

        private IDictionary<string, object> eventProperties;
        private IDictionary<string, object> userProperties;
        
        public AmpliEvent(string name)
        {
            Name = name;
        }

        protected void SetEventProperties(IDictionary<string, object> eventProperties)
        {
            this.eventProperties = eventProperties;
        }

        protected void SetUserProperties(IDictionary<string, object> userProperties)
        {
            this.userProperties = userProperties;
        }

        public IDictionary<string, object> GetEventProperties()
        {
            return eventProperties;
        }

        public IDictionary<string, object> GetUserProperties()
        {
            return userProperties;
        }

        /// <summary>
        /// Only the name and the JSON of the event properties are compared. User properties and
        /// EventTime are ignored. Because a dictionary serializes in insertion order, the same
        /// entries added in a different order compare unequal. A null argument, or one that is not
        /// an AmpliEvent, throws NullReferenceException.
        /// </summary>
        public override bool Equals(object obj)
        {
            var otherEvent = obj as AmpliEvent;
            return otherEvent.Name.Equals(Name) && ((otherEvent.eventProperties != null && eventProperties != null &&
                   JsonConvert.SerializeObject(otherEvent.eventProperties).Equals(JsonConvert.SerializeObject(this.eventProperties))) || 
                   (otherEvent.eventProperties == null && eventProperties == null));
        }
    }
}
