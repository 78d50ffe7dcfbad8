namespace GothicQuestVerwaltung.Interface
{
    /// <summary>
    /// Marks a type with a public Clone method.
    /// </summary>
    public interface IGenericClonable
    {
    }
}
