/// <summary>
/// Shared delegate types for clicks and value changes, plus enums for decor and avatar categories.
/// </summary>
public delegate void ClickAction();

public enum EDecorType
{
    Oasis,
    Wreck
}

public delegate void ItemChanged<T>(T item);

public delegate void ValueChanged(int value);

public enum EAvatarType
{
    Peon,
    Fighter,
    Medic,
    Engineer,
    Cook
}
