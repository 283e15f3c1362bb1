namespace Music.Audio2.SoundPlay
{
    using System.Collections.Generic;
    using Music.AudioBase;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;

    /// <summary>
    /// 音色库信息: a named SoundFont (.sf2) file and the instruments (MIDI programs) it offers.
    /// Serialised as JSON by SoundFontLibrary.SaveToJson and read back by its static constructor.
    /// </summary>
    public class SoundFontInfo
    {
        [JsonConstructor]
        public SoundFontInfo(string name, string fileName,
            [JsonProperty(ItemConverterType = typeof(InstrumentInfoJsonConverter))] params InstrumentInfo[] instruments)
        {
            Name = name;
            FileName = fileName;
            Instruments = new List<InstrumentInfo>(instruments ?? new InstrumentInfo[0]);
        }

        /// <summary>
        /// 音色库名称
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// 音色库文件(.sf2)路径
        /// </summary>
        public string FileName { get; }

        /// <summary>
        /// 音色库中的乐器
        /// </summary>
        public IReadOnlyList<InstrumentInfo> Instruments { get; }

        public override string ToString() => Name;

        /// <summary>
        /// InstrumentInfo has a parameterless constructor and a get-only MidiInstrumentId, so the
        /// default reader would lose the id; this one builds it through the (id, name) constructor.
        /// </summary>
        private class InstrumentInfoJsonConverter : JsonConverter<InstrumentInfo>
        {
            public override bool CanWrite => false;

            public override void WriteJson(JsonWriter writer, InstrumentInfo value, JsonSerializer serializer)
            {
            }

            public override InstrumentInfo ReadJson(JsonReader reader, System.Type objectType, InstrumentInfo existingValue,
                bool hasExistingValue, JsonSerializer serializer)
            {
                if (reader.TokenType == JsonToken.Null) return null;
                var json = JObject.Load(reader);
                var info = new InstrumentInfo((int?)json[nameof(InstrumentInfo.MidiInstrumentId)] ?? 0,
                    (string)json[nameof(InstrumentInfo.InstrumentName)]);
                serializer.Populate(json.CreateReader(), info);
                return info;
            }
        }
    }
}
