namespace MCUInterface
{
    /// <summary>
    /// Function button mode (DefFunctionKey), the MCU's FUC command.
    /// </summary>
    public class MCUFunctionButton : MCUSetting
    {
        public MCUFunctionButton() : base("FUC")
        {
        }

        public int GetFunctionButton(ref int value)
        {
            return Get(ReadQuery, ref value);
        }

        public int SetFunctionButton(int value)
        {
            return Set(value);
        }
    }
}
