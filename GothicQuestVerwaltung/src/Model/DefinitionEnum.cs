using System;

namespace GothicQuestVerwaltung.Model
{
    /// <summary>
    /// Kinds of script definitions; values start at 1, so the default value 0 matches no member.
    /// </summary>
    public enum DefinitionEnum
    {
        /// <summary>
        /// The string
        /// </summary>
        String = 1,
        /// <summary>
        /// The int
        /// </summary>
        Int = 2,
        /// <summary>
        /// The float
        /// </summary>
        Float = 3,
        /// <summary>
        /// The index variable
        /// </summary>
        Var = 4,
        /// <summary>
        /// The operator
        /// </summary>
        Operator = 5,
        /// <summary>
        /// The const
        /// </summary>
        Const = 6,
        /// <summary>
        /// The identifier
        /// </summary>
        Id = 7,
    }
}
