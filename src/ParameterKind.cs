/// <summary>
/// Outcome of joining a wireless network (OptionEntry.GetKind). WifiConnector and EcuUdpConnection
/// name some outcomes differently; those names stand for the same values.
/// </summary>
public enum ParameterKind
{
    NoError,
    NotFound,
    UserCanceled,
    MedVag,
    Tuning2,
    RolloverExecutive,
    TuningLimited,
    WifiProfileCreationFailed,
    Small = NotFound,
    BoostPressureErrorNonclosedloops = NotFound,
    UpdateMismatchError = UserCanceled
}
