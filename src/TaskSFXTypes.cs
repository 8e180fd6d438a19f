/// <summary>
/// Task sound effect kinds: five named presets and CUSTOM.
/// </summary>
public enum TaskSFXTypes
{
    FIRE,
    WATER,
    FAN_OUT,
    LARGE_DROP,
    SMALL_DROP,
    CUSTOM
}
