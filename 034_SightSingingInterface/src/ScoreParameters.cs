/*
 * Inputs for one scoring run: score type, MusicXML as text or URL, wave file or audio URL, staff
 * index, tempo, year, id and output JSON path; nothing is validated or defaulted here.
 */
namespace SightSingingInterface;

public class ScoreParameters
{
    public string ScoreType { get; set; }
    public string MusicXml { get; set; }
    public string MusicXmlUrl { get; set; }
    public string WaveFile { get; set; }
    public string AudioUrl { get; set; }
    public int StaffIndex { get; set; }
    public int Tempo { get; set; }
    public int ScoreYear { get; set; }
    public string ScoreId { get; set; }
    public string OutputJsonFilePath { get; set; }
}
