/*
 * A DataAccess-mapped record that pairs a file name with a decimal MaxVolume value.
 */
using DataAccess;

namespace GothicQuestVerwaltung.Model.Audio
{
    [DataClass("AudioAnalyzeResult")]
    public class AudioAnalyzeResult
    {
        public AudioAnalyzeResult()
        {
        }

        [DataField]
        public decimal MaxVolume { get; set; }

        [DataField(FieldLength = -1)]
        public string FileName { get; set; }
    }
}
