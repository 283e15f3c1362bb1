/*
 * Describes one horizontal note line: its pitch value, step letter, JianPu number, dot count and
 * canvas Y position.
 */
namespace Music.ImageScore.Drawing;

public class NoteLineInfo
{
    /// <summary>
    /// Y is not set here and stays 0 until assigned later; Dots can also change after construction.
    /// </summary>
    public NoteLineInfo(int realValue, char step, int jianPuNumber, int dots)
    {
        RealValue = realValue;
        Step = step;
        JianPuNumber = jianPuNumber;
        Dots = dots;
    }

    /// <summary>
    ///     Note对应的Canvas中的纵坐标
    /// </summary>
    public double Y { get; set; }

    public int RealValue { get; }
    public char Step { get; }
    public int JianPuNumber { get; }

    public int Dots { get; set; }

    /// <summary>
    /// Tab-separated label and value pairs for the four constructor values; Y is left out.
    /// </summary>
    public override string ToString()
    {
        return $"RealValue:\t{RealValue}\tStep:\t{Step}\tJianPuNumber:\t{JianPuNumber}\tDots:\t{Dots}";
    }
}
