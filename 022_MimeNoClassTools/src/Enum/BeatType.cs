/*
 * Beat kinds as explicit integers, with None as the zero default.
 */
namespace MimeNo.ClassTools.Enum
{
  public enum BeatType
  {
    None=0,
    Quater=1,
    Eight=2
  }
}
