/*
 * Tests drive the panel client classes the way the configuration window does, and check the status
 * codes and stored values they return. The setting tests write a value, read it back and compare,
 * inside a `using` block that keeps a `PanelService` alive. A second test checks that a write
 * fails when no service socket exists. A third checks the registry values that LED modes are
 * stored in.
 */
using MCUInterface;
using Microsoft.Win32;
using System;
using System.IO;
using Xunit;

namespace PanelConfigSuite.Tests
{
    /// <summary>
    /// The Panel Configuration window's client classes, as the window calls them.
    /// </summary>
    public class MCUInterfaceTests
    {
        /// <summary>
        /// The getters report a status and hand the value back through `ref`, which `Func` cannot
        /// express.
        /// </summary>
        private delegate int GetSetting(ref int value);

        private static void SetThenGet(Func<int, int> set, GetSetting get, int value)
        {
            // Seeded with -1 so that a getter reporting success without writing the value fails
            // the comparison.
            int read = -1;
            Assert.Equal((int)DefStatus.SELMERIA_SUCCESS, set(value));
            Assert.Equal((int)DefStatus.SELMERIA_SUCCESS, get(ref read));
            Assert.Equal(value, read);
        }

        [Fact]
        public void EachSetting_GivesBackTheValueSet()
        {
            // The service exists only for this block and is disposed after the last round trip.
            using (new PanelService())
            {
                var functionButton = new MCUFunctionButton();
                SetThenGet(functionButton.SetFunctionButton, functionButton.GetFunctionButton, (int)DefFunctionKey.FUNCTION_BUTTON_PROGRAM_EXECUTION);
                var keypad = new MCUTouchControlButton();
                SetThenGet(keypad.SetTouchControl, keypad.GetTouchControl, (int)DefKeypad.TOUCH_CONTROL_DISABLED);
                var lightSensor = new MCULightSensorMode();
                SetThenGet(lightSensor.SetLightSensorMode, lightSensor.GetLightSensorMode, (int)DefLightSensorMode.LIGHTSENSOR_AUTO_ADJUST_BACKLIGHT);
                var brightness = new MCUBrightnessValue();
                SetThenGet(brightness.SetBrightnessValue, brightness.GetBrightnessValue, 3);
                var panelTouch = new MCUPanelTouchControl();
                SetThenGet(panelTouch.SetPanelTouchControl, panelTouch.GetPanelTouchControl, (int)DefPanelTouch.TOUCH_DISABLED);
                var osd = new MCUOSDConfig();
                SetThenGet(osd.SetOSDConfig, osd.GetOSDConfig, (int)DefOSDConfig.OSD_CONFIG_DISABLED);
            }
        }

        [Fact]
        public void SettingWithoutTheService_Fails()
        {
            // Precondition: no socket file means no service is listening, so the write must report
            // a non-success status.
            Assert.False(File.Exists(PanelService.PipeSocket));
            Assert.NotEqual((int)DefStatus.SELMERIA_SUCCESS, new MCUBrightnessValue().SetBrightnessValue(5));
        }

        [Fact]
        public void LEDMode_IsKeptPerGroup()
        {
            const string key = "HKEY_LOCAL_MACHINE\\SOFTWARE\\SELMERIA\\PanelConfig\\CommunicationLED";
            // Two groups are written so the test shows that one group's mode does not overwrite
            // the other's value under the shared key.
            PanelLEDFunction.SetLEDMode((int)PanelLEDFunction.DefLEDGroup.LED_GROUP_COMMUNICATION, 6);
            PanelLEDFunction.SetLEDMode((int)PanelLEDFunction.DefLEDGroup.LED_GROUP_LAN, 2);

            Assert.Equal(6, Convert.ToInt32(Registry.GetValue(key, "ModeOfLED_1", null)));
            Assert.Equal(2, Convert.ToInt32(Registry.GetValue(key, "ModeOfLED_2", null)));
        }
    }
}
