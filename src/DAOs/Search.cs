/*
 * Plain classes that Newtonsoft.Json fills from a search response: Search holds one metadata block
 * and three term lists, and each synset nests its own terms. Keys missing from the JSON leave
 * their properties null or zero.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace OpenThesaurus.DAOs
{
    public class Search
    {
        [JsonProperty(PropertyName = "metaData")]
        public MetaData metaData { get; set; }

        [JsonProperty(PropertyName = "synsets")]
        public List<Synset> synsets { get; set; }

        [JsonProperty(PropertyName = "similarterms")]
        public List<Similarterm> similarterms { get; set; }

        [JsonProperty(PropertyName = "substringterms")]
        public List<Substringterm> substringterms { get; set; }
    }

    public class MetaData
    {
        /// <summary>
        /// These properties have no JsonProperty attribute, so each key binds by property name,
        /// which Newtonsoft matches without regard to case.
        /// </summary>
        public string apiVersion { get; set; }
        public string warning { get; set; }
        public string copyright { get; set; }
        public string license { get; set; }
        public string source { get; set; }
        public string date { get; set; }
    }
    public class Term
    {
        [JsonProperty(PropertyName = "term")]
        public string term { get; set; }

        /// <summary>
        /// The level is kept as raw text and is not parsed into any scale.
        /// </summary>
        [JsonProperty(PropertyName = "level")]
        public string level { get; set; }
    }
    public class Synset
    {
        [JsonProperty(PropertyName = "id")]
        public int id { get; set; }

        /// <summary>
        /// Each category is untyped, so it keeps whatever form Newtonsoft gives an untyped JSON
        /// value.
        /// </summary>
        [JsonProperty(PropertyName = "categories")]
        public List<object> categories { get; set; }

        [JsonProperty(PropertyName = "terms")]
        public List<Term> terms { get; set; }
    }

    public class Similarterm
    {
        [JsonProperty(PropertyName = "term")]
        public string term { get; set; }

        [JsonProperty(PropertyName= "distance")]
        public int distance { get; set; }
    }
    public class Substringterm
    {
        [JsonProperty(PropertyName = "term")]
        public string term { get; set; }
    }
}
