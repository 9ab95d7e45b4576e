/*
 * Builds an analytics event that describes the host machine: a friendly Windows name, the process
 * bitness, this assembly's version and the UI language. The Windows name is worked out once and
 * cached in a static field. Major and minor versions come from Environment.OSVersion, while a
 * GetVersionEx call supplies the service-pack string and product type. The platform ID picks a
 * lookup table. For NT 6.x, the kernel32.dll file version or a registry value refines the answer.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using Microsoft.Win32;
using Newtonsoft.Json.Linq;
using TDCAFAnalytics;
using TDCAFAnalytics.Interface;

namespace Seltevel.Common.Analytics
{
    public class SystemInformation : IAnalytics
    {
        #region Private Structures
        /// <summary>
        /// Sequential layout mirrors the native OSVERSIONINFOEX so GetVersionEx can fill it in
        /// place; the size field must be set to Marshal.SizeOf before the call.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct OSVERSIONINFOEX
        {
            public int dwOSVersionInfoSize;
            public int dwMajorVersion;
            public int dwMinorVersion;
            public int dwBuildNumber;
            public int dwPlatformId;
            /// <summary>
            /// Fixed 128-character inline buffer for the service-pack text; GetWin32WindowsName
            /// compares it against single letters.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public string szCSDVersion;
            public short wServicePackMajor;
            public short wServicePackMinor;
            public short wSuiteMask;
            /// <summary>
            /// Only 1 (client) and 3 (server) are mapped by the lookups below; any other value ends
            /// in "unknown".
            /// </summary>
            public byte wProductType;
            public byte wReserved;
        }
        #endregion

        [DllImport("kernel32.dll")]
        private static extern bool GetVersionEx(ref OSVERSIONINFOEX osVersionInfo);
        /// <summary>
        /// Null until Name is first read, then holds the resolved OS name for the life of the
        /// process.
        /// </summary>
        private static string s_Name;
        private string OSVersion => Environment.OSVersion.VersionString;
        /// <summary>
        /// One dictionary shared across reads of AdditionalProperties, so entries added by callers
        /// persist alongside the four refreshed keys.
        /// </summary>
        private IDictionary<string, JToken> additionalProperties = new Dictionary<string, JToken>();
        public IDictionary<string, JToken> AdditionalProperties
        {
            // Each read rewrites the same four keys and returns the same dictionary instance, so
            // values reflect the current thread at the time of the read.
            get
            {
                additionalProperties["OS Version"] = Name;
                // IntPtr.Size is 8 in a 64-bit process, giving "64bit"; it is 4 in a 32-bit
                // process, giving "32bit".
                additionalProperties["Platform"] = string.Format($"{IntPtr.Size * 8}bit");
                additionalProperties["TSM Version"] = string.Format($"{typeof(SystemInformation).Assembly.GetName().Version}");
                // return the parent culture as 'en' or 'de'...
                additionalProperties["Language"] = Thread.CurrentThread.CurrentCulture.Parent.ToString();

                return additionalProperties;
            }
        }

        /// <summary>
        /// Builds a fresh Event on every access, which in turn refreshes the shared property
        /// dictionary.
        /// </summary>
        public IEvent Event => new Event
        {
            EventName = "SYSTEM_ENV_INFO",
            GroupName = "DEVICE_INFO",
            AdditionalProperties = AdditionalProperties
        };
        public SystemInformation()
        {
        }

        /// <summary>
        /// The first read performs the P/Invoke and registry work; later reads return the cached
        /// string.
        /// </summary>
        private static string Name
        {
            get
            {
                if (s_Name != null)
                {
                    return s_Name;
                }

                s_Name = GetOSName();

                return s_Name;
            }
        }

        /// <summary>
        /// Uses the product version of the system kernel32.dll rather than the reported OS version,
        /// so NT 6.x reports can still be recognised as 10 or later.
        /// </summary>
        private static bool IsWindows10OrGreater()
        {
            try
            {
                //Returns true if we detect Windows 10
                var version = FileVersionInfo.GetVersionInfo(Path.Combine(Environment.SystemDirectory, "Kernel32.dll"));
                return version.ProductMajorPart >= 10;
            }
            catch
            {
                //If we get a failure here, return a safe value
                return false;
            }
        }

        /// <summary>
        /// Covers the Win32Windows family, which only has major version 4; minor 0, 10 and 90
        /// select the release, and the service-pack letter separates sub-releases. Any other
        /// combination returns "unknown".
        /// </summary>
        private static string GetWin32WindowsName(string csdVersion, int majorVersion, int minorVersion)
        {
            if (majorVersion == 4)
            {
                switch (minorVersion)
                {
                    case 0:
                        {
                            // The comparison is exact, so only the strings "B" or "C" mark OSR2.
                            if (csdVersion == "B" || csdVersion == "C")
                            {
                                return "Windows 95 OSR2";
                            }
                            return "Windows 95";
                        }
                    case 10:
                        {
                            if (csdVersion == "A")
                            {
                                return "Windows 98 Second Edition";
                            }
                            return "Windows 98";
                        }
                    case 90:
                        {
                            return "Windows Me";
                        }
                }
            }
            return "unknown";
        }

        /// <summary>
        /// Major 3 maps to NT 3.51 whatever the minor version. Majors 4 and 5 depend on product
        /// type or minor version. Major 6 defers to further checks, and any other major returns
        /// "unknown".
        /// </summary>
        private static string GetWindow32NTName(byte productType, int majorVersion, int minorVersion)
        {
            switch (majorVersion)
            {
                case 3:
                    {
                        return "Windows NT 3.51";
                    }
                case 4:
                    {
                        switch (productType)
                        {
                            case 1:
                                {
                                    return "Windows NT 4.0";
                                }
                            case 3:
                                {
                                    return "Windows NT 4.0 Server";
                                }
                        }
                        // Product types other than 1 or 3 break out to the final "unknown".
                        break;
                    }
                case 5:
                    {
                        switch (minorVersion)
                        {
                            case 0:
                                {
                                    return "Windows 2000";
                                }
                            case 1:
                                {
                                    return "Windows XP";
                                }
                            case 2:
                                {
                                    return "Windows Server 2003";
                                }
                        }
                        break;
                    }
                case 6:
                    {
                        if (IsWindows10OrGreater())
                        {
                            return "Windows 10";
                        }

                        // Reached when NT reports major 6 and kernel32.dll is below 10.
                        return GetOtherWindowsName(productType, majorVersion, minorVersion);
                    }
            }
            return "unknown";

        }

        /// <summary>
        /// Prefers the registry's CurrentVersion string over the values passed in. For example,
        /// "6.3" splits into 6 and 3, and with product type 1 that yields "Windows 8.1". An empty
        /// read keeps the passed minor version.
        /// </summary>
        private static string GetOtherWindowsName(byte productType, int majorVersion, int minorVersion)
        {
            //get updated values fr OS version from registry...
            var vCurrentMajorVersion = RegistryRead(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows NT\CurrentVersion", "CurrentVersion", "");
            if (!string.IsNullOrEmpty(vCurrentMajorVersion) && vCurrentMajorVersion.Trim().Length != 0)
            {
                var vMajorMinorArray = vCurrentMajorVersion.Split('.');
                majorVersion = Convert.ToInt32(vMajorMinorArray[0]);
                minorVersion = Convert.ToInt32(vMajorMinorArray[1]);
            }
            // Only the minor version selects the row. Within each row, product type 1 picks the
            // client name and 3 the server name.
            switch (minorVersion)
            {
                case 0:
                    {
                        switch (productType)
                        {
                            case 1:
                                {
                                    return "Windows Vista";
                                }
                            case 3:
                                {
                                    return "Windows Server 2008";
                                }
                        }
                        break;
                    }
                case 1:
                    {
                        switch (productType)
                        {
                            case 1:
                                {
                                    return "Windows 7";
                                }
                            case 3:
                                {
                                    return "Windows Server 2008 R2";
                                }
                        }
                        break;
                    }
                case 2:
                    {
                        switch (productType)
                        {
                            case 1:
                                {
                                    return "Windows 8";
                                }
                            case 3:
                                {
                                    return "Windows Server 2012";
                                }
                        }
                        break;
                    }
                case 3:
                    {
                        switch (productType)
                        {
                            case 1:
                                {
                                    return "Windows 8.1";
                                }
                            case 3:
                                {
                                    return "Windows Server 2012 R2";
                                }
                        }
                        break;
                    }
            }

            return "unknown";
        }

        /// <summary>
        /// Returns "unknown" when GetVersionEx reports failure or the platform is not listed.
        /// </summary>
        private static string GetOSName()
        {
            var rVal = "unknown";
            OperatingSystem osInfo = Environment.OSVersion;
            // The size must be filled in before the call so the API knows which structure version
            // it was given.
            var osVersionInfo = new OSVERSIONINFOEX { dwOSVersionInfoSize = Marshal.SizeOf(typeof(OSVERSIONINFOEX)) };
            if (GetVersionEx(ref osVersionInfo))
            {
                // The version numbers come from Environment.OSVersion; the native structure
                // supplies only the service-pack text and product type.
                var majorVersion = osInfo.Version.Major;
                var minorVersion = osInfo.Version.Minor;
                switch (osInfo.Platform)
                {
                    case PlatformID.Win32S:
                        {
                            rVal = "Windows 3.1";
                            break;
                        }
                    case PlatformID.WinCE:
                        {
                            rVal = "Windows CE";
                            break;
                        }
                    case PlatformID.Win32Windows:
                        {
                            rVal = GetWin32WindowsName(osVersionInfo.szCSDVersion, majorVersion, minorVersion);
                            break;
                        }
                    case PlatformID.Win32NT:
                        {
                            rVal = GetWindow32NTName(osVersionInfo.wProductType, majorVersion, minorVersion);
                            break;
                        }
                }
            }
            return rVal;
        }

        /// <summary>
        /// Matches exact uppercase hive names only, so callers upper-case the first path segment
        /// first. Any other name yields null.
        /// </summary>
        private static RegistryKey GetRegistryKey(string key)
        {
            if (key == "HKEY_CLASSES_ROOT")
            {
                return Registry.ClassesRoot;
            }

            if (key == "HKEY_CURRENT_USER")
            {
                return Registry.CurrentUser;
            }

            if (key == "HKEY_LOCAL_MACHINE")
            {
                return Registry.LocalMachine;
            }

            if (key == "HKEY_USERS")
            {
                return Registry.Users;
            }

            if (key == "HKEY_CURRENT_CONFIG")
            {
                return Registry.CurrentConfig;
            }
            return null;
        }

        /// <summary>
        /// Splits a full path such as "HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows
        /// NT\CurrentVersion" into a hive and the subkey "SOFTWARE\Microsoft\Windows
        /// NT\CurrentVersion". It returns the value, or DefaultValue when the value is absent.
        /// </summary>
        private static string RegistryRead(string RegistryPath, string Field, string DefaultValue)
        {
            var rVal = "";
            var dlmt = "";
            var sKeyName = "";

            try
            {
                RegistryKey rKey = null;
                var arrStr = RegistryPath.Split('\\');
                if (arrStr.Length != 0)
                {
                    // Upper-casing lets lower-case hive names such as "hkey_local_machine"
                    // resolve.
                    arrStr[0] = arrStr[0].ToUpper();
                    rKey = GetRegistryKey(arrStr[0]);

                    if (rKey != null)
                    {
                        // Rejoins the remaining segments with backslashes; the delimiter is empty
                        // before the first segment, so no leading separator appears.
                        for (var i = 1; i < arrStr.Length; i++)
                        {
                            sKeyName = sKeyName + dlmt + arrStr[i];
                            dlmt = "\\";
                        }

                        // A path naming only a hive reads nothing and returns an empty string.
                        if (sKeyName != "")
                        {
                            rKey = rKey.OpenSubKey(sKeyName);
                            // A value that is not a string makes the cast throw; the catch then
                            // returns the empty rVal.
                            rVal = (string)rKey.GetValue(Field, DefaultValue);
                            rKey.Close();

                        }
                    }
                }
            }
            catch
            {
                // Any exception, such as an unreadable key, yields whatever rVal held, which is an
                // empty string unless the read had completed.
                return rVal;
            }
            return rVal;
        }
    }
}
