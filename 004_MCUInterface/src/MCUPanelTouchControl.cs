namespace MCUInterface
{
    /// <summary>
    /// Panel touch (DefPanelTouch), the MCU's PTC command.
    /// </summary>
    public class MCUPanelTouchControl : MCUSetting
    {
        public MCUPanelTouchControl() : base("PTC")
        {
        }

        public int GetPanelTouchControl(ref int value)
        {
            return Get(ReadQuery, ref value);
        }

        public int SetPanelTouchControl(int value)
        {
            return Set(value);
        }
    }
}
