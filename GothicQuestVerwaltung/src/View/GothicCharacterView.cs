/*
 * Wraps a GothicCharacter to expose its name, id and level as read-only properties, and converts
 * back to the wrapped character implicitly.
 */
using System.Windows;
using System.Windows.Controls;
using GothicQuestVerwaltung.Model;

namespace GothicQuestVerwaltung.View
{
    public class GothicCharacterView
    {
        public GothicCharacterView(GothicCharacter inCharacter)
        {
            Character = inCharacter;
        }
        public GothicCharacter Character { get; }
        public string Name => Character.Name;
        public string CharacterId => Character.CharacterId;
        public int Level => Character.Level;

        /// <summary>
        /// Converting a null view throws, since inView is dereferenced.
        /// </summary>
        public static implicit operator GothicCharacter(GothicCharacterView inView)
        {
            return inView.Character;
        }
    }
}
