namespace GothicQuestVerwaltung.Model
{
    /// <summary>
    /// One entry of a day routine. Start and End are written as "HH:MM", so parts can be chained by
    /// comparing them.
    /// </summary>
    public class DayRoutinePart
    {
        public int TimeHourStart { get; set; }
        public int TimeMinuteStart { get; set; }
        public int TimeHourEnd { get; set; }
        public int TimeMinuteEnd { get; set; }

        [UIDescription("Start", 1)]
        public string Start => TimeHourStart.ToString("00") + ":" + TimeMinuteStart.ToString("00");

        [UIDescription("Ende", 2)]
        public string End => TimeHourEnd.ToString("00") + ":" + TimeMinuteEnd.ToString("00");

        [UIDescription("Funktion", 3)]
        public string FunctionName { get; set; }

        [UIDescription("Ort", 4)]
        public string Location { get; set; }
    }
}
