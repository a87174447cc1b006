/*
 * The hardware report that the presets, the home page's status bar and the runtime health check
 * read. It is taken once, the Windows way: the primary screen through Windows Forms, the graphics
 * card, processor and Windows edition through WMI, the card's full memory size from the display
 * adapter's registry key, and memory through the Visual Basic ComputerInfo class. A query that
 * fails leaves its values at 0 or "Unknown" and throws nothing, which is what ShadderConfig's
 * zero-width and zero-VRAM rules expect. Available memory alone is read afresh on every use,
 * because the status bar shows it live.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Management;
using System.Text.RegularExpressions;
using Microsoft.VisualBasic.Devices;
using Microsoft.Win32;

namespace ShadderV10 {
    public sealed class HardwareInfo {
        const double Gb = 1024.0 * 1024.0 * 1024.0;
        // The display adapters' device class; each numbered subkey is one adapter driver.
        const string DisplayClassKey = @"SYSTEM\CurrentControlSet\Control\Class\{4d36e968-e325-11ce-bfc1-08002be10318}";

        static readonly Lazy<HardwareInfo> current = new Lazy<HardwareInfo>(() => new HardwareInfo());

        /// <summary>
        /// The report of this machine, read on first use and kept for the life of the process.
        /// </summary>
        public static HardwareInfo Current { get { return current.Value; } }

        public int ScreenWidth { get; private set; }
        public int ScreenHeight { get; private set; }
        /// <summary>
        /// The main graphics card's memory in whole GB, or 0 when it is unknown.
        /// </summary>
        public int VramGb { get; private set; }
        public bool IsNvidia { get; private set; }
        public string GpuShortName { get; private set; }
        public string CpuShortName { get; private set; }
        public int LogicalThreads { get; private set; }
        public int RamGb { get; private set; }
        public string OsName { get; private set; }
        /// <summary>
        /// The file version of the D3D12 Agility runtime that the engine folder ships.
        /// </summary>
        public string AgilityVersion { get; private set; }

        public string VramLabel { get { return VramGb > 0 ? VramGb + " GB VRAM" : "VRAM Unknown"; } }

        /// <summary>
        /// Free physical memory in GB to one decimal, read again on each call; 0 when unknown.
        /// </summary>
        public double AvailRamGb {
            get {
                try { return Math.Round(new ComputerInfo().AvailablePhysicalMemory / Gb, 1); }
                catch { return 0; }
            }
        }

        HardwareInfo() {
            GpuShortName = CpuShortName = OsName = AgilityVersion = "Unknown";
            LogicalThreads = Environment.ProcessorCount;
            // Each query stands alone, so one that fails leaves the others' values in place.
            try {
                System.Drawing.Rectangle screen = System.Windows.Forms.Screen.PrimaryScreen.Bounds;
                ScreenWidth = screen.Width;
                ScreenHeight = screen.Height;
            } catch { }
            try { ReadGraphicsCard(); } catch { }
            try { CpuShortName = Shorten(FirstWmiValue("Win32_Processor", "Name")); } catch { }
            try { OsName = FirstWmiValue("Win32_OperatingSystem", "Caption").Replace("Microsoft ", "").Trim(); } catch { }
            try { RamGb = (int)Math.Round(new ComputerInfo().TotalPhysicalMemory / Gb); } catch { }
            try {
                string core = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "engine", "D3D12", "D3D12Core.dll");
                if (File.Exists(core)) {
                    FileVersionInfo v = FileVersionInfo.GetVersionInfo(core);
                    AgilityVersion = v.FileMajorPart + "." + v.FileMinorPart + "." + v.FileBuildPart;
                }
            } catch { }
        }

        /// <summary>
        /// Takes the adapter with the most memory as the main card. Win32_VideoController's
        /// AdapterRAM is a 32-bit count that stops at 4 GB, so the full size comes from the
        /// driver's HardwareInformation.qwMemorySize, and AdapterRAM serves only where that is
        /// missing.
        /// </summary>
        void ReadGraphicsCard() {
            long best = -1;
            string bestName = null;
            using (var searcher = new ManagementObjectSearcher("SELECT Name, AdapterRAM FROM Win32_VideoController")) {
                foreach (ManagementBaseObject card in searcher.Get()) {
                    string name = Convert.ToString(card["Name"]).Trim();
                    long bytes = RegistryMemorySize(name);
                    if (bytes <= 0 && card["AdapterRAM"] != null) bytes = Convert.ToInt64(card["AdapterRAM"]);
                    if (bytes > best) { best = bytes; bestName = name; }
                }
            }
            if (bestName == null) return;
            GpuShortName = Shorten(bestName);
            IsNvidia = bestName.IndexOf("NVIDIA", StringComparison.OrdinalIgnoreCase) >= 0;
            VramGb = (int)Math.Round(Math.Max(0, best) / Gb);
        }

        static long RegistryMemorySize(string adapterName) {
            using (RegistryKey cls = Registry.LocalMachine.OpenSubKey(DisplayClassKey)) {
                if (cls == null) return 0;
                foreach (string sub in cls.GetSubKeyNames()) {
                    // The class key also holds a Properties subkey that refuses to open.
                    try {
                        using (RegistryKey adapter = cls.OpenSubKey(sub)) {
                            if (adapter == null || adapterName != adapter.GetValue("DriverDesc") as string) continue;
                            object size = adapter.GetValue("HardwareInformation.qwMemorySize");
                            if (size != null) return Convert.ToInt64(size);
                        }
                    } catch { }
                }
            }
            return 0;
        }

        static string FirstWmiValue(string wmiClass, string property) {
            using (var searcher = new ManagementObjectSearcher("SELECT " + property + " FROM " + wmiClass)) {
                foreach (ManagementBaseObject o in searcher.Get())
                    return Convert.ToString(o[property]);
            }
            return "Unknown";
        }

        /// <summary>
        /// Drops trademark marks, vendor words and clock or core suffixes: "NVIDIA GeForce RTX 3060
        /// Laptop GPU" gives "RTX 3060 Laptop GPU", and "Intel(R) Core(TM) i7-10750H CPU @ 2.60GHz"
        /// gives "Core i7-10750H".
        /// </summary>
        static string Shorten(string name) {
            name = Regex.Replace(name, @"\s+(@|with\s).*$", "");
            name = Regex.Replace(name, @"\(R\)|\(TM\)|\bNVIDIA\b|\bGeForce\b|\bIntel\b|\bAMD\b|\bCPU\b|\bProcessor\b|\b\d+-Core\b", "", RegexOptions.IgnoreCase);
            return Regex.Replace(name, @"\s+", " ").Trim();
        }
    }
}
