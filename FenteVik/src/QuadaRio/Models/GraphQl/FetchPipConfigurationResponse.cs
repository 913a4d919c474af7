/*
 * Maps the data object of a fetchPipConfiguration GraphQL reply onto DataContract types. The outer
 * object holds one content object with the flag, three Amplitude strings and an array of name and
 * value string pairs.
 */
using System.Runtime.Serialization;

namespace QuadaRio.Models.GraphQl
{
    /// <summary>
    /// The data of the GraphQL query fetchPipConfiguration.
    /// </summary>
    [DataContract]
    public class FetchPipConfigurationResponse
    {
        /// <summary>
        /// Stays null after DataContract deserialization when the reply has no
        /// fetchPipConfiguration key, because the member is not marked IsRequired, so readers must
        /// check it first.
        /// </summary>
        [DataMember(Name = "fetchPipConfiguration")] public FetchPipConfigurationContent FetchPipConfiguration { get; set; }

        [DataContract]
        public class FetchPipConfigurationContent
        {
            [DataMember(Name = "pipEnabled")] public bool PipEnabled { get; set; }
            [DataMember(Name = "amplitudeApiKey")] public string AmplitudeApiKey { get; set; }
            [DataMember(Name = "amplitudeUrl")] public string AmplitudeUrl { get; set; }
            [DataMember(Name = "amplitudeEnvironment")] public string AmplitudeEnvironment { get; set; }
            [DataMember(Name = "groupProperties")] public GroupProperty[] GroupProperties { get; set; }
        }

        [DataContract]
        public class GroupProperty
        {
            [DataMember(Name = "name")] public string Name { get; set; }
            [DataMember(Name = "value")] public string Value { get; set; }
        }
    }
}
