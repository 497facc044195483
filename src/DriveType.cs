/// <summary>
/// Which wheels of an AIWheelDrive car take the motor torque.
/// </summary>
public enum DriveType
{
    RearWheelDrive,
    FrontWheelDrive,
    AllWheelDrive
}
