/*
 * Contract for validators that turn runtime data into a sequence of messages.
 */
using GothicQuestVerwaltung.Model;
using System.Collections.Generic;

namespace GothicQuestVerwaltung.Interface
{
    public interface IValidateData
    {
        IEnumerable<Message> Validate(RuntimeData inRuntimeData);
    }
}
