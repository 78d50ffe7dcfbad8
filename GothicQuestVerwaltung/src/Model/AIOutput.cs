using System.Collections.Generic;

namespace GothicQuestVerwaltung.Model
{
    /// <summary>
    /// One spoken line: the speaker's and the listener's scope and the quoted recording name. An
    /// entry with StopDialog set ends the dialog.
    /// </summary>
    public class AIOutput
    {
        public AIOutput(Dictionary<string, object> inFrom, Dictionary<string, object> inTo, string inText)
        {
            From = inFrom;
            To = inTo;
            Text = inText;
        }

        public Dictionary<string, object> From { get; }
        public Dictionary<string, object> To { get; }
        public string Text { get; }
        public bool StopDialog { get; set; }
    }
}
