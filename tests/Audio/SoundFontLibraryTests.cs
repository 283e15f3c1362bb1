/*
 * Saves the SoundFont library, as loaded from the JSON that AudioTestFiles writes, to a temporary
 * file and reads it back with Newtonsoft.Json to check that the bank's name, file path and
 * instruments survive the round trip.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Music.Audio2.SoundPlay;
using Newtonsoft.Json;
using Xunit;

namespace Tests.Audio
{
    public class SoundFontLibraryTests
    {
        [Fact]
        public void SaveToJson_WritesTheListThatLoadsBackWithInstrumentIds()
        {
            AudioTestFiles.UseTestSoundFont();
            var file = AudioTestFiles.TempFile(".json");
            try
            {
                SoundFontLibrary.SaveToJson(file);
                var reloaded = JsonConvert.DeserializeObject<IReadOnlyList<SoundFontInfo>>(File.ReadAllText(file));

                var bank = Assert.Single(reloaded);
                Assert.Equal("TimGM6mb", bank.Name);
                Assert.Equal(AudioTestFiles.SoundFontFile, bank.FileName);
                // Instrument order, MIDI ids and the optional alternate name must all come back as
                // written.
                Assert.Equal(new[] { 0, 40 }, bank.Instruments.Select(i => i.MidiInstrumentId));
                Assert.Equal(new[] { "Piano", "Violin" }, bank.Instruments.Select(i => i.InstrumentName));
                Assert.Equal("V", bank.Instruments[1].AlternateName1);
            }
            finally
            {
                File.Delete(file);
            }
        }
    }
}
