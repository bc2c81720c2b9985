/// <summary>
/// An empty Thing subclass that adds no members of its own.
/// </summary>
public class Consumable : Thing
{
    
}
