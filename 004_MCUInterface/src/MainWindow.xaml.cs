/*
 * A WPF settings window for a touch panel. It reads each setting from the microcontroller through
 * the controller classes, and the function-button program and LED modes from the registry. It then
 * shows them in radio buttons, a slider and two combo boxes, and sends changes back when an Apply
 * button is clicked. Static fields cache the last known value of each setting: the Get methods
 * fill them on load, UpdateUIStatus copies them into the controls, and the DoWork handlers
 * overwrite them only after the device reports success. Each Apply runs on a new BackgroundWorker
 * that locks the buttons through the dispatcher. A completion handler then unlocks them and shows
 * a success or failure popup.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Interop;
using System.IO;
using System.Security.Principal;
using System.Security.AccessControl;
using Microsoft.Win32;
using System.ServiceProcess;
using TorreVik.Controller;

namespace MCUInterface
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// These are Win32 values for EnableMenuItem. MF_GRAYED disables and greys a menu item and
        /// MF_ENABLED re-enables it. SC_CLOSE is the system-menu Close command, so greying it also
        /// disables the title-bar close box while a worker runs.
        /// </summary>
        private const uint MF_GRAYED = 1;
        private const uint MF_ENABLED = 0;
        private const uint SC_CLOSE = 61536;

        /// <summary>
        /// Assigned only at the end of the constructor's try block, so it stays null when starting
        /// the service throws.
        /// </summary>
        public static Logger Eventlogger;
        /// <summary>
        /// These static fields cache each device setting as the raw integer code that is compared
        /// against the Def enum values. They are filled by ref on load and overwritten from worker
        /// threads after a successful write, so any instance of the window sees the same values.
        /// </summary>
        public static int                       FunctionKey;
        public static int                       Keypad;
        public static int                       PanelTouchControl;
        public static int                       OSDConfig;
        public static int                       LightSensorMode;
        public static int                       BrightnessValue;
        /// <summary>
        /// Read from the registry on load and replaced from the text boxes only when "Program
        /// execution" is applied. BgwMCUConfiguration_RunWorkerCompleted writes them back to the
        /// registry.
        /// </summary>
        public static string                    ExecutableFile;
        public static string                    ArgumentsString;
        /// <summary>
        /// These are indexes into LEDConfigList and are also the mode numbers passed to SetLEDMode.
        /// For example, 0 selects "Disabled" and 5 selects "UART 1 TX".
        /// </summary>
        public static int                       ModeOfLED_1;
        public static int                       ModeOfLED_2;
        /// <summary>
        /// Each Apply click assigns a fresh worker to its field, so a field refers only to the most
        /// recently started operation of that kind.
        /// </summary>
        public static System.ComponentModel.BackgroundWorker bgwFunctionButton;
        public static System.ComponentModel.BackgroundWorker bgwMCUFunctionKey;
        public static System.ComponentModel.BackgroundWorker bgwMCUKeypad;
        public static System.ComponentModel.BackgroundWorker bgwMCUBrightness;
        public static System.ComponentModel.BackgroundWorker bgwLEDConfiguration;
        public static System.ComponentModel.BackgroundWorker bgwMCUPanelTouchControl;
        public static System.ComponentModel.BackgroundWorker bgwMCUOSDConfig;
        /// <summary>
        /// Order matters here: a combo box's SelectedIndex is the position in this list, and the
        /// same index is sent to the LED controller. Inserting or reordering entries changes which
        /// mode number each label sends.
        /// </summary>
        public List<string> LEDConfigList = new List<string> { "Disabled", "LAN 1", "LAN 2", "LAN 3", "LAN 4", "UART 1 TX", "UART 2 TX", "UART 3 TX", "UART 1 RX", "UART 2 RX", "UART 3 RX" };
        
        /// <summary>
        /// With bRevert false, GetSystemMenu returns a handle to the window's current system menu
        /// rather than resetting it, so the EnableMenuItem calls below act on the live menu.
        /// </summary>
        [DllImport("user32.dll")]
        static extern IntPtr GetSystemMenu(IntPtr hWnd, bool bRevert);
        [DllImport("user32.dll")]
        static extern bool EnableMenuItem(IntPtr hMenu, uint uIDEnableItem, uint uEnable);
        /// <summary>
        /// Makes sure the Windows service named below is running before the window loads, waiting
        /// up to 30 seconds. WaitForStatus throws on timeout. Any exception is printed and
        /// swallowed, so the window opens even when the service cannot be started.
        /// </summary>
        public MainWindow()
        {
            InitializeComponent();

            try
            {
                ServiceController sc = new ServiceController("MxPanelConfigService");
                TimeSpan timeout = TimeSpan.FromMilliseconds(30000);      // 30 seconds

                // Reading Status throws when no service of that name is installed, which jumps to
                // the catch and skips the directory and logger setup.
                if (sc != null && (sc.Status != ServiceControllerStatus.Running))
                {
                    sc.Start();
                    sc.WaitForStatus(ServiceControllerStatus.Running, timeout);
                }
                // Sets the working directory to the executable's folder so that relative paths
                // resolve there, whatever directory the program was launched from.
                System.IO.Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory);
                Eventlogger = new Logger(AppDomain.CurrentDomain.BaseDirectory + "\\Log.txt");
            }
            catch(Exception ex) 
            {
                Console.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// Every Get...FromMCU method follows the same pattern: it creates a controller and passes
        /// a static field by ref for the controller to fill. An exception is printed and swallowed,
        /// and UpdateUIStatus then works with whatever the field holds.
        /// </summary>
        private void GetOSDConfigFromMCU()
        {
            MCUOSDConfig osdConfig = new MCUOSDConfig();

            try
            {
                osdConfig.GetOSDConfig(ref OSDConfig);
                Console.WriteLine("GetOSDConfig:" + OSDConfig.ToString());
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        private void GetPanelTouchControlFromMCU()
        {
            MCUPanelTouchControl panelTouchControl = new MCUPanelTouchControl();

            try
            {
                panelTouchControl.GetPanelTouchControl(ref PanelTouchControl);
                Console.WriteLine("GetPanelTouchControl:" + PanelTouchControl.ToString());
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }

        }

        private void GetFunctionButtonFromMCU()
        {
            MCUFunctionButton functionKey = new MCUFunctionButton();

            try
            {
                functionKey.GetFunctionButton(ref FunctionKey);
                Console.WriteLine("GetFunctionButton:" + FunctionKey.ToString());
            }
            catch(Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// The touch-control button state is stored in the Keypad field, which drives the
        /// rbKeypadON/rbKeypadOFF pair.
        /// </summary>
        private void GetTouchControlButtonFromMCU()
        {
            MCUTouchControlButton touchControl = new MCUTouchControlButton();

            try
            {
                touchControl.GetTouchControl(ref Keypad);
                Console.WriteLine("GetTouchControlButton:" + Keypad.ToString());
            }
            catch(Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        private void GetLightSensorModeFromMCU()
        {

            MCULightSensorMode lightSensorMode = new MCULightSensorMode();
            try
            {
                lightSensorMode.GetLightSensorMode(ref LightSensorMode);
                Console.WriteLine("GetLightSensorMode:" + LightSensorMode.ToString());
            }
            catch(Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// The value read here positions the slider, which UpdateUIStatus shows only for manual
        /// brightness.
        /// </summary>
        private void GetBrightnessValueFromMCU()
        {
            MCUBrightnessValue brightnessValue = new MCUBrightnessValue();

            try
            {
                brightnessValue.GetBrightnessValue(ref BrightnessValue);
                Console.WriteLine("GetBrightnessValue:" + BrightnessValue.ToString());
            }
            catch(Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// Reads both values from the HKEY_LOCAL_MACHINE FunctionButton key. ToString then turns
        /// whatever the registry holds into the text shown in the two text boxes.
        /// </summary>
        private void GetExecutionFilePathFromRegistry()
        {
            // Registry.GetValue returns string.Empty here when the value is absent under an
            // existing key, and null when the key itself is missing; both read as empty.
            ExecutableFile = (Registry.GetValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\SELMERIA\\PanelConfig\\FunctionButton", "ExecutableFile", string.Empty) ?? string.Empty).ToString();
            ArgumentsString = (Registry.GetValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\SELMERIA\\PanelConfig\\FunctionButton", "ArgumentsString", string.Empty) ?? string.Empty).ToString();
        }

        /// <summary>
        /// Convert.ToInt32(null) returns 0, so a missing key or value gives index 0, the "Disabled"
        /// entry of LEDConfigList.
        /// </summary>
        private void GetLEDStatusFromRegistry()
        {
            ModeOfLED_1= Convert.ToInt32(Registry.GetValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\SELMERIA\\PanelConfig\\CommunicationLED", "ModeOfLED_1", null));
            ModeOfLED_2= Convert.ToInt32(Registry.GetValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\SELMERIA\\PanelConfig\\CommunicationLED", "ModeOfLED_2", null));
        }

        /// <summary>
        /// Registry.SetValue creates the key if it does not exist. Writing under HKEY_LOCAL_MACHINE
        /// needs write access to that key, and a refusal throws from this method.
        /// </summary>
        private void WriteExecutionFilePathToRegistry()
        {
            Registry.SetValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\SELMERIA\\PanelConfig\\FunctionButton", "ExecutableFile", ExecutableFile, RegistryValueKind.String);
            Registry.SetValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\SELMERIA\\PanelConfig\\FunctionButton", "ArgumentsString", ArgumentsString, RegistryValueKind.String);
        }

        /// <summary>
        /// Copies the cached codes into the controls. A code that matches no case falls through to
        /// default and leaves that radio group as it already was. Run it only after ItemsSource is
        /// set on the LED combo boxes, so that the indexes refer to existing items.
        /// </summary>
        private void UpdateUIStatus()
        {
            switch (FunctionKey)
            {
                case (int)DefFunctionKey.FUNCTION_BUTTON_DISABLED:
                    rbFunctionKey_1.IsChecked = true;
                    break;
                case (int)DefFunctionKey.FUNCTION_BUTTON_LIGHT_TOGGLE:
                    rbFunctionKey_2.IsChecked = true;
                    break;
                case (int)DefFunctionKey.FUNCTION_BUTTON_PROGRAM_EXECUTION:
                    rbFunctionKey_3.IsChecked = true;
                    break;
                default:
                    break;
            }

            FilePath.Text = ExecutableFile;
            ArgumentsText.Text = ArgumentsString;

            switch (Keypad)
            {
                case (int)DefKeypad.TOUCH_CONTROL_DISABLED:
                    rbKeypadOFF.IsChecked = true;
                    break;
                case (int)DefKeypad.TOUCH_CONTROL_ENABLED:
                    rbKeypadON.IsChecked = true;
                    break;
                default:
                    break;
            }
            switch (LightSensorMode)
            {
                case (int)DefLightSensorMode.LIGHTSENSOR_DISABLE:
                    rbBrightnessManual.IsChecked = true;
                    break;
                case (int)DefLightSensorMode.LIGHTSENSOR_ENABLE:
                    rbBrightnessAuto_1.IsChecked = true;
                    break;
                case (int)DefLightSensorMode.LIGHTSENSOR_AUTO_ADJUST_BACKLIGHT:
                    rbBrightnessAuto_2.IsChecked = true;
                    break;
                default:
                    break;
            }
            // Slider coerces a value outside its Minimum and Maximum to the nearest bound, so an
            // out-of-range reading moves the thumb to an end.
            sBrightness.Value = BrightnessValue;

            switch (PanelTouchControl)
            {
                case (int)DefPanelTouch.TOUCH_DISABLED:
                    rbPanelTouchOFF.IsChecked = true;
                    break;
                case (int)DefPanelTouch.TOUCH_ENABLED:
                    rbPanelTouchON.IsChecked = true;
                    break;
                default:
                    break;
            }

            cbLEDConfig1.SelectedIndex = ModeOfLED_1;
            cbLEDConfig2.SelectedIndex = ModeOfLED_2;

            // There is no default branch here; any other OSD code leaves both buttons unchanged.
            switch(OSDConfig)
            {
                case (int)DefOSDConfig.OSD_CONFIG_DISABLED:
                    rbOSDConfigOFF.IsChecked = true;
                    break;
                case (int)DefOSDConfig.OSD_CONFIG_ENABLE:
                    rbOSDConfigON.IsChecked = true;
                    break;
            }
        }
        /// <summary>
        /// Touches controls, so it must run on the UI thread; the DoWork handlers reach it through
        /// Dispatcher.BeginInvoke. It greys the close command and disables four Apply buttons while
        /// a device write is in progress.
        /// </summary>
        private void ButtonLock()
        {
            IntPtr hwnd = GetSystemMenu(new WindowInteropHelper(this).Handle, false);
            EnableMenuItem(hwnd, SC_CLOSE, MF_GRAYED);
            btnFunctionKey_Apply.IsEnabled = false;
            btnKeypad_Apply.IsEnabled = false;
            btnBrightness_Apply.IsEnabled = false;
            btnLed1_Apply.IsEnabled = false;
        }

        /// <summary>
        /// Reverses ButtonLock and is queued from every completion handler, on both the success and
        /// failure paths.
        /// </summary>
        private void ButtonUnlock()
        {
            IntPtr hwnd = GetSystemMenu(new WindowInteropHelper(this).Handle, false);
            EnableMenuItem(hwnd, SC_CLOSE, MF_ENABLED);
            btnFunctionKey_Apply.IsEnabled = true;
            btnKeypad_Apply.IsEnabled = true;
            btnBrightness_Apply.IsEnabled = true;
            btnLed1_Apply.IsEnabled = true;
        }
        /// <summary>
        /// Runs the six device reads back to back on the UI thread, pausing 100 ms between
        /// successive ones, so the window stays unresponsive until they finish. After the registry
        /// reads, it fills the combo boxes before UpdateUIStatus selects their indexes. It then
        /// calls the Checked handlers directly so that the program-execution and brightness-value
        /// groups match the restored selection.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            GetFunctionButtonFromMCU();
            Thread.Sleep(100);
            GetTouchControlButtonFromMCU();
            Thread.Sleep(100);
            GetLightSensorModeFromMCU();
            Thread.Sleep(100);
            GetBrightnessValueFromMCU();
            Thread.Sleep(100);
            GetPanelTouchControlFromMCU();
            Thread.Sleep(100);
            GetOSDConfigFromMCU();

            GetExecutionFilePathFromRegistry();

            GetLEDStatusFromRegistry();

            cbLEDConfig1.ItemsSource = LEDConfigList;
            cbLEDConfig2.ItemsSource = LEDConfigList;

            UpdateUIStatus();

            if (rbFunctionKey_1.IsChecked == true)
            {
                RbFunctionKey_1_Checked(sender, e);
            }
            else if (rbFunctionKey_2.IsChecked == true)
            {
                RbFunctionKey_2_Checked(sender, e);
            }
            else if (rbFunctionKey_3.IsChecked == true)
            {
                RbFunctionKey_3_Checked(sender, e);
            }

            if (rbBrightnessAuto_1.IsChecked == true)
            {
                RbBrightnessAuto_Checked(sender, e);
            }
            else if (rbBrightnessAuto_2.IsChecked == true)
            {
                RbBrightnessAuto_2_Checked(sender, e);
            }
            else
            {
                RbBrightnessManual_Checked(sender, e);
            }
        }
        private void BgwMCUConfiguration_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Runs on the UI thread for every Apply except the LED one. A result of 0 counts as
            // success and a worker that threw as failure. Any success also rewrites the registry
            // with the current ExecutableFile and ArgumentsString. Those two fields are only
            // refreshed from the text boxes when "Program execution" is applied, so other Apply
            // buttons write back the values already held.
            if (e.Error == null && (int)e.Result == (int)DefStatus.SELMERIA_SUCCESS)
            {
                WriteExecutionFilePathToRegistry();

                // RunWorkerCompleted already runs on the UI thread here. BeginInvoke queues the
                // unlock and the modal popup, so ShowDialog's loop starts after this handler has
                // returned.
                this.Dispatcher.BeginInvoke(new Action(() => {
                    this.ButtonUnlock();

                    // The flag passed to PopupDialog is true on the success branch and false on
                    // the failure branch, and Owner keeps the dialog centred on and modal to this
                    // window.
                    PopupDialog popupDialog = new PopupDialog(true);
                    popupDialog.Owner = this;
                    popupDialog.ShowDialog();

                    Console.WriteLine("Set up complete.");
                })); 
            }
            else
            {
                this.Dispatcher.BeginInvoke(new Action(() => {
                    this.ButtonUnlock();

                    PopupDialog popupDialog = new PopupDialog(false);
                    popupDialog.Owner = this;
                    popupDialog.ShowDialog();

                    Console.WriteLine("Set up failed.");
                }));
            }
        }

        /// <summary>
        /// Only option 3 (program execution) uses a path and arguments, so options 1 and 2 hide
        /// that group and option 3 shows it.
        /// </summary>
        private void RbFunctionKey_1_Checked(object sender, RoutedEventArgs e)
        {
            gbProgramExecution.Visibility = Visibility.Hidden;
        }

        private void RbFunctionKey_2_Checked(object sender, RoutedEventArgs e)
        {
            gbProgramExecution.Visibility = Visibility.Hidden;
        }

        private void RbFunctionKey_3_Checked(object sender, RoutedEventArgs e)
        {
            gbProgramExecution.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Both automatic modes hide the slider group because BtnBrightness_Apply_Click sends a
        /// brightness value only in manual mode.
        /// </summary>
        private void RbBrightnessAuto_Checked(object sender, RoutedEventArgs e)
        {
            gbBrightnessValue.Visibility = Visibility.Hidden;
        }

        private void RbBrightnessAuto_2_Checked(object sender, RoutedEventArgs e)
        {
            gbBrightnessValue.Visibility = Visibility.Hidden;
        }

        private void RbBrightnessManual_Checked(object sender, RoutedEventArgs e)
        {
            gbBrightnessValue.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Maps the checked radio to a function-button code and returns without starting a worker
        /// when none is checked. Only the program-execution choice copies the text boxes into the
        /// static fields that the completion handler later saves.
        /// </summary>
        private void BtnFunctionKey_Apply_Click(object sender, RoutedEventArgs e)
        {
            Int32 function_mode;

            if (rbFunctionKey_1.IsChecked == true)
            {
                function_mode = (int)DefFunctionKey.FUNCTION_BUTTON_DISABLED;
            }
            else if (rbFunctionKey_2.IsChecked == true)
            {
                function_mode = (int)DefFunctionKey.FUNCTION_BUTTON_LIGHT_TOGGLE;
            }
            else if (rbFunctionKey_3.IsChecked == true)
            {
                function_mode = (int)DefFunctionKey.FUNCTION_BUTTON_PROGRAM_EXECUTION;
                ExecutableFile = FilePath.Text;
                ArgumentsString = ArgumentsText.Text;
            }
            else
            {
                return;
            }

            // Handlers are attached before RunWorkerAsync. The boxed code becomes e.Argument in
            // DoWork.
            bgwMCUFunctionKey = new System.ComponentModel.BackgroundWorker();
            bgwMCUFunctionKey.DoWork += BgwMCUFunctionKey_DoWork;
            bgwMCUFunctionKey.RunWorkerCompleted += BgwMCUConfiguration_RunWorkerCompleted;
            bgwMCUFunctionKey.RunWorkerAsync(function_mode);
        }

        /// <summary>
        /// Runs on a thread-pool thread, so controls are reached only through BeginInvoke. The
        /// queued lock may therefore take effect after the device call has already started. The
        /// setter's status becomes e.Result for the completion handler, and the cache changes only
        /// on success. If the setter throws, e.Error is set and FunctionKey keeps its old value.
        /// </summary>
        private void BgwMCUFunctionKey_DoWork(object sender, DoWorkEventArgs e)
        {
            this.Dispatcher.BeginInvoke(new Action(() => {
                this.ButtonLock();
            }));

            MCUFunctionButton functionKey = new MCUFunctionButton();

            e.Result = functionKey.SetFunctionButton((Int32)e.Argument);

            if ((Int32)e.Result == (int)DefStatus.SELMERIA_SUCCESS)
            {
                FunctionKey = (Int32)e.Argument;
            }
        }

        /// <summary>
        /// Anything other than rbKeypadON being checked, including neither button being checked,
        /// sends the disabled code.
        /// </summary>
        private void BtnKeypad_Apply_Click(object sender, RoutedEventArgs e)
        {
            Int32 touch_control_mode;

            if (rbKeypadON.IsChecked == true)
            {
                touch_control_mode = (int)DefKeypad.TOUCH_CONTROL_ENABLED;
            }
            else
            {
                touch_control_mode = (int)DefKeypad.TOUCH_CONTROL_DISABLED;
            }

            bgwMCUKeypad = new System.ComponentModel.BackgroundWorker();
            bgwMCUKeypad.DoWork += BgwMCUKeypad_DoWork;
            bgwMCUKeypad.RunWorkerCompleted += BgwMCUConfiguration_RunWorkerCompleted;
            bgwMCUKeypad.RunWorkerAsync(touch_control_mode);
        }

        private void BgwMCUKeypad_DoWork(object sender, DoWorkEventArgs e)
        {
            this.Dispatcher.BeginInvoke(new Action(() => {
                this.ButtonLock();
            }));

            MCUTouchControlButton touchControl = new MCUTouchControlButton();

            e.Result = touchControl.SetTouchControl((Int32)e.Argument);

            if((Int32)e.Result == (int)DefStatus.SELMERIA_SUCCESS)
            {
                Keypad = (Int32)e.Argument;
            }
        }

        /// <summary>
        /// The list carries one item for the automatic modes and two for manual mode, and DoWork
        /// uses the count to pick its path. For example, manual mode with the slider at 73.6 gives
        /// [LIGHTSENSOR_DISABLE, 73], because the cast truncates toward zero.
        /// </summary>
        private void BtnBrightness_Apply_Click(object sender, RoutedEventArgs e)
        {
            int lightSensorMode = 0;
            int brightnessValue = 0;

            List<Object> para = new List<Object>();

            if (rbBrightnessAuto_1.IsChecked == true)
            {
                lightSensorMode = (int)DefLightSensorMode.LIGHTSENSOR_ENABLE;
                para.Add(lightSensorMode);
            }
            else if (rbBrightnessAuto_2.IsChecked == true)
            {
                lightSensorMode = (int)DefLightSensorMode.LIGHTSENSOR_AUTO_ADJUST_BACKLIGHT;
                para.Add(lightSensorMode);
            }
            else
            {
                lightSensorMode = (int)DefLightSensorMode.LIGHTSENSOR_DISABLE;
                para.Add(lightSensorMode);

                brightnessValue = (int)sBrightness.Value;
                para.Add(brightnessValue);
            }

            bgwMCUBrightness = new System.ComponentModel.BackgroundWorker();
            bgwMCUBrightness.DoWork += bgwMCUBrightness_DoWork;
            bgwMCUBrightness.RunWorkerCompleted += BgwMCUConfiguration_RunWorkerCompleted;
            bgwMCUBrightness.RunWorkerAsync(para);
        }

        /// <summary>
        /// In manual mode it writes the sensor mode first and the brightness only if that succeeds.
        /// e.Result ends up holding the status of the last call made, so a failed mode write skips
        /// the brightness write and reports that failure. Both caches change only after both writes
        /// succeed.
        /// </summary>
        private void bgwMCUBrightness_DoWork(object sender, DoWorkEventArgs e)
        {
            this.Dispatcher.BeginInvoke(new Action(() => {
                this.ButtonLock();
            }));

            List<Object> parameter = e.Argument as List<Object>;
            MCULightSensorMode lightSensorMode = new MCULightSensorMode();
            
            if (parameter.Count > 1)
            {
                e.Result = lightSensorMode.SetLightSensorMode((int)parameter[0]);

                if ((Int32)e.Result == (int)DefStatus.SELMERIA_SUCCESS)
                {
                    MCUBrightnessValue brightnessValue = new MCUBrightnessValue();
                    e.Result = brightnessValue.SetBrightnessValue((int)parameter[1]);

                    if ((Int32)e.Result == (int)DefStatus.SELMERIA_SUCCESS)
                    {
                        LightSensorMode = (int)parameter[0];
                        BrightnessValue = (int)parameter[1];
                    }
                }
            }
            else
            {
                e.Result = lightSensorMode.SetLightSensorMode((int)parameter[0]);
                if ((Int32)e.Result == (int)DefStatus.SELMERIA_SUCCESS)
                {
                    LightSensorMode = (int)parameter[0];
                }
            }
        }

        /// <summary>
        /// Each combo box's SelectedIndex is sent as the LED mode, with the first box going to the
        /// communication group and the second to the LAN group. An empty selection gives -1.
        /// </summary>
        private void BtnLed1_Apply_Click(object sender, RoutedEventArgs e)
        {
            List<Object> para = new List<Object>();

            int modeNum_LED1 = cbLEDConfig1.SelectedIndex;
            int modeNum_LED2 = cbLEDConfig2.SelectedIndex;
            para.Add(modeNum_LED1);
            para.Add(modeNum_LED2);

            bgwLEDConfiguration = new System.ComponentModel.BackgroundWorker();
            bgwLEDConfiguration.DoWork += BgwLEDConfiguration_DoWork;
            bgwLEDConfiguration.RunWorkerCompleted += BgwLEDConfiguration_RunWorkerCompleted;
            bgwLEDConfiguration.RunWorkerAsync(para);
        }

        /// <summary>
        /// Success here is judged only by whether DoWork threw. A worker that returns normally
        /// always gets the success popup, since DoWork sets no Result to inspect.
        /// </summary>
        private void BgwLEDConfiguration_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                this.Dispatcher.BeginInvoke(new Action(() => {
                    this.ButtonUnlock();

                    PopupDialog popupDialog = new PopupDialog(false);
                    popupDialog.Owner = this;
                    popupDialog.ShowDialog();

                    Console.WriteLine("Set up failed.");
                }));
            }
            else
            {
                this.Dispatcher.BeginInvoke(new Action(() => {
                    this.ButtonUnlock();

                    PopupDialog popupDialog = new PopupDialog(true);
                    popupDialog.Owner = this;
                    popupDialog.ShowDialog();

                    Console.WriteLine("Set up complete.");
                }));
            }
        }

        /// <summary>
        /// Sets the communication group and then the LAN group, with a 500 ms pause between the two
        /// calls. Both caches are updated only after both calls have returned without an exception.
        /// </summary>
        private void BgwLEDConfiguration_DoWork(object sender, DoWorkEventArgs e)
        {
            this.Dispatcher.BeginInvoke(new Action(() => {
                this.ButtonLock();
            }));

            List<Object> parameter = e.Argument as List<Object>;

            PanelLEDFunction.SetLEDMode((int)PanelLEDFunction.DefLEDGroup.LED_GROUP_COMMUNICATION, ((int)parameter[0]));
            Thread.Sleep(500);
            PanelLEDFunction.SetLEDMode((int)PanelLEDFunction.DefLEDGroup.LED_GROUP_LAN, ((int)parameter[1]));

            ModeOfLED_1 = (int)parameter[0];
            ModeOfLED_2 = (int)parameter[1];
        }

        /// <summary>
        /// The chosen path goes only into the text box, as a full path. It reaches ExecutableFile
        /// and the registry only after "Program execution" is applied. Cancelling the dialog leaves
        /// the text unchanged.
        /// </summary>
        private void BrowseBtn_Click(object sender, RoutedEventArgs e)
        {
            Microsoft.Win32.OpenFileDialog openFileDlg = new Microsoft.Win32.OpenFileDialog();
            openFileDlg.Title = "Select file";
            openFileDlg.Filter = "exe files (*.exe)|*.exe|txt files (*.txt)|*.txt|All files (*.*)|*.*";
            if (openFileDlg.ShowDialog() == true)
            {
                FilePath.Text = System.IO.Path.GetFullPath(openFileDlg.FileName);
            }
        }

        /// <summary>
        /// Works like the keypad Apply: any state other than rbPanelTouchON being checked sends the
        /// disabled code.
        /// </summary>
        private void btnPanelTouch_Apply_Click(object sender, RoutedEventArgs e)
        {
            Int32 touch_control_mode;

            if (rbPanelTouchON.IsChecked == true)
            {
                touch_control_mode = (int)DefPanelTouch.TOUCH_ENABLED;
            }
            else
            {
                touch_control_mode = (int)DefPanelTouch.TOUCH_DISABLED;
            }

            bgwMCUPanelTouchControl = new System.ComponentModel.BackgroundWorker();
            bgwMCUPanelTouchControl.DoWork += BgwMCUPanelTouchControl_DoWork;
            bgwMCUPanelTouchControl.RunWorkerCompleted += BgwMCUConfiguration_RunWorkerCompleted;
            bgwMCUPanelTouchControl.RunWorkerAsync(touch_control_mode);
        }

        /// <summary>
        /// Same pattern as the other DoWork handlers: the lock is queued, the status becomes
        /// e.Result, and PanelTouchControl is updated only on success.
        /// </summary>
        private void BgwMCUPanelTouchControl_DoWork(object sender, DoWorkEventArgs e)
        {
            this.Dispatcher.BeginInvoke(new Action(() => {
                this.ButtonLock();
            }));

            MCUPanelTouchControl panelTouchControl = new MCUPanelTouchControl();

            e.Result = panelTouchControl.SetPanelTouchControl((Int32)e.Argument);

            if ((Int32)e.Result == (int)DefStatus.SELMERIA_SUCCESS)
            {
                PanelTouchControl = (Int32)e.Argument;
            }
        }

        /// <summary>
        /// Any state other than rbOSDConfigON being checked sends OSD_CONFIG_DISABLED.
        /// </summary>
        private void btnOSDConfig_Apply_Click(object sender, RoutedEventArgs e)
        {
            Int32 osd_config;

            if (rbOSDConfigON.IsChecked == true)
            {
                osd_config = (int)DefOSDConfig.OSD_CONFIG_ENABLE;
            }
            else
            {
                osd_config = (int)DefOSDConfig.OSD_CONFIG_DISABLED;
            }

            bgwMCUOSDConfig = new System.ComponentModel.BackgroundWorker();
            bgwMCUOSDConfig.DoWork += BgwOSDConfig_DoWork;
            bgwMCUOSDConfig.RunWorkerCompleted += BgwMCUConfiguration_RunWorkerCompleted;
            bgwMCUOSDConfig.RunWorkerAsync(osd_config);
        }

        /// <summary>
        /// OSDConfig is overwritten only when the controller returns the success code, so the cache
        /// keeps the previous value after a failed or throwing write.
        /// </summary>
        private void BgwOSDConfig_DoWork(object sender, DoWorkEventArgs e)
        {
            this.Dispatcher.BeginInvoke(new Action(() => {
                this.ButtonLock();
            }));

            MCUOSDConfig osdConfig = new MCUOSDConfig();

            e.Result = osdConfig.SetOSDConfig((Int32)e.Argument);

            if ((Int32)e.Result == (int)DefStatus.SELMERIA_SUCCESS)
            {
                OSDConfig = (Int32)e.Argument;
            }
        }
    }
}
