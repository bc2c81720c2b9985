/// <summary>
/// Subclass of Thing with no members of its own.
/// </summary>
public class Installable : Thing
{
    
}
