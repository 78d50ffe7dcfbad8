// Stand-in for the CoRGEngine engine library, which can't be had: the plain quest data that the
// program fills from dialog instances.
using System.Collections.Generic;

namespace CoRGEngine.Data
{
    public class Quest
    {
        public string Id { get; set; }
        public string CharacterId { get; set; }
        public bool IsPermanent { get; set; }
        public Dialog Dialog { get; set; }
        public List<Requirement> Requirements { get; set; } = new List<Requirement>();
        public List<Answer> Answers { get; set; } = new List<Answer>();
    }

    public class Dialog
    {
        public string ParentId { get; set; }
        public string Title { get; set; }
    }

    public class Requirement
    {
        public string QuestId { get; set; }
        public string Name { get; set; }
    }

    public class Answer
    {
        public string QuestId { get; set; }
        public string TextId { get; set; }
    }
}
