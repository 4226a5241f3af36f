namespace MCUInterface
{
    /// <summary>
    /// OSD configuration (DefOSDConfig), the MCU's OSD command.
    /// </summary>
    public class MCUOSDConfig : MCUSetting
    {
        public MCUOSDConfig() : base("OSD")
        {
        }

        public int GetOSDConfig(ref int value)
        {
            return Get(ReadQuery, ref value);
        }

        public int SetOSDConfig(int value)
        {
            return Set(value);
        }
    }
}
