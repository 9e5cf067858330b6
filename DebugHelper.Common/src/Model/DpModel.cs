/*
 * Targets for deserializing a product's data-point schema from JSON. DpModel holds a product key
 * and a list of DpDataItem entries, and each entry keeps its value constraints in a nested
 * Property object.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace DebugHelper.Common.Model
{
    /// <summary>
    /// 功能类型：创建
    /// 功    能：DpModel
    /// </summary>
    public class DpModel
    {
        /// <summary>
        /// Pro_Key and Dp_Data carry no JsonProperty attribute, so Json.NET matches them by
        /// property name, which it compares case-insensitively when reading.
        /// </summary>
        public string Pro_Key { get; set; }
        public List<DpDataItem> Dp_Data { get; set; }
    }

    public class DpDataItem
    {
        [JsonProperty("code")]
        public string Code { get; set; }
        [JsonProperty("iconname")]
        public string Iconname { get; set; }
        [JsonProperty("type")]
        public string Type { get; set; }
        [JsonProperty("mode")]
        public string Mode { get; set; }
        [JsonProperty("name")]
        public string Name { get; set; }
        [JsonProperty("property")]
        public Property Property { get; set; }
        [JsonProperty("id")]
        public int Id { get; set; }
        [JsonProperty("attr")]
        public int Attr { get; set; }
        [JsonProperty("desc")]
        public string Desc { get; set; }
        /// <summary>
        /// CurrentVal has no attribute either. It is written under the name CurrentVal and stays
        /// null when the JSON lacks that key.
        /// </summary>
        public string CurrentVal { get; set; }
    }

    public class Property
    {
        [JsonProperty("range")]
        public List<string> Range { get; set; }
        [JsonProperty("label")]
        public List<string> Label { get; set; }
        [JsonProperty("type")]
        public string Type { get; set; }
        [JsonProperty("unit")]
        public string Unit { get; set; }
        /// <summary>
        /// A missing numeric key leaves its int at 0, so an entry with no min and max reads as a
        /// range of 0 to 0.
        /// </summary>
        [JsonProperty("min")]
        public int Min { get; set; }
        [JsonProperty("max")]
        public int Max { get; set; }
        [JsonProperty("scale")]
        public int Scale { get; set; }
        [JsonProperty("step")]
        public int Step { get; set; }
        [JsonProperty("maxlen")]
        public int MaxLen { get; set; }
    }
}
