/*
 * The settings jobs as the window drives them: the start-up preset, a preset card's ApplyPreset,
 * and Save then Load as every edit and the next start do; then the rules of Load and ApplyPreset
 * that those jobs rest on. The start-up test expects the CI screen: Xvfb at 1920x1200, under Mono,
 * where WMI reports no graphics card.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Xunit;

namespace ShadderV10.Tests {
    /// <summary>
    /// The tests pin down ShadderConfig's behaviour from outside, through its constructor,
    /// ApplyPreset, Save and Load and its public fields, without touching the file format directly.
    /// </summary>
    public class ShadderConfigTests {
        /// <summary>
        /// Snapshots every public instance field as a name-to-value map, so Assert.Equal on two
        /// snapshots compares each field at once and a field added later is covered with no test
        /// change; properties are not included.
        /// </summary>
        static Dictionary<string, object> Fields(ShadderConfig c) {
            return typeof(ShadderConfig).GetFields(BindingFlags.Public | BindingFlags.Instance).ToDictionary(f => f.Name, f => f.GetValue(c));
        }

        /// <summary>
        /// Load starts from constructor defaults, so each test sees only what the given lines
        /// change. The finally block deletes the temp file even when Load throws.
        /// </summary>
        static ShadderConfig Load(params string[] lines) {
            var cfg = new ShadderConfig();
            string path = Path.GetTempFileName();
            try {
                File.WriteAllLines(path, lines);
                cfg.Load(path);
            } finally {
                File.Delete(path);
            }
            return cfg;
        }

        /// <summary>
        /// The expected upscaler follows the machine's vendor report, so the same assertions hold
        /// on NVIDIA and non-NVIDIA machines.
        /// </summary>
        static string VendorUpscaler { get { return HardwareInfo.Current.IsNvidia ? "dlss" : "xess"; } }

        // ------------------------------------------------------------ the jobs

        [Fact]
        public void StartupPresetFollowsHardwareReportAndScreenShape() {
            // Only the constructor runs here, so every value checked below comes from its start-up
            // choice.
            var cfg = new ShadderConfig();
            // No VRAM figure falls to the 6 GB preset, and the 16:10 screen picks its resolution.
            Assert.Equal("6gb_1610_smooth", cfg.Preset);
            Assert.Equal("1920x1200", cfg.Resolution);
            Assert.True(cfg.UltrawidePatches);
            Assert.Equal(VendorUpscaler, cfg.Upscaler);
            Assert.Equal(Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "logs"), cfg.LogDir);
        }

        [Fact]
        public void PresetCardAppliesItsGroup() {
            var cfg = new ShadderConfig();
            // The false argument asks for the 16:9 resolution; the theory at the end shows true
            // giving the 16:10 one.
            cfg.ApplyPreset("8gb_high", false);
            Assert.Equal("8gb_high", cfg.Preset);
            Assert.Equal("series-x", cfg.ConsoleProfile);
            Assert.Equal("1920x1080", cfg.Resolution);
            Assert.False(cfg.UltrawidePatches);
            Assert.Equal("3200", cfg.StreamBudgetMb);
            Assert.Equal("default", cfg.CardBudgetMb);
            Assert.Equal("full", cfg.TextureDetail);
            Assert.Equal("100%", cfg.CrowdDensity);
            Assert.Equal(VendorUpscaler, cfg.Upscaler);
            Assert.Equal(VendorUpscaler, cfg.FrameGenerator);
        }

        [Fact]
        public void SaveThenLoadGivesBackEveryField() {
            var saved = new ShadderConfig();
            // The space in the path and the several '=' signs in ExtraSwitches check that such
            // values survive Save and Load.
            saved.GameExe = @"D:\Games\x y\game_scarlett_master.exe";
            saved.DataDir = "saves";
            saved.SelectedArtwork = 3;
            // The preset goes first so that the field edits below overwrite its values, as a
            // user's edits after picking a card do.
            saved.ApplyPreset("16gb_ultra", false);
            saved.Hdr = "on";
            saved.VSync = true;
            saved.PerfOverlayOnStart = true;
            saved.UltimateEdition = false;
            saved.NvHeapPrompted = true;
            // 65% comes back unchanged, while 90% would come back as 85% under the density rule
            // tested below.
            saved.CrowdDensity = "65%";
            saved.ExtraSwitches = "A=1 B=x=y";
            string path = Path.GetTempFileName();
            try {
                saved.Save(path);
                var loaded = new ShadderConfig();
                loaded.Load(path);
                Assert.Equal(Fields(saved), Fields(loaded));
            } finally {
                File.Delete(path);
            }
        }

        // ------------------------------------------------------------ Load's rules

        [Fact]
        public void LoadSkipsBlankCommentAndKeylessLines() {
            var before = Fields(new ShadderConfig());
            // The blank, whitespace-only, '#' and indented ';' lines, the line with no '=' and the
            // line with an empty key must all be skipped, leaving only FrameRate=30 to apply.
            var cfg = Load("", "   ", "# Preset=16gb_ultra", "  ; Resolution=3840x2160", "FrameRate", "=40", "FrameRate=30");
            var after = Fields(cfg);
            Assert.Equal("30", cfg.FrameRate);
            // FrameRate is put back to its default so that the comparison below proves no other
            // field moved.
            after["FrameRate"] = before["FrameRate"];
            Assert.Equal(before, after);
        }

        [Fact]
        public void LoadSplitsAtTheFirstEqualsAndTrims() {
            // Only the first '=' splits, so "-a=1" stays whole, and spaces around both key and
            // value are trimmed.
            var cfg = Load("ExtraSwitches=-a=1", "  Hdr =  on  ");
            Assert.Equal("-a=1", cfg.ExtraSwitches);
            Assert.Equal("on", cfg.Hdr);
        }

        [Fact]
        public void LoadKeepsConstructorFoldersForBlankPaths() {
            var fresh = new ShadderConfig();
            // A blank or whitespace-only DataDir, LogDir or GameExe leaves the constructor's
            // value, while CacheDir takes the given path.
            var cfg = Load("DataDir=", "LogDir=   ", "GameExe=", "CacheDir=C:\\cache", "Upscaler=");
            Assert.Equal(fresh.DataDir, cfg.DataDir);
            Assert.Equal(fresh.LogDir, cfg.LogDir);
            Assert.Equal(fresh.GameExe, cfg.GameExe);
            Assert.Equal("C:\\cache", cfg.CacheDir);
            // Other string keys take an empty value as it is.
            Assert.Equal("", cfg.Upscaler);
        }

        [Fact]
        public void LoadReadsOnlyOneAndTrueAsTrue() {
            // TRUE counts as true, so case is ignored, while "yes", "on" and an empty value all
            // read as false.
            var cfg = Load("VSync=TRUE", "PerfOverlayOnStart=1", "NoTearing=yes", "FmaSplit=on", "WeatherFix=");
            Assert.True(cfg.VSync);
            Assert.True(cfg.PerfOverlayOnStart);
            Assert.False(cfg.NoTearing);
            Assert.False(cfg.FmaSplit);
            Assert.False(cfg.WeatherFix);
        }

        [Fact]
        public void LoadTurnsNinetyPercentDensityIntoEightyFive() {
            // CrowdDensity=90% comes back as 85%, while TrafficDensity=90 stays as written.
            var cfg = Load("CrowdDensity=90%", "TrafficDensity=90");
            Assert.Equal("85%", cfg.CrowdDensity);
            Assert.Equal("90", cfg.TrafficDensity);
        }

        [Fact]
        public void LoadKeepsSelectedArtworkWhenTheValueIsNoNumber() {
            // Lines apply in order, and the second one, not being a number, leaves the 2 set by
            // the first.
            var cfg = Load("SelectedArtwork=2", "SelectedArtwork=second");
            Assert.Equal(2, cfg.SelectedArtwork);
        }

        // ------------------------------------------------------------ ApplyPreset's rules

        [Fact]
        public void ApplyPresetWithAnUnknownIdChangesOnlyPreset() {
            var cfg = new ShadderConfig();
            var before = Fields(cfg);
            // "custom" matches no preset group, so only Preset changes and the other fields keep
            // their constructor values.
            cfg.ApplyPreset("custom", false);
            var after = Fields(cfg);
            Assert.Equal("custom", cfg.Preset);
            after["Preset"] = before["Preset"];
            Assert.Equal(before, after);
        }

        [Fact]
        public void ApplyPresetKeepsFieldsOutsideItsGroupAndClearsVSync() {
            var cfg = new ShadderConfig();
            cfg.RayReconstruction = "on";
            cfg.FrameWarp = "on";
            cfg.Hdr = "on";
            cfg.DStorageCacheGb = "4";
            cfg.MotionBlur = "on";
            cfg.GameLanguage = "de-DE";
            cfg.SkipIntro = false;
            cfg.VSync = true;
            cfg.NoTearing = false;
            // With the 16:10 flag set, the preset changes its own group but leaves the fields set
            // above alone, apart from turning VSync off and NoTearing on.
            cfg.ApplyPreset("6gb_max_fps", true);
            Assert.Equal("on", cfg.RayReconstruction);
            Assert.Equal("on", cfg.FrameWarp);
            Assert.Equal("on", cfg.Hdr);
            Assert.Equal("4", cfg.DStorageCacheGb);
            Assert.Equal("on", cfg.MotionBlur);
            Assert.Equal("de-DE", cfg.GameLanguage);
            Assert.False(cfg.SkipIntro);
            Assert.False(cfg.VSync);
            Assert.True(cfg.NoTearing);
        }

        /// <summary>
        /// Each row gives a preset id, its 16:10 resolution and its 16:9 one; for 16gb_ultra, true
        /// gives 2560x1600 and false gives 2560x1440.
        /// </summary>
        [Theory]
        [InlineData("6gb_1610_smooth", "1920x1200", "1920x1080")]
        [InlineData("6gb_max_fps", "1680x1050", "1920x1080")]
        [InlineData("8gb_high", "1920x1200", "1920x1080")]
        [InlineData("16gb_ultra", "2560x1600", "2560x1440")]
        public void ApplyPresetChoosesTheSixteenByTenResolutionWhenPreferred(string id, string wide, string standard) {
            var cfg = new ShadderConfig();
            cfg.ApplyPreset(id, true);
            Assert.Equal(wide, cfg.Resolution);
            Assert.True(cfg.UltrawidePatches);
            // The second call on the same config shows that the flag overwrites both the
            // resolution and UltrawidePatches, rather than only setting them once.
            cfg.ApplyPreset(id, false);
            Assert.Equal(standard, cfg.Resolution);
            Assert.False(cfg.UltrawidePatches);
        }
    }
}
