using System;
using System.Collections.Generic;

namespace MCUInterface
{
    /// <summary>
    /// Keypad (DefKeypad), the MCU's TCB command.
    /// </summary>
    public class MCUTouchControlButton : MCUSetting
    {
        /* The keypad is queried with two data bytes; one data byte sets it */
        private static readonly List<int> TouchControlQuery = new List<int> { Convert.ToInt32('?'), Convert.ToInt32('?') };

        public MCUTouchControlButton() : base("TCB")
        {
        }

        public int GetTouchControl(ref int value)
        {
            return Get(TouchControlQuery, ref value);
        }

        public int SetTouchControl(int value)
        {
            return Set(value);
        }
    }
}
