namespace MCUInterface
{
    /// <summary>
    /// Result of a request to the panel service.
    /// </summary>
    public enum DefStatus
    {
        SELMERIA_SUCCESS = 0,
        /* The service's pipe could not be reached */
        SELMERIA_SERVICE_NOT_FOUND = 1,
        /* The service did not answer the request */
        SELMERIA_NO_RESPONSE = 2,
    }

    /* The values below are the mode numbers sent to the MCU. */

    public enum DefFunctionKey
    {
        FUNCTION_BUTTON_DISABLED = 0,
        FUNCTION_BUTTON_LIGHT_TOGGLE = 1,
        FUNCTION_BUTTON_PROGRAM_EXECUTION = 2,
    }

    public enum DefKeypad
    {
        TOUCH_CONTROL_DISABLED = 0,
        TOUCH_CONTROL_ENABLED = 1,
    }

    public enum DefLightSensorMode
    {
        LIGHTSENSOR_DISABLE = 0,
        LIGHTSENSOR_ENABLE = 1,
        LIGHTSENSOR_AUTO_ADJUST_BACKLIGHT = 2,
    }

    public enum DefPanelTouch
    {
        TOUCH_DISABLED = 0,
        TOUCH_ENABLED = 1,
    }

    public enum DefOSDConfig
    {
        OSD_CONFIG_DISABLED = 0,
        OSD_CONFIG_ENABLE = 1,
    }
}
