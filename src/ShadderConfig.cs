/*
 * Holds every launcher and tuner setting as public fields and fills them in three layers. Field
 * initializers run first. The constructor then sets the data, cache and log folders beside the
 * executable, looks for the game executable, and calls ApplyPreset with a preset chosen from the
 * reported video memory and screen shape. Load then lays the key=value file on top, field by
 * field, and Save writes every field back in the same format. Call Load after construction, or the
 * preset step will not run over the loaded values. Nothing here validates the string values;
 * callers get them as stored.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text;

namespace ShadderV10 {
    public sealed class ShadderConfig {
        // ------------------------------------------------------------ paths
        public string GameExe = "";
        public string DataDir = "";
        public string CacheDir = "";
        public string LogDir = "";
        /// <summary>
        /// Defaults to 0 and is only replaced when a loaded SelectedArtwork value parses as an int;
        /// otherwise the previous value is kept.
        /// </summary>
        public int SelectedArtwork;

        // ------------------------------------------------------------ graphics
        public string Preset = "6gb_1610_smooth";
        public string ConsoleProfile = "series-s";       // series-s | series-x
        public string DisplayMode = "borderless";
        public string Resolution = "1920x1200";
        public bool UltrawidePatches = true;
        /// <summary>
        /// Hdr is never set by ApplyPreset, so only this default or a loaded value decides it.
        /// </summary>
        public string Hdr = "off";
        public string FrameRate = "60";
        public bool NoTearing = true;
        public bool VSync;

        // ------------------------------------------------------------ upscaling / AI
        public string Upscaler = "dlss";
        public string UpscalerMode = "quality";
        public string DlssPreset = "auto";
        public string DlssInt8 = "auto-int8";
        public string Sharpening = "0.3";
        public string Sharpener = "rcas";
        /// <summary>
        /// RayReconstruction and FrameWarp below are outside the preset group, so changing presets
        /// keeps whatever value they already hold.
        /// </summary>
        public string RayReconstruction = "off";
        public string FrameGenerator = "dlss";
        public string FrameGeneration = "2x";
        public string FgFpsCap = "off";
        public string Reflex = "boost";
        public string FrameWarp = "off";

        // ------------------------------------------------------------ first person + UI
        public string FirstPerson = "off";
        public string FirstPersonFov = "game";
        public bool PerfOverlayOnStart = false;
        public string PanelScale = "100%";
        public bool HidePipelineBanner = false;

        // ------------------------------------------------------------ memory / streaming
        public string StreamBudgetMb = "1850";
        public string CardBudgetMb = "4800";
        public string TextureDetail = "1 level down";
        public string KeptMipsMb = "128";
        public string ArenaKeepMb = "256";
        public string MipBias = "auto";
        public string Anisotropy = "8";
        /// <summary>
        /// DStorageCacheGb is the one memory field that no preset sets.
        /// </summary>
        public string DStorageCacheGb = "default";

        // ------------------------------------------------------------ raytracing
        public string RtMinimizeMemory = "on";
        public string RtPositionsMb = "256";
        public string RtFastTrace = "off";

        // ------------------------------------------------------------ visual
        public string VisualProfile = "balanced_console";
        public string DrawScale = "100%";
        /// <summary>
        /// Load turns a stored "90%" into "85%" for this field and for TrafficDensity, so "90%"
        /// never survives a load.
        /// </summary>
        public string CrowdDensity = "85%";
        public string TrafficDensity = "85%";
        public bool FmaSplit = true;
        public bool HairTileShadows = true;
        public bool WeatherFix = true;
        /// <summary>
        /// MotionBlur through GameLanguage are outside the preset group and keep their values
        /// across ApplyPreset calls.
        /// </summary>
        public string MotionBlur = "off";
        public string DepthOfField = "on";
        public string Vignette = "on";
        public string AimVignette = "on";
        public string DarkEdges = "on";
        public string HeatHaze = "on";
        public string GameLanguage = "auto";

        // ------------------------------------------------------------ content + admin
        public bool UltimateEdition = true;
        public bool ViceCityPack = true;
        public bool EnableWorldSmith = true;
        public string SubrenderWorkers = "auto";
        public bool SkipIntro = true;
        public bool AsyncCompute = true;
        public bool LazyPipelines = false;
        public bool ParachuteGuard = true;
        public bool AutoMinimize = true;
        public bool AboveNormalPriority = true;
        public bool GpuCrashDiagnostics = false;
        public bool NvHeapPrompted = false;

        // ------------------------------------------------------------ controller
        public string DsInput = "auto";
        public bool DsTriggers = true;
        public string DsTriggerStrength = "strong";
        public bool DsHaptics = true;

        // ------------------------------------------------------------ extra user switches
        public string ExtraSwitches = "";

        public ShadderConfig() {
            // BaseDirectory is the folder of the running application, so the three working folders
            // always sit beside it until Load supplies non-blank replacements.
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            DataDir = Path.Combine(dir, "data");
            CacheDir = Path.Combine(dir, "cache");
            LogDir = Path.Combine(dir, "logs");

            // The candidates are tried in array order, and the first one that exists wins. The
            // copy beside the application is tried last, after the three fixed drive paths.
            string[] candidates = new string[] {
                @"E:\GTA6.Xbox.v1.0.2.1\game_scarlett_master.exe",
                @"D:\GTA6.Xbox.v1.0.2.1\game_scarlett_master.exe",
                @"C:\GTA6.Xbox.v1.0.2.1\game_scarlett_master.exe",
                Path.Combine(dir, "game_scarlett_master.exe")
            };
            foreach (string c in candidates) {
                // The break keeps the first match. If no file exists, GameExe stays empty.
                if (File.Exists(c)) { this.GameExe = c; break; }
            }

            // Hardware-aware default.
            HardwareInfo hw = HardwareInfo.Current;
            // The screen counts as 16:10 when its width-to-height ratio is within 0.05 of 1.6. For
            // example, 1920x1200 gives 1.6 (true), 1680x1050 gives 1.6 (true), and 1920x1080 gives
            // about 1.778, off by 0.178 (false). A zero width or height yields false before any
            // division happens.
            bool widePanel = hw.ScreenWidth > 0 && hw.ScreenHeight > 0 &&
                Math.Abs(((double)hw.ScreenWidth / hw.ScreenHeight) - 1.6) < 0.05;
            // Memory buckets work as follows: 4 or 6 picks "6gb_1610_smooth", 8 or 12 picks
            // "8gb_high", and 16 picks "16gb_ultra". A value of zero or less falls to the last
            // branch and also gets "6gb_1610_smooth". The constructor never picks "6gb_max_fps";
            // that preset is reached only through an explicit ApplyPreset call.
            if (hw.VramGb > 0 && hw.VramGb <= 6)       ApplyPreset("6gb_1610_smooth", widePanel);
            else if (hw.VramGb > 6 && hw.VramGb <= 12) ApplyPreset("8gb_high", widePanel);
            else if (hw.VramGb > 12)                   ApplyPreset("16gb_ultra", widePanel);
            else                                       ApplyPreset("6gb_1610_smooth", widePanel);
        }

        /// <summary>
        /// Overwrites a fixed group of resolution, upscaling, frame generation, memory, ray tracing
        /// and visual-density fields for a known preset id, with prefer1610 choosing 16:10
        /// resolutions and the ultrawide patches. Fields outside that group keep their current
        /// values. For an unknown id only Preset changes and every other field stays as it was.
        /// </summary>
        public void ApplyPreset(string id, bool prefer1610) {
            // Hardware is read again on each call, so vendor-dependent choices follow the current
            // report even when called long after construction.
            HardwareInfo hw = HardwareInfo.Current;
            // Preset is assigned before the id is matched, so an unrecognised id is still recorded
            // and saved even though no settings follow it.
            this.Preset = id;
            if (id == "6gb_1610_smooth") {
                ConsoleProfile = "series-s";
                Resolution = prefer1610 ? "1920x1200" : "1920x1080";
                // UltrawidePatches simply mirrors prefer1610 in every preset.
                UltrawidePatches = prefer1610;
                DisplayMode = "borderless";
                // Every preset uses the same vendor rule. When IsNvidia is true, Upscaler and
                // FrameGenerator are "dlss" and Reflex is "boost". Otherwise they are "xess",
                // "xess" and "off".
                Upscaler = hw.IsNvidia ? "dlss" : "xess";
                UpscalerMode = "quality";
                DlssPreset = "auto";
                DlssInt8 = "auto-int8";
                FrameGenerator = hw.IsNvidia ? "dlss" : "xess";
                FrameGeneration = "2x";
                FgFpsCap = "off";
                FrameRate = "60";
                Reflex = hw.IsNvidia ? "boost" : "off";
                Sharpening = "0.3";
                Sharpener = "rcas";
                StreamBudgetMb = "1850";
                CardBudgetMb = "4800";
                TextureDetail = "1 level down";
                KeptMipsMb = "128";
                ArenaKeepMb = "256";
                Anisotropy = "8";
                MipBias = "auto";
                RtMinimizeMemory = "on";
                RtPositionsMb = "256";
                RtFastTrace = "off";
                VisualProfile = "balanced_console";
                DrawScale = "100%";
                CrowdDensity = "85%";
                TrafficDensity = "85%";
                // Every preset ends with NoTearing true and VSync false, so applying any preset
                // clears a VSync choice the user made.
                NoTearing = true;
                VSync = false;
                FmaSplit = true;
                HairTileShadows = true;
                WeatherFix = true;
            } else if (id == "6gb_max_fps") {
                ConsoleProfile = "series-s";
                Resolution = prefer1610 ? "1680x1050" : "1920x1080";
                UltrawidePatches = prefer1610;
                DisplayMode = "borderless";
                Upscaler = hw.IsNvidia ? "dlss" : "xess";
                UpscalerMode = prefer1610 ? "quality" : "balanced";
                DlssPreset = "auto";
                // "auto-perf" appears only in this preset; the other branches use "auto-int8" or
                // "off".
                DlssInt8 = "auto-perf";
                FrameGenerator = hw.IsNvidia ? "dlss" : "xess";
                FrameGeneration = "2x";
                FgFpsCap = "off";
                FrameRate = "60";
                Reflex = hw.IsNvidia ? "boost" : "off";
                Sharpening = "0.3";
                Sharpener = "rcas";
                StreamBudgetMb = "1800";
                CardBudgetMb = "4700";
                TextureDetail = "1 level down";
                KeptMipsMb = "128";
                ArenaKeepMb = "256";
                Anisotropy = "8";
                MipBias = "auto";
                RtMinimizeMemory = "on";
                RtPositionsMb = "192";
                RtFastTrace = "off";
                // Lower draw scale and densities (80%, 75%, 75%) and a 192 MB ray tracing
                // positions value set this preset apart from "6gb_1610_smooth", which uses 100%,
                // 85%, 85% and 256.
                VisualProfile = "max_fps";
                DrawScale = "80%";
                CrowdDensity = "75%";
                TrafficDensity = "75%";
                NoTearing = true;
                VSync = false;
                FmaSplit = true;
                HairTileShadows = true;
                WeatherFix = true;
            } else if (id == "8gb_high") {
                // The larger presets switch ConsoleProfile to "series-x"; both 6 GB presets use
                // "series-s".
                ConsoleProfile = "series-x";
                Resolution = prefer1610 ? "1920x1200" : "1920x1080";
                UltrawidePatches = prefer1610;
                DisplayMode = "borderless";
                Upscaler = hw.IsNvidia ? "dlss" : "xess";
                UpscalerMode = "quality";
                DlssPreset = "auto";
                DlssInt8 = "auto-int8";
                FrameGenerator = hw.IsNvidia ? "dlss" : "xess";
                FrameGeneration = "2x";
                FgFpsCap = "off";
                FrameRate = "60";
                Reflex = hw.IsNvidia ? "boost" : "off";
                Sharpening = "0.3";
                Sharpener = "rcas";
                StreamBudgetMb = "3200";
                // "default" here replaces the explicit 4800/4700 numbers of the smaller presets.
                CardBudgetMb = "default";
                TextureDetail = "full";
                KeptMipsMb = "256";
                ArenaKeepMb = "256";
                Anisotropy = "16";
                MipBias = "auto";
                RtMinimizeMemory = "auto";
                RtPositionsMb = "384";
                RtFastTrace = "auto";
                VisualProfile = "balanced_console";
                DrawScale = "100%";
                CrowdDensity = "100%";
                TrafficDensity = "100%";
                NoTearing = true;
                VSync = false;
                FmaSplit = true;
                HairTileShadows = true;
                WeatherFix = true;
            } else if (id == "16gb_ultra") {
                ConsoleProfile = "series-x";
                Resolution = prefer1610 ? "2560x1600" : "2560x1440";
                UltrawidePatches = prefer1610;
                DisplayMode = "borderless";
                Upscaler = hw.IsNvidia ? "dlss" : "xess";
                UpscalerMode = "quality";
                // A fixed DlssPreset of "K" and DlssInt8 "off" are set only here; the other
                // presets leave DlssPreset at "auto".
                DlssPreset = "K";
                DlssInt8 = "off";
                FrameGenerator = hw.IsNvidia ? "dlss" : "xess";
                FrameGeneration = "2x";
                FgFpsCap = "off";
                FrameRate = "60";
                Reflex = hw.IsNvidia ? "boost" : "off";
                Sharpening = "0.2";
                Sharpener = "rcas";
                // Three memory values become "default" here, with ArenaKeepMb still pinned at
                // "256" in every preset.
                StreamBudgetMb = "default";
                CardBudgetMb = "default";
                TextureDetail = "full";
                KeptMipsMb = "default";
                ArenaKeepMb = "256";
                Anisotropy = "16";
                MipBias = "auto";
                // The ray tracing settings run from "on"/"off" in the smallest presets to
                // "off"/"all" here, with the positions value rising from 192 to 512 across the
                // presets.
                RtMinimizeMemory = "off";
                RtPositionsMb = "512";
                RtFastTrace = "all";
                VisualProfile = "stock";
                DrawScale = "100%";
                CrowdDensity = "100%";
                TrafficDensity = "100%";
                NoTearing = true;
                VSync = false;
                FmaSplit = true;
                HairTileShadows = true;
                WeatherFix = true;
            }
        }

        /// <summary>
        /// Applies a saved file on top of the values already in the object. A missing file is
        /// silently ignored. Unknown keys are skipped, matching is case-sensitive, and when a key
        /// appears twice the later line wins. Keys absent from the file keep their constructor or
        /// preset values. Errors from File.ReadAllLines, such as an unreadable file, are not caught
        /// here.
        /// </summary>
        public void Load(string path) {
            if (!File.Exists(path)) return;

            foreach (string line in File.ReadAllLines(path)) {
                string l = line.Trim();
                // Lines are trimmed first, so indented comments starting with '#' or ';' are
                // skipped too. This also skips the header line Save writes.
                if (l.Length == 0 || l.StartsWith("#") || l.StartsWith(";")) continue;
                int eq = l.IndexOf('=');
                // IndexOf returns -1 when there is no '=' and 0 when the line starts with one,
                // such as "=5". Both cases are skipped, so every accepted key is non-empty.
                if (eq <= 0) continue;
                // The split is at the first '=' only. For example, "ExtraSwitches=-a=1" gives the
                // key "ExtraSwitches" and the value "-a=1".
                string key = l.Substring(0, eq).Trim();
                string v = l.Substring(eq + 1).Trim();

                switch (key) {
                    case "GameExe":
                        // The four path keys ignore blank values, so an empty saved path keeps the
                        // folder computed by the constructor. All other string keys accept an
                        // empty value as is.
                        if (!string.IsNullOrWhiteSpace(v))
                            GameExe = v;              break;
                    case "DataDir":
                        if (!string.IsNullOrWhiteSpace(v))
                            DataDir = v;              break;
                    case "CacheDir":
                        if (!string.IsNullOrWhiteSpace(v))
                            CacheDir = v;             break;
                    case "LogDir":
                        if (!string.IsNullOrWhiteSpace(v))
                            LogDir = v;               break;
                    // The braces give artIdx its own scope inside the switch section.
                    case "SelectedArtwork": {
                        int artIdx;
                        if (int.TryParse(v, out artIdx))
                            SelectedArtwork = artIdx; break;
                    }
                    // Only the preset name is restored; ApplyPreset is not called, so the
                    // individual keys in the file, not the preset, decide the loaded settings.
                    case "Preset":             Preset = v;               break;
                    case "ConsoleProfile":     ConsoleProfile = v;       break;
                    case "DisplayMode":        DisplayMode = v;          break;
                    case "Resolution":         Resolution = v;           break;
                    // The boolean rule is the same for every switch: "1" or "true" in any letter
                    // case gives true, and anything else, including "yes", "on" or an empty value,
                    // gives false.
                    case "UltrawidePatches":   UltrawidePatches = v == "1" || v.Equals("true", StringComparison.OrdinalIgnoreCase); break;
                    case "Hdr":                Hdr = v;                  break;
                    case "FrameRate":          FrameRate = v;            break;
                    case "NoTearing":          NoTearing = (v == "1" || v.Equals("true", StringComparison.OrdinalIgnoreCase)); break;
                    case "VSync":              VSync = (v == "1" || v.Equals("true", StringComparison.OrdinalIgnoreCase)); break;
                    case "Upscaler":           Upscaler = v;             break;
                    case "UpscalerMode":       UpscalerMode = v;         break;
                    case "DlssPreset":         DlssPreset = v;           break;
                    case "DlssInt8":           DlssInt8 = v;             break;
                    case "Sharpening":         Sharpening = v;           break;
                    case "Sharpener":          Sharpener = v;            break;
                    case "RayReconstruction":  RayReconstruction = v;    break;
                    case "FrameGenerator":     FrameGenerator = v;       break;
                    case "FrameGeneration":    FrameGeneration = v;      break;
                    case "FgFpsCap":           FgFpsCap = v;             break;
                    case "Reflex":             Reflex = v;               break;
                    case "FrameWarp":          FrameWarp = v;            break;
                    case "FirstPerson":        FirstPerson = v;          break;
                    case "FirstPersonFov":     FirstPersonFov = v;       break;
                    case "PerfOverlayOnStart": PerfOverlayOnStart = (v == "1" || v.Equals("true", StringComparison.OrdinalIgnoreCase)); break;
                    case "PanelScale":         PanelScale = v;           break;
                    case "HidePipelineBanner": HidePipelineBanner = (v == "1" || v.Equals("true", StringComparison.OrdinalIgnoreCase)); break;
                    case "StreamBudgetMb":     StreamBudgetMb = v;       break;
                    case "CardBudgetMb":       CardBudgetMb = v;         break;
                    case "TextureDetail":      TextureDetail = v;        break;
                    case "KeptMipsMb":         KeptMipsMb = v;           break;
                    case "ArenaKeepMb":        ArenaKeepMb = v;          break;
                    case "MipBias":            MipBias = v;              break;
                    case "Anisotropy":         Anisotropy = v;           break;
                    case "DStorageCacheGb":    DStorageCacheGb = v;      break;
                    case "RtMinimizeMemory":   RtMinimizeMemory = v;     break;
                    case "RtPositionsMb":      RtPositionsMb = v;        break;
                    case "RtFastTrace":        RtFastTrace = v;          break;
                    case "VisualProfile":      VisualProfile = v;        break;
                    case "DrawScale":          DrawScale = v;            break;
                    // Only the exact text "90%" is remapped; " 90 %" or "90" pass through
                    // unchanged.
                    case "CrowdDensity":       CrowdDensity = (v == "90%" ? "85%" : v); break;
                    case "TrafficDensity":     TrafficDensity = (v == "90%" ? "85%" : v); break;
                    case "FmaSplit":           FmaSplit = (v == "1" || v.Equals("true", StringComparison.OrdinalIgnoreCase)); break;
                    case "HairTileShadows":    HairTileShadows = (v == "1" || v.Equals("true", StringComparison.OrdinalIgnoreCase)); break;
                    case "WeatherFix":         WeatherFix = (v == "1" || v.Equals("true", StringComparison.OrdinalIgnoreCase)); break;
                    case "MotionBlur":         MotionBlur = v;           break;
                    case "DepthOfField":       DepthOfField = v;         break;
                    case "Vignette":           Vignette = v;             break;
                    case "AimVignette":        AimVignette = v;          break;
                    case "DarkEdges":          DarkEdges = v;            break;
                    case "HeatHaze":           HeatHaze = v;             break;
                    case "GameLanguage":       GameLanguage = v;         break;
                    case "UltimateEdition":    UltimateEdition = (v == "1" || v.Equals("true", StringComparison.OrdinalIgnoreCase)); break;
                    case "ViceCityPack":       ViceCityPack = (v == "1" || v.Equals("true", StringComparison.OrdinalIgnoreCase)); break;
                    case "EnableWorldSmith":   EnableWorldSmith = (v == "1" || v.Equals("true", StringComparison.OrdinalIgnoreCase)); break;
                    case "SubrenderWorkers":   SubrenderWorkers = v;     break;
                    case "SkipIntro":          SkipIntro = (v == "1" || v.Equals("true", StringComparison.OrdinalIgnoreCase)); break;
                    case "AsyncCompute":       AsyncCompute = (v == "1" || v.Equals("true", StringComparison.OrdinalIgnoreCase)); break;
                    case "LazyPipelines":      LazyPipelines = (v == "1" || v.Equals("true", StringComparison.OrdinalIgnoreCase)); break;
                    case "ParachuteGuard":     ParachuteGuard = (v == "1" || v.Equals("true", StringComparison.OrdinalIgnoreCase)); break;
                    case "AutoMinimize":       AutoMinimize = (v == "1" || v.Equals("true", StringComparison.OrdinalIgnoreCase)); break;
                    case "AboveNormalPriority": AboveNormalPriority = (v == "1" || v.Equals("true", StringComparison.OrdinalIgnoreCase)); break;
                    case "GpuCrashDiagnostics": GpuCrashDiagnostics = (v == "1" || v.Equals("true", StringComparison.OrdinalIgnoreCase)); break;
                    case "NvHeapPrompted":      NvHeapPrompted = (v == "1" || v.Equals("true", StringComparison.OrdinalIgnoreCase)); break;
                    case "DsInput":            DsInput = v;              break;
                    case "DsTriggers":         DsTriggers = (v == "1" || v.Equals("true", StringComparison.OrdinalIgnoreCase)); break;
                    case "DsTriggerStrength":  DsTriggerStrength = v;    break;
                    case "DsHaptics":          DsHaptics = (v == "1" || v.Equals("true", StringComparison.OrdinalIgnoreCase)); break;
                    case "ExtraSwitches":      ExtraSwitches = v;        break;
                }
            }
        }

        /// <summary>
        /// Rebuilds the whole file from the current fields in a fixed order, starting with a '#'
        /// header that Load skips. Each key written here has a matching case in Load, so a save
        /// followed by a load returns the same values, except that blank paths keep their
        /// constructor folders and a saved "90%" density becomes "85%".
        /// </summary>
        public void Save(string path) {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("# SHADDER v10 Configuration");
            // A null string field is written as an empty value. On reload the path keys then keep
            // their computed folders, and other keys become empty strings.
            Action<string, string> w = (k, v) => { sb.Append(k).Append('=').AppendLine(v ?? ""); };
            // Booleans are written as "1" or "0", which is the form Load's true/false rule reads
            // back.
            Action<string, bool> b = (k, v) => { sb.Append(k).Append('=').AppendLine(v ? "1" : "0"); };
            w("GameExe", GameExe);
            w("DataDir", DataDir);
            w("CacheDir", CacheDir);
            w("LogDir", LogDir);
            // The invariant culture keeps the integer text culture-neutral, so int.TryParse in
            // Load reads it back.
            w("SelectedArtwork", SelectedArtwork.ToString(CultureInfo.InvariantCulture));
            w("Preset", Preset);
            w("ConsoleProfile", ConsoleProfile);
            w("DisplayMode", DisplayMode);
            w("Resolution", Resolution);
            b("UltrawidePatches", UltrawidePatches);
            w("Hdr", Hdr);
            w("FrameRate", FrameRate);
            b("NoTearing", NoTearing);
            b("VSync", VSync);
            w("Upscaler", Upscaler);
            w("UpscalerMode", UpscalerMode);
            w("DlssPreset", DlssPreset);
            w("DlssInt8", DlssInt8);
            w("Sharpening", Sharpening);
            w("Sharpener", Sharpener);
            w("RayReconstruction", RayReconstruction);
            w("FrameGenerator", FrameGenerator);
            w("FrameGeneration", FrameGeneration);
            w("FgFpsCap", FgFpsCap);
            w("Reflex", Reflex);
            w("FrameWarp", FrameWarp);
            w("FirstPerson", FirstPerson);
            w("FirstPersonFov", FirstPersonFov);
            b("PerfOverlayOnStart", PerfOverlayOnStart);
            w("PanelScale", PanelScale);
            b("HidePipelineBanner", HidePipelineBanner);
            w("StreamBudgetMb", StreamBudgetMb);
            w("CardBudgetMb", CardBudgetMb);
            w("TextureDetail", TextureDetail);
            w("KeptMipsMb", KeptMipsMb);
            w("ArenaKeepMb", ArenaKeepMb);
            w("MipBias", MipBias);
            w("Anisotropy", Anisotropy);
            w("DStorageCacheGb", DStorageCacheGb);
            w("RtMinimizeMemory", RtMinimizeMemory);
            w("RtPositionsMb", RtPositionsMb);
            w("RtFastTrace", RtFastTrace);
            w("VisualProfile", VisualProfile);
            w("DrawScale", DrawScale);
            w("CrowdDensity", CrowdDensity);
            w("TrafficDensity", TrafficDensity);
            b("FmaSplit", FmaSplit);
            b("HairTileShadows", HairTileShadows);
            b("WeatherFix", WeatherFix);
            w("MotionBlur", MotionBlur);
            w("DepthOfField", DepthOfField);
            w("Vignette", Vignette);
            w("AimVignette", AimVignette);
            w("DarkEdges", DarkEdges);
            w("HeatHaze", HeatHaze);
            w("GameLanguage", GameLanguage);
            b("UltimateEdition", UltimateEdition);
            b("ViceCityPack", ViceCityPack);
            b("EnableWorldSmith", EnableWorldSmith);
            w("SubrenderWorkers", SubrenderWorkers);
            b("SkipIntro", SkipIntro);
            b("AsyncCompute", AsyncCompute);
            b("LazyPipelines", LazyPipelines);
            b("ParachuteGuard", ParachuteGuard);
            b("AutoMinimize", AutoMinimize);
            b("AboveNormalPriority", AboveNormalPriority);
            b("GpuCrashDiagnostics", GpuCrashDiagnostics);
            b("NvHeapPrompted", NvHeapPrompted);
            w("DsInput", DsInput);
            b("DsTriggers", DsTriggers);
            w("DsTriggerStrength", DsTriggerStrength);
            b("DsHaptics", DsHaptics);
            w("ExtraSwitches", ExtraSwitches);
            // Writes the whole file in one call, creating it or replacing any existing content.
            // The encoding is UTF-8 without a byte-order mark.
            File.WriteAllText(path, sb.ToString(), new UTF8Encoding(false));
        }
    }
}
