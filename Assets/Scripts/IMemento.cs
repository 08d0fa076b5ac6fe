/// <summary>
/// Marks the saved state of a level element (ElementMemento, PositionMemento,
/// MovableEntityMemento) that a Block carries.
/// </summary>
public interface IMemento
{
}
