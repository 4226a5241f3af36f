namespace TorreVik.Entity
{
    /// <summary>
    /// Direction of a message between the GUI and the emulation thread.
    /// </summary>
    public enum MSG_DIRECTION
    {
        /* To Win GUI */
        TO_SERVER = 0,
        /* To EMU Thread */
        TO_CLIENT = 1,
    }
}
