/// <summary>
/// Interactable subclass that adds nothing and inherits all behaviour unchanged.
/// </summary>
public class Harvestable : Interactable
{
	
}
