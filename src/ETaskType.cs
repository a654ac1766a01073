/// <summary>
/// Task types, numbered as SaveData.GetRoleTask reads them; the number also indexes Task's TaskConfig.
/// </summary>
public enum ETaskType
{
    NONLOCK,
    PLAYALL,
    PLAYSTAR,
    PLAYCHICKEN,
    CHAOSWAR,
    SIGNGAME,
    STARFIRST,
    CHICKENFIRST,
    CHAOSWARFIRST,
    WATCH,
    KILLER,
}
