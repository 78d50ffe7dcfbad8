using System;

namespace GothicQuestVerwaltung.Interface
{
    /// <summary>
    /// Typed counterpart of IGenericClonable; Clone returns T, so callers need no cast.
    /// </summary>
    public interface ICloneable<T>: IGenericClonable
    {
        /// <summary>
        /// Clones this instance.
        /// </summary>
        T Clone();

    }
}
