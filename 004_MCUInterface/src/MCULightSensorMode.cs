namespace MCUInterface
{
    /// <summary>
    /// Light sensor mode (DefLightSensorMode), the MCU's LSC command.
    /// </summary>
    public class MCULightSensorMode : MCUSetting
    {
        public MCULightSensorMode() : base("LSC")
        {
        }

        public int GetLightSensorMode(ref int value)
        {
            return Get(ReadQuery, ref value);
        }

        public int SetLightSensorMode(int value)
        {
            return Set(value);
        }
    }
}
