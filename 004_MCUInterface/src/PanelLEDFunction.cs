using Microsoft.Win32;

namespace MCUInterface
{
    /// <summary>
    /// Mode of the panel's communication LEDs, one per LED group, kept where the window reads it
    /// back at load.
    /// </summary>
    public class PanelLEDFunction
    {
        public enum DefLEDGroup
        {
            LED_GROUP_COMMUNICATION = 1,
            LED_GROUP_LAN = 2,
        }

        /// <summary>
        /// Stores the mode of a group as ModeOfLED_1 (communication) or ModeOfLED_2 (LAN).
        /// </summary>
        public static void SetLEDMode(int group, int mode)
        {
            Registry.SetValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\SELMERIA\\PanelConfig\\CommunicationLED", "ModeOfLED_" + group.ToString(), mode, RegistryValueKind.DWord);
        }
    }
}
