/*
 * Builds three sub-pages of the launcher window and a header summary line, all bound to the shared
 * settings object _cfg. Rows receive a getter and setter pair, so a control reads the current
 * value and writes edits back into _cfg, and most edits persist at once through
 * _cfg.Save(_configPath). The engine page fills _healthPanel through RefreshHealthPanel, which
 * checks for runtime files under _engineDir and can be called again to redraw the pills. The
 * telemetry page only creates its value blocks, summary text and history host and stores them in
 * fields for RefreshTelemetryUI to fill. Each path row registers a callback in _syncActions so its
 * text box can be reloaded from the settings.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Interop;
using System.Windows.Shell;

namespace ShadderV10 {
    public sealed partial class MainWindow : Window {

        /// <summary>
        /// Assembles the engine page from two cards: CPU, pipeline and controller rows plus a
        /// free-text switch box, then the runtime health check. Each row gets lambdas over a _cfg
        /// property, so the row itself never stores the setting.
        /// </summary>
        UIElement BuildEngineModsPage() {
            var pg = MakeSubPage("Engine, Entitlements & WorldSmith Mod Menu","Unlock built-in edition bonuses, toggle WorldSmith Trainer VI cleanly (0% overhead when OFF), and verify runtime packs.", out StackPanel body);

            var cpu = MakeCard("CPU, PIPELINES & CONTROLLER", out StackPanel cpuPanel);
            // The offered values are the literal strings stored in SubrenderWorkers; "auto" stays
            // a string here and is not turned into a thread count.
            cpuPanel.Children.Add(MakeComboRow("Subrender Worker Threads", "auto picks optimal thread count (6–8) for longest-first parallel draw recording.", new[]{ "auto","5","6","7","8" }, () => _cfg.SubrenderWorkers, v => _cfg.SubrenderWorkers = v));
            cpuPanel.Children.Add(MakeToggleRow("Skip Intro Logos (-skipToIIS)", "Jumps straight into the main menu / loading screen.", () => _cfg.SkipIntro, v => _cfg.SkipIntro = v));
            cpuPanel.Children.Add(MakeToggleRow("Async Compute Queue", "Overlaps compute shaders with graphics rendering (recommended ON).", () => _cfg.AsyncCompute, v => _cfg.AsyncCompute = v));
            cpuPanel.Children.Add(MakeToggleRow("Lazy Pipeline Compilation", "Defers unused pipelines until drawn (keep OFF after first warm-up for hitch-free driving).", () => _cfg.LazyPipelines, v => _cfg.LazyPipelines = v));
            cpuPanel.Children.Add(MakeToggleRow("Parachute Mission Crash Guard", "Prevents mission soft-locks during parachute sequences.", () => _cfg.ParachuteGuard, v => _cfg.ParachuteGuard = v));
            cpuPanel.Children.Add(MakeToggleRow("Auto-Minimize Launcher While Playing", "Minimizes SHADDER v10 during gameplay so it uses ~0% CPU/GPU.", () => _cfg.AutoMinimize, v => _cfg.AutoMinimize = v));
            cpuPanel.Children.Add(MakeToggleRow("Above-Normal Process Priority", "Prioritizes the game without starving Windows audio threads.", () => _cfg.AboveNormalPriority, v => _cfg.AboveNormalPriority = v));
            cpuPanel.Children.Add(MakeToggleRow("GPU Crash Diagnostics (DRED)", "Enables D3D12 DRED breadcrumbs for crash logs (slight overhead; use only when debugging).", () => _cfg.GpuCrashDiagnostics, v => _cfg.GpuCrashDiagnostics = v));
            cpuPanel.Children.Add(MakeComboRow("DualSense / PlayStation Input", "auto detects native HID or SDL3; native enables full PS5 adaptive triggers & haptics.", new[]{ "auto","native","sdl" }, () => _cfg.DsInput, v => _cfg.DsInput = v));
            cpuPanel.Children.Add(MakeComboRow("DualSense Trigger Strength", "Adaptive trigger resistance level on PS5 DualSense controllers.", new[]{ "strong","medium","weak","off" }, () => _cfg.DsTriggerStrength, v => _cfg.DsTriggerStrength = v));
            
            // The label stack takes the star column and the text box a fixed 320-pixel column, so
            // the box keeps its width however wide the page grows.
            var switchGrid = new Grid { Margin = new Thickness(0,12,0,6) };
            switchGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            switchGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(320) });
            var swl = new StackPanel { VerticalAlignment = VerticalAlignment.Center };
            swl.Children.Add(new TextBlock { Text = "Extra Engine Switches (Optional)", Foreground = Brushes.White, FontSize = 13.5, FontWeight = FontWeights.SemiBold });
            swl.Children.Add(new TextBlock { Text = "Space-separated KEY=VAL overrides passed directly to the runtime.", Foreground = B("#9B91B8"), FontSize = 11.8, Margin = new Thickness(0,2,0,0) });
            Grid.SetColumn(swl, 0);
            switchGrid.Children.Add(swl);
            // The box is seeded once from _cfg.ExtraSwitches and, unlike the path rows, adds
            // nothing to _syncActions, so nothing here reloads it if the setting changes later.
            var swBox = new TextBox { Height = 36, Background = B("#1C152E"), Foreground = Brushes.White, BorderBrush = B("#3F2E60"), Padding = new Thickness(10,7,10,7), FontSize = 12.5, Text = _cfg.ExtraSwitches };
            // The handler is attached after Text is set, so seeding the box does not trigger a
            // save. After that every keystroke stores the raw, untrimmed text and writes the
            // config file; typing "A=1" saves three times.
            swBox.TextChanged += (s,e)=>{ _cfg.ExtraSwitches = swBox.Text; _cfg.Save(_configPath); };
            Grid.SetColumn(swBox, 1);
            switchGrid.Children.Add(swBox);
            cpuPanel.Children.Add(switchGrid);
            body.Children.Add(cpu);

            var health = MakeCard("RUNTIME PACK HEALTH CHECK", out StackPanel hp);
            // _healthPanel must be assigned before RefreshHealthPanel runs, because that method
            // returns immediately while the field is null.
            _healthPanel = new WrapPanel { Margin = new Thickness(0,0,0,6) };
            hp.Children.Add(_healthPanel);
            RefreshHealthPanel();
            body.Children.Add(health);

            return pg;
        }

        /// <summary>
        /// Clears the panel first, so repeated calls replace the pills instead of appending to
        /// them.
        /// </summary>
        void RefreshHealthPanel() {
            if (_healthPanel == null) return;
            _healthPanel.Children.Clear();
            // Each entry pairs a label with a presence test; a pack counts as installed when its
            // file or folder exists, and nothing checks file contents. The shader label counts
            // *.dxil files recursively, showing 0 when the folder is absent, but its flag depends
            // only on the folder existing, so an empty shader-replace folder still gets a check
            // with "(0 DXIL)". The xess entry passes only when all three of its files exist.
            var items = new[] {
                Tuple.Create("SHADDER v10 Engine", File.Exists(_engineExe)),
                Tuple.Create("Agility SDK " + HardwareInfo.Current.AgilityVersion, File.Exists(Path.Combine(_engineDir, "D3D12", "D3D12Core.dll"))),
                Tuple.Create("Shaders (" + (Directory.Exists(Path.Combine(_engineDir, "shader-replace")) ? Directory.GetFiles(Path.Combine(_engineDir, "shader-replace"), "*.dxil", System.IO.SearchOption.AllDirectories).Length : 0) + " DXIL)", Directory.Exists(Path.Combine(_engineDir, "shader-replace"))),
                Tuple.Create("NVIDIA DLSS SR/RR", File.Exists(Path.Combine(_engineDir, "dlss", "nvngx_dlss.dll"))),
                Tuple.Create("DLSS-INT8 (SM86 MFG)", File.Exists(Path.Combine(_engineDir, "dlss-int8", "dlssg_sm86.dll"))),
                Tuple.Create("NVIDIA Streamline", File.Exists(Path.Combine(_engineDir, "streamline", "sl.interposer.dll"))),
                Tuple.Create("Intel XeSS 3.0.2 SR+FG+XeLL", File.Exists(Path.Combine(_engineDir, "xess", "libxess.dll")) && File.Exists(Path.Combine(_engineDir, "xess", "libxess_fg.dll")) && File.Exists(Path.Combine(_engineDir, "xess", "libxell.dll"))),
                Tuple.Create("AMD FSR 3.1/4 SR+FG", File.Exists(Path.Combine(_engineDir, "fsr", "amd_fidelityfx_loader_dx12.dll")))
            };
            // Pills are added in the array's order, so reordering the array reorders the display.
            foreach (var it in items) {
                // Item2 chooses between the two brush sets. The right and bottom margins keep
                // pills apart when the WrapPanel breaks them onto new lines.
                var pill = new Border { CornerRadius = new CornerRadius(10), Padding = new Thickness(12,7,12,7), Margin = new Thickness(0,0,8,8),
                    Background = it.Item2 ? B("#281D3D2E") : B("#33421824"), BorderBrush = it.Item2 ? B("#664ADE80") : B("#88F87171"), BorderThickness = new Thickness(1) };
                pill.Child = new TextBlock { Text = (it.Item2 ? "✓  " : "✗  ") + it.Item1, Foreground = it.Item2 ? B("#BBF7D0") : B("#FECACA"), FontSize = 12, FontWeight = FontWeights.Medium };
                _healthPanel.Children.Add(pill);
            }
        }
        /// <summary>
        /// Creates the telemetry controls and keeps them in fields (_telAvgFps, _telP95Ms,
        /// _telPeakVram, _telDuration, _telRawSummary, _sessionHistoryHost). Every value starts as
        /// "--" or placeholder text, because this method never reads session data itself.
        /// </summary>
        UIElement BuildTelemetryPage() {
            var page = MakeSubPage("Session Telemetry & History","Track native FPS, 95th-percentile frame pacing, peak VRAM, and play duration across every SHADDER v10 session.", out StackPanel body);

            // Four columns, one per value card; UniformGrid gives each card equal width.
            var kpis = new UniformGrid { Columns = 4, Margin = new Thickness(0,0,0,18) };
            kpis.Children.Add(MakeKpiCard("LATEST AVG FPS", "--", "#4ADE80", out _telAvgFps));
            kpis.Children.Add(MakeKpiCard("P95 FRAME TIME", "--", "#38BDF8", out _telP95Ms));
            kpis.Children.Add(MakeKpiCard("PEAK VRAM", "--", "#F472B6", out _telPeakVram));
            kpis.Children.Add(MakeKpiCard("LAST DURATION", "--", "#FBBF24", out _telDuration));
            body.Children.Add(kpis);

            var details = MakeCard("LATEST SESSION DETAILS", out StackPanel dp);
            _telRawSummary = new TextBlock { Text = "No SHADDER v10 play sessions recorded yet.", Foreground = B("#DED7F5"), FontFamily = new FontFamily("Consolas"), FontSize = 12.2, TextWrapping = TextWrapping.Wrap, Margin = new Thickness(0,0,0,14) };
            dp.Children.Add(_telRawSummary);
            var tbar = new StackPanel { Orientation = Orientation.Horizontal, Margin = new Thickness(0,0,0,6) };
            tbar.Children.Add(MakeGlassButton("Refresh Telemetry", 156, 36, () => { RefreshTelemetryUI(); Toast("Telemetry refreshed."); }));
            var logB = MakeGlassButton("Open Latest Log", 150, 36, OpenLatestLog); logB.Margin = new Thickness(10,0,0,0); tbar.Children.Add(logB);
            // Deletes only sessions.tsv inside the current LogDir, then refreshes. Log files are
            // left in place. When the file is already missing nothing is deleted, but the refresh
            // and the toast still run.
            var clrB = MakeGlassButton("Clear History", 132, 36, () => { string p = Path.Combine(_cfg.LogDir, "sessions.tsv"); if (File.Exists(p)) File.Delete(p); RefreshTelemetryUI(); Toast("Session history cleared."); }); clrB.Margin = new Thickness(10,0,0,0); tbar.Children.Add(clrB);
            dp.Children.Add(tbar);
            body.Children.Add(details);

            var history = MakeCard("SESSION HISTORY", out StackPanel hp);
            _sessionHistoryHost = new StackPanel { Margin = new Thickness(0,0,0,6) };
            hp.Children.Add(_sessionHistoryHost);
            body.Children.Add(history);

            return page;
        }

        /// <summary>
        /// The out parameter hands back the value text block, so the caller can overwrite its Text
        /// later without searching the visual tree.
        /// </summary>
        Border MakeKpiCard(string label, string val, string accent, out TextBlock valueBlock) {
            var card = new Border { Background = B("#D4140F22"), BorderBrush = B("#32254C"), BorderThickness = new Thickness(1), CornerRadius = new CornerRadius(13), Padding = new Thickness(18,16,18,16), Margin = new Thickness(0,0,12,0) };
            var col = new StackPanel();
            col.Children.Add(new TextBlock { Text = label, Foreground = B("#9B91B8"), FontSize = 10.5, FontWeight = FontWeights.Bold });
            valueBlock = new TextBlock { Text = val, Foreground = B(accent), FontSize = 23, FontWeight = FontWeights.Bold, Margin = new Thickness(0,5,0,0) };
            col.Children.Add(valueBlock);
            card.Child = col;
            return card;
        }

        /// <summary>
        /// Builds the paths card and two two-column tile grids; each tile runs the delegate it was
        /// given when it is clicked.
        /// </summary>
        UIElement BuildToolsPage() {
            var pg = MakeSubPage("Tools, Saves & Paths","All saves, shader caches, logs, and engine files stay cleanly self-contained inside this SHADDER v10 folder.", out StackPanel body);

            var paths = MakeCard("PATHS", out StackPanel pp);
            // Only the executable row passes isFile as true, so its Browse button opens a file
            // picker while the other three open a folder picker.
            pp.Children.Add(MakePathRow("Game Executable (game_scarlett_master.exe)", () => _cfg.GameExe, v => _cfg.GameExe = v, true));
            pp.Children.Add(MakePathRow("Local Saves & Settings Folder (data)", () => _cfg.DataDir, v => _cfg.DataDir = v, false));
            pp.Children.Add(MakePathRow("Shader & Pipeline Cache Folder", () => _cfg.CacheDir, v => _cfg.CacheDir = v, false));
            pp.Children.Add(MakePathRow("Logs Folder", () => _cfg.LogDir, v => _cfg.LogDir = v, false));
            body.Children.Add(paths);

            var warm = MakeCard("SHADER PRE-WARM & DRIVER OPTIMIZATIONS", out StackPanel wp);
            var tiles = new UniformGrid { Columns = 2, Margin = new Thickness(0,0,0,6) };
            tiles.Children.Add(MakeActionTile(ICO_SPARK, "#FF2E93", "Pre-Warm Shaders (Fast)", "Translates game shaders ahead of launch with live progress screen", () => RunShaderPrep(false)));
            tiles.Children.Add(MakeActionTile(ICO_LAYERS, "#FF4DA6", "Pre-Warm Shaders + Pipelines", "Builds shaders & graphics pipelines to eliminate first-run hitches", () => RunShaderPrep(true)));
            tiles.Children.Add(MakeActionTile(ICO_CPU, "#4ADE80", "Apply NVIDIA 1 GB Shader Heap", "One-time NVIDIA driver profile fix for smoother pipeline caching", ApplyNvidiaShaderHeap));
            // The confirmation toast is shown every time EnsureHighPerformanceGpuPreference
            // returns, whatever that call did.
            tiles.Children.Add(MakeActionTile(ICO_DISPLAY, "#38BDF8", "Pin High-Performance GPU", "Locks SHADDER v10 & GTA VI to your discrete GPU in Windows", () => { EnsureHighPerformanceGpuPreference(); Toast("Pinned SHADDER v10 & GTA VI to High-Performance GPU."); }));
            wp.Children.Add(tiles);
            body.Children.Add(warm);

            var saves = MakeCard("FOLDERS & SAVE TOOLS", out StackPanel sp);
            var tiles2 = new UniformGrid { Columns = 2, Margin = new Thickness(0,0,0,6) };
            tiles2.Children.Add(MakeActionTile(ICO_FOLDER, "#C084FC", "Open Local Saves Folder", "Browse local data\\ saves folder", () => OpenFolder(_cfg.DataDir)));
            tiles2.Children.Add(MakeActionTile(ICO_FOLDER, "#F472B6", "Open Shader Cache Folder", "Browse local cache\\ shader & DirectStorage folder", () => OpenFolder(_cfg.CacheDir)));
            tiles2.Children.Add(MakeActionTile(ICO_FOLDER, "#FBBF24", "Open Logs & Telemetry Folder", "Browse local logs\\ & session history", () => OpenFolder(_cfg.LogDir)));
            tiles2.Children.Add(MakeActionTile(ICO_FOLDER, "#60A5FA", "Import Existing Saves Folder...", "One-way copy of saves from any previous install into SHADDER v10", ImportSavesFromFolder));
            sp.Children.Add(tiles2);
            body.Children.Add(saves);

            return pg;
        }

        /// <summary>
        /// Builds a clickable card with an icon box and a title over a wrapping subtitle.
        /// </summary>
        Border MakeActionTile(string iconData, string accentHex, string title, string subtitle, Action onClick) {
            var card = new Border { Background = B("#CC1A132B"), BorderBrush = B("#382A54"), BorderThickness = new Thickness(1), CornerRadius = new CornerRadius(12), Padding = new Thickness(16,14,16,14), Margin = new Thickness(0,0,12,12), Cursor = Cursors.Hand };
            var row = new StackPanel { Orientation = Orientation.Horizontal, VerticalAlignment = VerticalAlignment.Center };
            var iconWrap = new Border { Width = 38, Height = 38, CornerRadius = new CornerRadius(10), Background = B("#26FFFFFF"), Margin = new Thickness(0,0,14,0), Child = VecIcon(iconData, accentHex, 18, 1.7, false) };
            row.Children.Add(iconWrap);
            var textCol = new StackPanel { VerticalAlignment = VerticalAlignment.Center };
            textCol.Children.Add(new TextBlock { Text = title, Foreground = Brushes.White, FontSize = 13.5, FontWeight = FontWeights.SemiBold });
            textCol.Children.Add(new TextBlock { Text = subtitle, Foreground = B("#9B91B8"), FontSize = 11.5, TextWrapping = TextWrapping.Wrap, Margin = new Thickness(0,2,0,0) });
            row.Children.Add(textCol);
            card.Child = row;
            // MouseLeave restores the same brush literals used when the card was created, so
            // restyling the card means changing both places.
            card.MouseEnter += (s,e)=>{ card.BorderBrush = B("#FF2E93"); card.Background = B("#E624193B"); };
            card.MouseLeave += (s,e)=>{ card.BorderBrush = B("#382A54"); card.Background = B("#CC1A132B"); };
            // The action runs on left-button release over the card.
            card.MouseLeftButtonUp += (s,e) => onClick();
            return card;
        }

        /// <summary>
        /// Label on row 0 spans both columns; row 1 holds the text box in the star column and
        /// Browse in the auto column.
        /// </summary>
        Grid MakePathRow(string label, Func<string> getter, Action<string> setter, bool isFile) {
            var g = new Grid { Margin = new Thickness(0,0,0,14) };
            g.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            g.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            g.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            g.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            var lbl = new TextBlock { Text = label, Foreground = B("#D0C8E6"), FontSize = 12.5, FontWeight = FontWeights.Medium, Margin = new Thickness(0,0,0,6) };
            Grid.SetRow(lbl, 0); Grid.SetColumnSpan(lbl, 2); g.Children.Add(lbl);
            var tb = new TextBox { Height = 36, Background = B("#1C152E"), Foreground = Brushes.White, BorderBrush = B("#3F2E60"), Padding = new Thickness(11,7,11,7), FontSize = 12.5, Text = getter() };
            // Running this callback sets Text from getter, which raises TextChanged and so also
            // saves the trimmed value back through setter.
            _syncActions.Add(() => tb.Text = getter());
            // The value is trimmed before storing: typing "  D:\Data " saves "D:\Data", while the
            // box keeps its spaces. Every keystroke writes the config file.
            tb.TextChanged += (s,e)=>{ setter(tb.Text.Trim()); _cfg.Save(_configPath); };
            Grid.SetRow(tb, 1); Grid.SetColumn(tb, 0); g.Children.Add(tb);
            // On a confirmed pick, setting tb.Text already raises TextChanged, which stores the
            // trimmed path and saves; the setter and Save calls that follow write the untrimmed
            // path again. Cancelling a dialog changes nothing.
            var browse = MakeGlassButton("Browse...", 104, 36, () => {
                // The folder dialog opens at the current value, and the using block disposes it
                // after the dialog closes.
                if (isFile) { var ofd = new Microsoft.Win32.OpenFileDialog { Title = "Select game_scarlett_master.exe", Filter = "GTA VI Executable (game_scarlett_master.exe)|game_scarlett_master.exe|All Executables (*.exe)|*.exe" }; if (ofd.ShowDialog() == true) { tb.Text = ofd.FileName; setter(ofd.FileName); _cfg.Save(_configPath); } }
                else { using (var dlg = new System.Windows.Forms.FolderBrowserDialog { SelectedPath = getter() }) { if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK) { tb.Text = dlg.SelectedPath; setter(dlg.SelectedPath); _cfg.Save(_configPath); } } }
            });
            browse.Margin = new Thickness(10,0,0,0); Grid.SetRow(browse, 1); Grid.SetColumn(browse, 1); g.Children.Add(browse);
            return g;
        }
        /// <summary>
        /// Does nothing until _heroProfileBadge exists, so it can be called before the header is
        /// built. The badge joins resolution, upscaler and frame generation with bullets.
        /// </summary>
        void UpdateHeroProfileSummary() {
            if (_heroProfileBadge == null) return;
            string up = _cfg.Upscaler.ToUpperInvariant() + " " + _cfg.UpscalerMode;
            // The preset suffix is added only when Upscaler equals "dlss"; "auto" is shown as
            // "Preset E", and any other preset value is shown as it is stored.
            if (_cfg.Upscaler == "dlss") up += " (" + (_cfg.DlssPreset == "auto" ? "Preset E" : "Preset " + _cfg.DlssPreset) + ")";
            // Either setting being "off" gives "FG Off". Otherwise the text is FrameGeneration
            // plus the upper-cased generator: "2x" and "abc" give "2x ABC FG".
            string fg = (_cfg.FrameGeneration == "off" || _cfg.FrameGenerator == "off") ? "FG Off" : (_cfg.FrameGeneration + " " + _cfg.FrameGenerator.ToUpperInvariant() + " FG");
            _heroProfileBadge.Text = _cfg.Resolution + "  •  " + up + "  •  " + fg;
        }
    }
}
