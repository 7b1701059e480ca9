namespace Core.Utils
{
    /// <summary>
    /// Holds the device's settings for the rest of the game.
    /// </summary>
    public class DeviceSettingsManager : MonoSingleton<DeviceSettingsManager>
    {
        public DeviceSettings Settings { get; private set; }

        protected override void Init()
        {
            base.Init();
            Settings = new DeviceSettings();
        }
    }
}
