/// <summary>
/// Sound effects; each plays the clip Resources/Sounds/&lt;name&gt;.
/// </summary>
public enum Sound {
    Building,
    TimeSwoosh,
}
