/*
 * Categories of Gothic files, numbered explicitly from 1 to 5.
 */
namespace GothicQuestVerwaltung.Model
{
    public enum GothicFileType
    {
        Audio = 1,
        Texture = 2,
        World = 3,
        Script = 4,
        Deadalus = 5,
    }
}
