/*
 * Reads and writes backlight brightness through MCUSetting: a read sends one '?' item, a write
 * sends the value, and value changes only on success.
 */
namespace MCUInterface
{
    /// <summary>
    /// Backlight brightness, the MCU's BLI command.
    /// </summary>
    public class MCUBrightnessValue : MCUSetting
    {
        public MCUBrightnessValue() : base("BLI")
        {
        }

        public int GetBrightnessValue(ref int value)
        {
            return Get(ReadQuery, ref value);
        }

        public int SetBrightnessValue(int value)
        {
            return Set(value);
        }
    }
}
