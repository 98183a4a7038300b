using System;
using System.Diagnostics;
using System.IO.Ports;
using System.Linq;
using System.Management;
using Microsoft.Win32;

namespace QuanoRex.Util
{
    /// <summary>
    /// Writes system information to the support log (OS, CPU, RAM, ports, processes, .NET, antivirus)
    /// </summary>
    public class SupportLog
    {
        public void getTimeAndDate() { Write(() => DateTime.Now.ToString()); }

        public void getWindowsVersion() { Write(() => Wmi("root\\CIMV2", "SELECT Caption, Version FROM Win32_OperatingSystem", "Caption", "Version")); }

        public void printIs64BitWindows() { Write(() => Environment.Is64BitOperatingSystem ? "64 bit" : "32 bit"); }

        public void getCPUInfo() { Write(() => Wmi("root\\CIMV2", "SELECT Name, NumberOfCores FROM Win32_Processor", "Name", "NumberOfCores")); }

        public void TotalPhysicalRam() { Write(() => "Total " + Convert.ToUInt64(Wmi("root\\CIMV2", "SELECT TotalPhysicalMemory FROM Win32_ComputerSystem", "TotalPhysicalMemory")) / (1024 * 1024) + " MB, "); }

        public void PrintAvailableRam() { Write(() => "available " + Convert.ToUInt64(Wmi("root\\CIMV2", "SELECT FreePhysicalMemory FROM Win32_OperatingSystem", "FreePhysicalMemory")) / 1024 + " MB"); }

        public void getPorts() { Write(() => string.Join(", ", SerialPort.GetPortNames())); }

        public void RunningApplications()
        {
            Write(() => string.Join("", Process.GetProcesses().Where(p => p.MainWindowHandle != IntPtr.Zero)
                .Select(p => Environment.NewLine + p.ProcessName + ": " + p.MainWindowTitle)));
        }

        public void RunningProcesses()
        {
            Write(() => string.Join("", Process.GetProcesses().OrderBy(p => p.ProcessName).Select(p => Environment.NewLine + p.ProcessName)));
        }

        public void getDotNetVersions()
        {
            Write(() =>
            {
                string s = "";
                using (RegistryKey ndp = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\NET Framework Setup\NDP"))
                {
                    foreach (string name in ndp.GetSubKeyNames().Where(n => n.StartsWith("v")))
                    {
                        using (RegistryKey k = ndp.OpenSubKey(name == "v4" ? @"v4\Full" : name))
                        {
                            s += Environment.NewLine + name + " " + (k == null ? "" : k.GetValue("Version", ""));
                        }
                    }
                }
                return s;
            });
        }

        public void printAntiVirus() { Write(() => Environment.NewLine + Wmi("root\\SecurityCenter2", "SELECT displayName FROM AntiVirusProduct", "displayName")); }

        private static string Wmi(string scope, string query, params string[] properties)
        {
            using (ManagementObjectSearcher searcher = new ManagementObjectSearcher(scope, query))
            {
                return string.Join(Environment.NewLine, searcher.Get().Cast<ManagementObject>()
                    .Select(mo => string.Join(" ", properties.Select(p => Convert.ToString(mo[p])))));
            }
        }

        private static void Write(Func<string> info)
        {
            string text;
            try
            {
                text = info();
            }
            catch (Exception e)
            {
                dbg_msg.traceException(e);
                text = "not available";
            }
            PrisaRex.PrisaRexWrapper.writeStringToSupportLog(text);
        }
    }
}
