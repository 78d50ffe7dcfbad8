namespace GothicQuestVerwaltung.Model
{
    /// <summary>
    /// A validation message. The list shows the message itself, so ToString gives its text.
    /// </summary>
    public class Message
    {
        public Message()
        {
        }

        public Message(string inText)
        {
            Text = inText;
        }

        public string Text { get; set; }

        /// <summary>
        /// The lower-cased name of the script object the message is about.
        /// </summary>
        public string BaseObjectName { get; set; }

        public override string ToString()
        {
            return Text;
        }
    }
}
