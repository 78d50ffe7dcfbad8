using GothicQuestVerwaltung.Model;

namespace GothicQuestVerwaltung.Interface
{
    /// <summary>
    /// Implemented by types that carry the shared RuntimeData, so it can be passed in or replaced
    /// from outside.
    /// </summary>
    public interface IHasRuntimeData
    {
        /// <summary>
        /// Gets or sets the runtime data.
        /// </summary>
        /// <value>
        /// The runtime data.
        /// </value>
        RuntimeData RuntimeData { get; set; }
    }
}
