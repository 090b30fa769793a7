/*
 * Gathers facts about the running process and machine: executable location and name, version info,
 * the path used to start the program, build time, bitness, operating system version, whether a
 * process exists, and fixed build flags. The two paths are computed once in the static
 * constructor. A failure there is printed and leaves that property null. Most other members are
 * computed on each access, and several return null or a placeholder instead of throwing. OSVersion
 * adjusts the version that Windows reports in some cases, using a WMI caption that is cached after
 * the first query.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Management;
using System.Reflection;
namespace PRIRORA.UtilsLib
{
    [Obfuscation(Exclude = true, Feature = "renaming", ApplyToMembers = false)]
    public static class ProcessUtil
    {
        /// <summary>
        /// Caches the Win32_OperatingSystem caption after the first query, so WMI is asked at most
        /// once while the cache holds a value.
        /// </summary>
        private static string OsFriendlyName;
        /// <summary>
        /// Catching here matters: an exception escaping a static constructor would make every later
        /// use of ProcessUtil throw TypeInitializationException.
        /// </summary>
        static ProcessUtil()
        {
            try
            {
                ExecutablePath = GetExecutablePath();
            }
            catch (Exception e)
            {
                Console.WriteLine("{0}: Failed to get executable path with {1}", nameof(ProcessUtil), e);
            }
            try
            {
                OuterExecutablePath = GetOuterExecutablePath();
            }
            catch (Exception e)
            {
                Console.WriteLine("{0}: Failed to get outer executable path with {1}", nameof(ProcessUtil), e);
            }
        }

        /// <summary>
        /// Falls back to NameUnknown if the machine name cannot be read.
        /// </summary>
        public static string MachineName
        {
            get
            {
                try
                {
                    return Environment.MachineName;
                }
                catch (Exception)
                {
                    return "NameUnknown";
                }
            }
        }

        public static string ExecutablePath { get; }
        /// <summary>
        /// Machine name and executable name joined by a space; any failure gives Unknown.
        /// </summary>
        public static string ExecutableInfoString
        {
            get
            {
                try
                {
                    return MachineName + " " + ExecutableName;
                }
                catch (Exception)
                {
                    return "Unknown";
                }
            }
        }

        /// <summary>
        /// Tries candidates in order. First the entry assembly's location, or the calling
        /// assembly's when there is no entry assembly. Then the application base directory joined
        /// with the AppDomain friendly name. Then this library's own location. Each candidate is
        /// used only if that file exists, and an empty string is returned when none does.
        /// </summary>
        private static string GetExecutablePath()
        {
            Assembly assembly;
            if (Assembly.GetEntryAssembly() == null)
            {
                assembly = Assembly.GetCallingAssembly();
            }
            else
            {
                assembly = Assembly.GetEntryAssembly();
            }
            if (assembly != null && File.Exists(assembly.Location))
            {
                return assembly.Location;
            }
            if (File.Exists(AppDomain.CurrentDomain.BaseDirectory + AppDomain.CurrentDomain.FriendlyName))
            {
                return AppDomain.CurrentDomain.BaseDirectory + AppDomain.CurrentDomain.FriendlyName;
            }
            if (File.Exists(Assembly.GetExecutingAssembly().Location))
            {
                return Assembly.GetExecutingAssembly().Location;
            }
            return String.Empty;
        }

        /// <summary>
        /// Both this and ExecutableName derive from ExecutablePath on every access, so they reflect
        /// whatever the static constructor found.
        /// </summary>
        public static string ExecutableDirectory => Path.GetDirectoryName(ExecutablePath);

        public static string ExecutableName => Path.GetFileNameWithoutExtension(ExecutablePath);

        /// <summary>
        /// Returns null when the path is empty or the version info cannot be read, and
        /// ExecutableFileVersion passes that null through.
        /// </summary>
        public static FileVersionInfo ExecutableVersionInfo
        {
            get
            {
                try
                {
                    string executablePath = ExecutablePath;
                    if (!string.IsNullOrEmpty(executablePath))
                    {
                        return FileVersionInfo.GetVersionInfo(executablePath);
                    }
                    return null;
                }
                catch
                {
                    return null;
                }
            }
        }

        public static string ExecutableFileVersion => ExecutableVersionInfo?.FileVersion;

        /// <summary>
        /// Version of this library's assembly, not of the executable.
        /// </summary>
        public static Version AssemblyVersion => typeof(ProcessUtil).Assembly.GetName().Version;

        /// <summary>
        /// The first command-line argument names the program as it was started, which can differ
        /// from ExecutablePath.
        /// </summary>
        private static string GetOuterExecutablePath()
        {
            return Environment.GetCommandLineArgs()[0];
        }

        /// <summary>
        /// Builtin.CompileTime is treated as a tick count in UTC, converted to local time and
        /// formatted with the current culture's long date and long time patterns.
        /// </summary>
        public static string BuildTime => new DateTime(Builtin.CompileTime, DateTimeKind.Utc).ToLocalTime().ToLongDateString() + " " +
                                    new DateTime(Builtin.CompileTime, DateTimeKind.Utc).ToLocalTime().ToLongTimeString();

        public static string OuterExecutablePath { get; }
        public static string OuterExecutableDirectory => Path.GetDirectoryName(OuterExecutablePath);

        /// <summary>
        /// Relative paths resolve against the executable's folder rather than the current
        /// directory. Path.Combine returns the argument unchanged if it is already rooted.
        /// </summary>
        public static string ExecutableRelativePathToAbsolute(string executableRelativePath)
        {
            return Path.GetFullPath(Path.Combine(ExecutableDirectory, executableRelativePath));
        }

        public static string[] BuildTypes => new[] { "Debug", "Release", "Retail" };
        /// <summary>
        /// Fixed to Retail, one of the BuildTypes values.
        /// </summary>
        public static string BuildType => "Retail";

        public static int GetProcessId()
        {
            return Process.GetCurrentProcess().Id;
        }
        /// <summary>
        /// Pointer size reflects the process, not the machine, so a 32-bit process on a 64-bit
        /// system reports X32.
        /// </summary>
        public static Architecture Architecture => (IntPtr.Size == 8) ? Architecture.X64 : Architecture.X32;
        /// <summary>
        /// Only InvalidOperationException becomes null. That covers the deliberate throw for major
        /// versions 4 and 5, and First() finding no WMI result; other exception types propagate.
        /// </summary>
        public static OperatingSystem OSVersion
        {
            get
            {
                try
                {
                    return GetOperatingSystem();
                }
                catch (InvalidOperationException)
                {
                    return null;
                }
            }
        }

        private static OperatingSystem GetOperatingSystem()
        {
            var os = Environment.OSVersion;

            // The reported version is returned unchanged unless the platform is Win32NT and the
            // runtime's major version is 4 or lower.
            if (Environment.Version.Major > 4 || os.Platform != PlatformID.Win32NT)
            {
                return os;
            }
            switch (os.Version.Major)
            {
                case 4:
                case 5:
                    throw new InvalidOperationException($"I'm very impressed that you managed to make it this far. Your prize? This exception! Congratulations :)");
                case 6:
                    switch (os.Version.Minor)
                    {
                        case 0:
                            return os;
                        case 1:
                            // A reported 6.1 is returned as version 7.0, keeping the original
                            // build number.
                            return new OperatingSystem(PlatformID.Win32NT, new Version(7,0, os.Version.Build));
                        case 2:
                        {
                            // The query runs only while the cache is empty, so later calls reuse
                            // the first caption.
                            if (string.IsNullOrWhiteSpace(OsFriendlyName))
                            {
                                using (var searcher = new ManagementObjectSearcher("SELECT * FROM Win32_OperatingSystem"))
                                {
                                    OsFriendlyName = searcher
                                        .Get()
                                        .OfType<ManagementObject>()
                                        .Select(x => x.GetPropertyValue("Caption"))
                                        .First()
                                        .ToString();
                                }
                            }

                            // Order matters: a caption containing 8.1 also contains " 8", so 8.1
                            // has to be tested first. Example: Windows 8.1 Pro matches here, while
                            // Windows 10 Pro fails both 8 tests and matches " 10". A caption that
                            // matches none of the tests gives null.
                            if (OsFriendlyName.Contains("8.1"))
                            {
                                return new OperatingSystem(PlatformID.Win32NT, new Version(8, 1, os.Version.Build));
                            }
                            if (OsFriendlyName.Contains(" 8"))
                            {
                                return new OperatingSystem(PlatformID.Win32NT, new Version(8, 0, os.Version.Build));
                            }
                            if (OsFriendlyName.Contains(" 10"))
                            {
                                return new OperatingSystem(PlatformID.Win32NT, new Version(10, 0, os.Version.Build));
                            }
                            if (OsFriendlyName.Contains(" 11"))
                            {
                                return new OperatingSystem(PlatformID.Win32NT, new Version(11, 0, os.Version.Build));
                            }
                            return null;
                        }
                        default:
                            return os;
                    }
                default:
                    return os;
            }
        }

        public static bool IsInDevelopmentMode => false;
        /// <summary>
        /// Always false, because IsInDevelopmentMode is constant false. As a result, the queues'
        /// consumer threads trace exceptions and carry on instead of rethrowing.
        /// </summary>
        public static bool UnhandledExceptionsTerminateProcess => IsInDevelopmentMode;

        public static bool ProcessExists(string processName)
        {
            PriroraAssert.Assert(!string.IsNullOrEmpty(processName));
            try
            {
                // Names are matched without the .exe extension, and the method returns true as
                // soon as one match has not exited. If checking a process throws
                // InvalidOperationException, the search ends and false is returned.
                foreach (var process in Process.GetProcessesByName(processName))
                {
                    if (!process.HasExited)
                    {
                        return true;
                    }
                }
            }
            catch (InvalidOperationException)
            {
                // obsolete process, can be ignored.
            }
            return false;
        }
    }
}
