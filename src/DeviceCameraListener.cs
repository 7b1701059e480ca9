/*
 * Receives a camera authorization result as a string and forwards it to DeviceCamera as a bool.
 */
using Core.Utils;

public class DeviceCameraListener : MonoSingleton<DeviceCameraListener>
{
    protected override void Init() { }

    public void _OnCameraAuthorised(string granted)
    {
        DeviceCamera.OnCameraAuthorised(bool.Parse(granted));
    }

}
