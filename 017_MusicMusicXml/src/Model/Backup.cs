/*
 * Holds one duration value and copies it between instances; CopyTo does nothing when the source is
 * null, and Clone builds on it.
 */
namespace Music.MusicXml.Model
{
    public class Backup
    {
        public int Duration { get; set; }

        public Backup()
        {
            this.Duration = 0;
        }

        public static void CopyTo(Backup src, Backup dst)
        {
            if (src == null) return;
            dst.Duration = src.Duration;
        }
        
        public Backup Clone()
        {
            var v = new Backup();
            CopyTo(this, v);
            return v;
        }
    }
}
