using Music.MusicXml.Enums;

namespace Music.MusicXml.Model
{
    /// <summary>
    /// A control change that starts at a master bar, e.g. a tempo (Value in quarters per minute).
    /// </summary>
    public class Automation
    {
        public bool IsLinear { get; set; }
        public AutomationType Type { get; set; }
        public int Value { get; set; }

        public Automation Clone()
        {
            return new Automation { IsLinear = IsLinear, Type = Type, Value = Value };
        }
    }
}
