namespace FuncButtonTouch
{
    using System;
    using System.Runtime.InteropServices;
    using System.Text;

    /// <summary>
    /// Win32 API Calls
    /// </summary>
    public class Win32Calls
    {
        /// <summary>
        /// Win32 error code GetLastError reports when CreateMutex opened an already existing named
        /// mutex instead of creating one. From managed code it is read with
        /// Marshal.GetLastWin32Error right after the call. That only works because the CreateMutex
        /// import sets SetLastError to true.
        /// </summary>
        public const int ERROR_ALREADY_EXISTS = 183;
        /// <summary>
        /// Create mutex 
        /// </summary>
        /// <param name="lpMutexAttributes">A pointer to the security attributes of the mutex.</param>
        /// <param name="bInitialOwner">TRUE then the calling thread obtains initial ownership of the mutex object. Otherwise, the calling thread does not obtain ownership of the mutex. </param>
        /// <param name="lpName">The name of the mutex object.</param>
        /// <returns>If the function succeeds, the return value is a handle to the mutex object. If the named mutex object existed before the function call, the function returns a valid handle to the existing object and GetLastError returns ERROR_ALREADY_EXISTS.</returns>
        [DllImport("kernel32", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern IntPtr CreateMutex(IntPtr lpMutexAttributes, bool bInitialOwner, string lpName);

        /// <summary>
        /// Releases ownership of the specified mutex object.
        /// </summary>
        /// <param name="hMutex">A handle to the mutex object.</param>
        /// <returns>If the function succeeds, the return value is nonzero.
        /// If the function fails, the return value is zero.</returns>
        [DllImport("kernel32", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public static extern bool ReleaseMutex(IntPtr hMutex);

        /// <summary>
        /// Closes an open object handle.
        /// </summary>
        /// <param name="hObject">A valid handle to an open object.</param>
        /// <returns>If the function succeeds, the return value is nonzero.</returns>
        [DllImport("kernel32", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern bool CloseHandle(IntPtr hObject);

        /// <summary>
        /// Copies a string into the specified section of an initialization file.
        /// </summary>
        /// <param name="section">The name of the section to which the string will be copied.
        /// If the section does not exist, it is created.
        /// The name of the section is case-independent;
        /// the string can be any combination of uppercase and lowercase letters.</param>
        /// <param name="key">The name of the key to be associated with a string.
        /// If the key does not exist in the specified section, it is created.
        /// If this parameter is null, the entire section, including all entries within the section, is deleted.</param>
        /// <param name="val">A null-terminated string to be written to the file.
        /// If this parameter is null, the key pointed to by the lpKeyName parameter is deleted.</param>
        /// <param name="filePath">Path of file.</param>
        /// <returns>If the function successfully copies the string to the initialization file, the return value is nonzero.</returns>
        [DllImport("kernel32", CharSet = CharSet.Unicode)]
        public static extern long WritePrivateProfileString(string section, string key, string val, string filePath);

        /// <summary>
        /// Retrieves a string from the specified section in an initialization file.
        /// </summary>
        /// <param name="section">The name of the section containing the key.
        /// If lpAppName is NULL, GetPrivateProfileString copies all section names in the file to the buffer.</param>
        /// <param name="key">The name of the key whose associated string is to be retrieved.
        /// If lpKeyName is NULL, all the key names in the section specified by the lpAppName parameter are copied to the buffer specified by the lpReturnedString parameter.</param>
        /// <param name="def">A default string. If the lpKeyName key cannot be found in the initialization file, GetPrivateProfileString copies the default string to the lpReturnedString buffer.
        /// If this parameter is NULL, the default is an empty string, "".
        /// Avoid specifying a default string with trailing blank characters. The function inserts a null character in the lpReturnedString buffer to strip any trailing blanks.</param>
        /// <param name="retVal">A pointer to the buffer that receives the retrieved string.</param>
        /// <param name="size">The size of the buffer pointed to by the lpReturnedString parameter, in characters.</param>
        /// <param name="filePath">Path of file.</param>
        /// <returns>The number of characters copied to the buffer, not including the terminating null character.</returns>
        [DllImport("kernel32", CharSet = CharSet.Unicode)]
        public static extern int GetPrivateProfileString(string section, string key, string def, StringBuilder retVal, int size, string filePath);
    }
}
