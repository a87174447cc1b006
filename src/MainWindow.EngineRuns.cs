/*
 * Runs the engine's shader pre-warm as a hidden child process, shows its progress in an overlay,
 * copies save folders into the data folder and builds the telemetry panel. RunShaderPrep reads
 * every stdout and stderr line for done/total counts and posts the updates to the UI thread
 * through the Dispatcher. Its Exited handler releases the process and, while the field still
 * holds that run, clears _prepProc, the field that CancelShaderPrep and OnWindowClosing check
 * before killing a run that is still alive. ParseLogStats scans the end of a log for the last
 * frame-rate, pacing and card-memory lines. RecordSessionHistory appends those
 * figures as one tab-separated row to sessions.tsv, which RefreshTelemetryUI reads back newest
 * first to build the history cards, and Toast gives brief feedback for all of these paths.
 * LaunchGame plays through the engine with the same environment as the pre-warm and records the
 * session when the engine exits; TickStatus keeps the status texts current every second. The GPU
 * tools pin the launcher and the game to the high-performance GPU in the registry and have the
 * engine set the NVIDIA shader heap, which the window offers once at start.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using Microsoft.Win32;

namespace ShadderV10
{
    public sealed partial class MainWindow : Window
    {
        #region Shader Preparation Engine

        private void RunShaderPrep(bool balanced)
        {
            // Only one pre-warm runs at a time, so a second request is ignored while the child
            // process is still alive.
            if (_prepProc != null && !_prepProc.HasExited) return;
            // Both the engine executable and the chosen game executable must exist before any
            // overlay state changes.
            if (!File.Exists(_engineExe) || !File.Exists(_cfg.GameExe))
            {
                MessageBox.Show("Select game_scarlett_master.exe first.", "SHADDER v10", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }

            try
            {
                Directory.CreateDirectory(_cfg.CacheDir);
                // _prepBalanced is read later by the output handler on a background thread, where
                // it decides whether a pipeline line moves the display to stage 1.
                _prepBalanced = balanced;
                _prepStartUtc = DateTime.UtcNow;

                _prepTitle.Text = balanced ? "Compiling Pipelines" : "Pre-Warming Shaders";
                _prepSubtitle.Text = balanced ? "Building shaders and graphics pipelines..." : "Translating shaders into SHADDER v10 cache...";
                _prepPctText.Text = "0%";
                _prepCountText.Text = "Initializing cache...";
                _prepElapsedText.Text = "Elapsed 00:00:00";
                // The bar starts with a short visible fill before the first progress line arrives.
                _prepBarFill.Width = 18;
                _prepCancelBtn.Content = "Cancel & Return";
                SetPrepStepState(0, "Starting...");

                _prepOverlay.Visibility = Visibility.Visible;

                // Quoting keeps a game path with spaces as a single argument, so balanced mode
                // with C:\Games\x y.exe gives: prepare-shaders "C:\Games\x y.exe" --prepare-mode
                // balanced.
                string arguments = "prepare-shaders \"" + _cfg.GameExe + "\"" + (balanced ? " --prepare-mode balanced" : "");
                // Redirection needs UseShellExecute off, and both streams are read asynchronously
                // below so that neither pipe fills and stalls the child.
                var psi = new ProcessStartInfo
                {
                    FileName = _engineExe,
                    Arguments = arguments,
                    WorkingDirectory = _engineDir,
                    UseShellExecute = false,
                    RedirectStandardOutput = true,
                    RedirectStandardError = true,
                    CreateNoWindow = true
                };
                SetEngineEnvironment(psi);

                var proc = Process.Start(psi);
                // Process.Start can return null without throwing, and in that case the overlay is
                // hidden again and no handlers are attached.
                if (proc == null)
                {
                    _prepOverlay.Visibility = Visibility.Collapsed;
                    return;
                }
                _prepProc = proc;

                // Runs on thread-pool threads for both streams, so it reads only locals and
                // _prepBalanced, and it touches controls only through Dispatcher.BeginInvoke.
                Action<string> handleLine = (line) =>
                {
                    if (string.IsNullOrWhiteSpace(line)) return;
                    long done = -1, total = -1;
                    int stage = 0;

                    // Patterns are tried in order: an explicit PROGRESS d/t, then a "programs d
                    // translated of t" count, then any bare d/t, which counts only on lines that
                    // mention pipeline.
                    var mProg = System.Text.RegularExpressions.Regex.Match(line, @"PROGRESS\s+(\d+)/(\d+)");
                    var mCache = System.Text.RegularExpressions.Regex.Match(line, @"programs\s+(\d+)\s+translated\s+of\s+(\d+)");
                    var mFrac = System.Text.RegularExpressions.Regex.Match(line, @"(\d+)\s*/\s*(\d+)");

                    if (mProg.Success) { done = long.Parse(mProg.Groups[1].Value); total = long.Parse(mProg.Groups[2].Value); }
                    else if (mCache.Success) { done = long.Parse(mCache.Groups[1].Value); total = long.Parse(mCache.Groups[2].Value); }
                    else if (line.IndexOf("pipeline", StringComparison.OrdinalIgnoreCase) >= 0 && mFrac.Success)
                    {
                        done = long.Parse(mFrac.Groups[1].Value);
                        total = long.Parse(mFrac.Groups[2].Value);
                        stage = 1;
                    }

                    // A pipeline line in balanced mode moves the display to stage 1 even without
                    // numbers, and a line that mentions both cache and saved moves it to stage 2.
                    // For example, "pipeline 40/200" gives done 40, total 200 and stage 1.
                    if (line.IndexOf("pipeline", StringComparison.OrdinalIgnoreCase) >= 0 && stage == 0 && _prepBalanced)
                    {
                        stage = 1;
                    }
                    else if (line.IndexOf("cache", StringComparison.OrdinalIgnoreCase) >= 0 && line.IndexOf("saved", StringComparison.OrdinalIgnoreCase) >= 0)
                    {
                        stage = 2;
                    }

                    // Lines with no count or with a total of zero update nothing, which also rules
                    // out a division by zero.
                    if (done >= 0 && total > 0)
                    {
                        // The value is clamped to 0..100 in case done exceeds total, so 40/200
                        // gives 20 and 250/200 gives 100.
                        double pct = Math.Min(100, Math.Max(0, done * 100.0 / total));
                        Dispatcher.BeginInvoke(new Action(() =>
                        {
                            // ActualWidth can be zero before layout, so the code falls back to
                            // 680. The fill never drops below 14 px, and a 600 px track at 20%
                            // gives 120 px.
                            double max = _prepBarTrack.ActualWidth > 40 ? _prepBarTrack.ActualWidth : 680;
                            _prepBarFill.Width = Math.Max(14.0, max * (pct / 100.0));
                            _prepPctText.Text = ((int)Math.Round(pct)) + "%";
                            _prepCountText.Text = done + " / " + total;

                            SetPrepStepState(stage, done + " / " + total);
                        }));
                    }
                };

                proc.OutputDataReceived += (s, ev) => handleLine(ev.Data);
                proc.ErrorDataReceived += (s, ev) => handleLine(ev.Data);
                proc.EnableRaisingEvents = true;
                // Exited fires on a worker thread, so the exit code is read there and the UI work
                // is posted to the Dispatcher.
                proc.Exited += (s, ev) =>
                {
                    int code = 0;
                    // WaitForExit lets the last output lines through before the process is
                    // released below. If reading ExitCode throws, code stays 0 and the run is
                    // shown as successful below.
                    try { proc.WaitForExit(); code = proc.ExitCode; } catch { }
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        proc.Dispose();
                        // A run that was cancelled, or that a newer run has replaced, leaves the
                        // field and the overlay to that newer run.
                        if (_prepProc != proc) return;
                        // Clearing the field here lets a new run start, and it stops Cancel or
                        // window close from trying to kill a process that has already ended.
                        _prepProc = null;
                        // Once the overlay has been collapsed, the result is not shown.
                        if (_prepOverlay.Visibility != Visibility.Visible) return;

                        // Exit code 0 fills the bar to the full track width and jumps to step 4,
                        // whatever percentage was last parsed.
                        if (code == 0)
                        {
                            double max = _prepBarTrack.ActualWidth > 40 ? _prepBarTrack.ActualWidth : 680;
                            _prepBarFill.Width = max;
                            _prepPctText.Text = "100%";
                            _prepSubtitle.Text = "Shader cache is warm and ready to play!";
                            SetPrepStepState(4, "Done");
                            _prepCancelBtn.Content = "Done — Back to Launcher";
                            Toast("Shader & pipeline pre-warm finished!");
                        }
                        else
                        {
                            _prepSubtitle.Text = "Preparation finished with exit code " + code + ".";
                            _prepCancelBtn.Content = "Back to Launcher";
                        }
                    }));
                };

                // Reading starts only after every handler is attached, so no early output line is
                // lost.
                proc.BeginOutputReadLine();
                proc.BeginErrorReadLine();
            }
            catch (Exception ex)
            {
                // Any failure during setup hides the overlay and reports the exception message in
                // a toast.
                _prepOverlay.Visibility = Visibility.Collapsed;
                Toast("Pre-warm failed: " + ex.Message);
            }
        }

        /// <summary>
        /// Kill is tried only on a live process, and its errors are swallowed because the process
        /// may exit between the check and the call. The field is cleared and the overlay hidden in
        /// every case, which makes a pending Exited callback skip its result display.
        /// </summary>
        private void CancelShaderPrep()
        {
            try
            {
                if (_prepProc != null && !_prepProc.HasExited) _prepProc.Kill();
            }
            catch { }
            _prepProc = null;
            _prepOverlay.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// The environment that every engine run over the game reads, pre-warm and play alike.
        /// </summary>
        private void SetEngineEnvironment(ProcessStartInfo psi)
        {
            // NO_COLOR keeps colour escape codes out of the output, so RunShaderPrep's regular
            // expressions see plain text.
            psi.EnvironmentVariables["NO_COLOR"] = "1";
            psi.EnvironmentVariables["LARP_LOG"] = "info";
            psi.EnvironmentVariables["LARP_CACHE_DIR"] = _cfg.CacheDir;
            psi.EnvironmentVariables["LARP_SHADER_REPLACE"] = Path.Combine(_engineDir, "shader-replace");
            psi.EnvironmentVariables["LARP_GAME_DIR"] = Path.GetDirectoryName(_cfg.GameExe);
            psi.EnvironmentVariables["LARP_FMA_SPLIT"] = _cfg.FmaSplit ? "1" : "0";
        }

        private void ImportSavesFromFolder()
        {
            // The file dialog works as a folder picker: with the name and file checks off, the
            // user can accept the placeholder name inside a folder, and the folder is taken from
            // the returned path.
            var dlg = new Microsoft.Win32.OpenFileDialog
            {
                Title = "Select any folder containing existing GTA VI saves (click Open inside the folder)",
                ValidateNames = false,
                CheckFileExists = false,
                CheckPathExists = true,
                FileName = "Select Saves Folder"
            };

            if (dlg.ShowDialog() == true)
            {
                string srcDir = Path.GetDirectoryName(dlg.FileName);
                if (string.IsNullOrEmpty(srcDir) || !Directory.Exists(srcDir))
                {
                    Toast("Selected folder not found.");
                    return;
                }

                // Trailing backslashes are trimmed and case is ignored, so C:\Data\ and c:\data
                // count as the same folder and the data folder is never copied onto itself.
                string normalized = Path.GetFullPath(srcDir).TrimEnd('\\');
                if (string.Equals(normalized, Path.GetFullPath(_cfg.DataDir).TrimEnd('\\'), StringComparison.OrdinalIgnoreCase))
                {
                    Toast("Selected folder is already your SHADDER v10 saves folder.");
                    return;
                }

                try
                {
                    int count = 0;
                    // Every file under the chosen folder is copied recursively, keeping its
                    // relative path and overwriting existing files. An error stops the loop, and
                    // files already copied stay in place.
                    foreach (var file in Directory.GetFiles(srcDir, "*", SearchOption.AllDirectories))
                    {
                        // For example, srcDir C:\Saves and file C:\Saves\slot1\a.sav give
                        // slot1\a.sav under the data folder.
                        string rel = file.Substring(srcDir.Length).TrimStart('\\', '/');
                        string dest = Path.Combine(_cfg.DataDir, rel);
                        Directory.CreateDirectory(Path.GetDirectoryName(dest));
                        File.Copy(file, dest, true);
                        count++;
                    }
                    Toast("Imported " + count + " save files into SHADDER v10\\data.");
                }
                catch (Exception ex)
                {
                    Toast("Import error: " + ex.Message);
                }
            }
        }

        #endregion

        #region Game Launch

        /// <summary>
        /// Plays through the engine, one game at a time. The engine reads every other setting from
        /// the settings file, which each edit saves at once, so only paths and the extra switches
        /// travel in its environment. Exited comes on a worker thread, so the session is recorded
        /// and the ready state restored through the Dispatcher.
        /// </summary>
        private void LaunchGame()
        {
            if (_gameProc != null) return;
            if (!File.Exists(_engineExe) || !File.Exists(_cfg.GameExe))
            {
                MessageBox.Show("Select game_scarlett_master.exe first.", "SHADDER v10", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }

            try
            {
                Directory.CreateDirectory(_cfg.DataDir);
                Directory.CreateDirectory(_cfg.CacheDir);
                Directory.CreateDirectory(_cfg.LogDir);
                // The name fits the shadder-v10-*.log pattern that the telemetry page looks for.
                string logPath = Path.Combine(_cfg.LogDir, "shadder-v10-" + DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss") + ".log");

                var psi = new ProcessStartInfo
                {
                    FileName = _engineExe,
                    Arguments = "play \"" + _cfg.GameExe + "\"" + (_cfg.SkipIntro ? " -skipToIIS" : ""),
                    WorkingDirectory = _engineDir,
                    UseShellExecute = false,
                    CreateNoWindow = true
                };
                SetEngineEnvironment(psi);
                psi.EnvironmentVariables["LARP_CONFIG"] = _configPath;
                psi.EnvironmentVariables["LARP_DATA_DIR"] = _cfg.DataDir;
                psi.EnvironmentVariables["LARP_LOG_FILE"] = logPath;
                // Each space-separated KEY=VAL pair of the extra switches becomes a variable of
                // its own, so "A=1 B=x=y" gives A as 1 and B as x=y.
                foreach (string sw in _cfg.ExtraSwitches.Split((char[])null, StringSplitOptions.RemoveEmptyEntries))
                {
                    int eq = sw.IndexOf('=');
                    if (eq > 0) psi.EnvironmentVariables[sw.Substring(0, eq)] = sw.Substring(eq + 1);
                }

                var proc = Process.Start(psi);
                if (proc == null) return;
                _gameProc = proc;
                _gameStartUtc = DateTime.UtcNow;
                proc.Exited += (s, ev) =>
                {
                    double seconds = (DateTime.UtcNow - _gameStartUtc).TotalSeconds;
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        _gameProc = null;
                        proc.Dispose();
                        RecordSessionHistory(logPath, seconds);
                        RefreshTelemetryUI();
                        _playBtn.Visibility = Visibility.Visible;
                        _stopBtn.Visibility = Visibility.Collapsed;
                        if (_cfg.AutoMinimize && WindowState == WindowState.Minimized) WindowState = WindowState.Normal;
                        TickStatus();
                    }));
                };
                proc.EnableRaisingEvents = true;
                // The process may already be gone, and then its priority can't be set.
                if (_cfg.AboveNormalPriority) { try { proc.PriorityClass = ProcessPriorityClass.AboveNormal; } catch { } }

                _playBtn.Visibility = Visibility.Collapsed;
                _stopBtn.Visibility = Visibility.Visible;
                if (_cfg.AutoMinimize) WindowState = WindowState.Minimized;
                TickStatus();
            }
            catch (Exception ex)
            {
                Toast("Launch failed: " + ex.Message);
            }
        }

        /// <summary>
        /// Ends the engine and whatever it started, the game among them; the Exited handler does
        /// the rest. Nothing happens when no game runs.
        /// </summary>
        private void StopGame()
        {
            if (_gameProc == null) return;
            try
            {
                Process.Start(new ProcessStartInfo("taskkill", "/PID " + _gameProc.Id + " /T /F") { UseShellExecute = false, CreateNoWindow = true });
            }
            catch (Exception ex)
            {
                Toast("Stop failed: " + ex.Message);
            }
        }

        #endregion

        #region Telemetry Log Parsing & History

        private void ParseLogStats(string logPath, out string fps, out string p95, out string vram, out string detail)
        {
            // All four outputs keep these placeholder texts if the log is missing or unreadable,
            // or if it has no matching lines, because exceptions are swallowed.
            fps = "--"; p95 = "--"; vram = "--"; detail = "No telemetry samples in log yet.";
            if (string.IsNullOrEmpty(logPath) || !File.Exists(logPath)) return;

            try
            {
                string lastFrameLine = null, lastMetricsLine = null, lastCardLine = null;
                // FileShare.ReadWrite lets the log be opened while another process is still
                // writing to it.
                using (var fs = new FileStream(logPath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    // Only the last 262144 bytes (256 KiB) are scanned, so the first line read may
                    // begin partway through a line.
                    fs.Seek(Math.Max(0, fs.Length - 262144), SeekOrigin.Begin);
                    using (var sr = new StreamReader(fs))
                    {
                        string line;
                        while ((line = sr.ReadLine()) != null)
                        {
                            // Each category keeps only its most recent matching line, and because
                            // of the else-if chain each line counts toward one category at most.
                            if (line.Contains("ms/frame")) lastFrameLine = line;
                            else if (line.Contains("times between presents")) lastMetricsLine = line;
                            else if (line.Contains("card_mb=")) lastCardLine = line;
                        }
                    }
                }

                var sb = new StringBuilder();
                sb.AppendLine("Log: " + Path.GetFileName(logPath));
                if (lastFrameLine != null)
                {
                    // For example, "16.7 ms/frame (59.9 fps)" sets fps to "59.9 fps", and the
                    // whole trimmed line goes into the detail text.
                    var m = System.Text.RegularExpressions.Regex.Match(lastFrameLine, @"([0-9.]+)\s*fps");
                    if (m.Success) fps = m.Groups[1].Value + " fps";
                    sb.AppendLine("Frame Rate: " + lastFrameLine.Trim());
                }
                if (lastMetricsLine != null)
                {
                    var m = System.Text.RegularExpressions.Regex.Match(lastMetricsLine, @"95th percentile ([0-9.]+)");
                    if (m.Success) p95 = m.Groups[1].Value + " ms";
                    sb.AppendLine("Pacing: " + lastMetricsLine.Trim());
                }
                if (lastCardLine != null)
                {
                    var m = System.Text.RegularExpressions.Regex.Match(lastCardLine, @"card_mb=(\d+)");
                    if (m.Success) vram = m.Groups[1].Value + " MB";
                    sb.AppendLine("VRAM: " + lastCardLine.Trim());
                }
                detail = sb.ToString().Trim();
            }
            catch { }
        }

        private void RecordSessionHistory(string logPath, double seconds)
        {
            try
            {
                // Sessions shorter than five seconds are never recorded.
                if (seconds < 5.0) return;

                ParseLogStats(logPath, out string fps, out string p95, out string vram, out string raw);
                string historyFile = Path.Combine(_cfg.LogDir, "sessions.tsv");

                TimeSpan ts = TimeSpan.FromSeconds(seconds);
                // For example, 3725 seconds gives 01:02:05, and the invariant culture keeps the
                // separators fixed.
                string durStr = ts.ToString(@"hh\:mm\:ss", System.Globalization.CultureInfo.InvariantCulture);
                string configStr = _cfg.Resolution + " " + _cfg.Upscaler.ToUpperInvariant() + " " + _cfg.UpscalerMode + " FG=" + _cfg.FrameGenerator + " " + _cfg.FrameGeneration;

                // Writes six tab-separated fields in the order RefreshTelemetryUI reads them:
                // local start of minute, duration, settings, fps, p95 and VRAM.
                string entry = string.Join("\t", new[]
                {
                    DateTime.Now.ToString("yyyy-MM-dd HH:mm"),
                    durStr,
                    configStr,
                    fps,
                    p95,
                    vram
                });

                // Rows end in CRLF and are written as UTF-8 without a byte-order mark. The file is
                // created on the first append, and any write error is swallowed.
                File.AppendAllText(historyFile, entry + "\r\n", new UTF8Encoding(false));
            }
            catch { }
        }

        private void RefreshTelemetryUI()
        {
            // Returns early while the telemetry controls don't exist yet.
            if (_telAvgFps == null) return;
            try
            {
                string fps, p95, vram, raw;
                var logDir = new DirectoryInfo(_cfg.LogDir);
                // The newest log is picked by last write time, and if there is none the figure
                // texts keep their previous values.
                var latest = logDir.Exists ? logDir.GetFiles("shadder-v10-*.log").OrderByDescending(f => f.LastWriteTimeUtc).FirstOrDefault() : null;
                if (latest != null)
                {
                    ParseLogStats(latest.FullName, out fps, out p95, out vram, out raw);
                    _telAvgFps.Text = fps;
                    _telP95Ms.Text = p95;
                    _telPeakVram.Text = vram;
                    _telRawSummary.Text = raw;
                }

                // The history list is cleared and rebuilt from the file on every call.
                _sessionHistoryHost.Children.Clear();
                string historyFile = Path.Combine(_cfg.LogDir, "sessions.tsv");
                
                if (File.Exists(historyFile))
                {
                    // Rows are appended in time order, so reversing them and taking 12 gives the
                    // twelve most recent non-blank sessions, newest first.
                    var lines = File.ReadAllLines(historyFile).Where(l => !string.IsNullOrWhiteSpace(l)).Reverse().Take(12).ToList();
                    if (lines.Count > 0)
                    {
                        var parts0 = lines[0].Split('\t');
                        // The duration label shows the most recent session's second field.
                        if (parts0.Length >= 2) _telDuration.Text = parts0[1];

                        foreach (var line in lines)
                        {
                            var parts = line.Split('\t');
                            // Rows with fewer than six fields are skipped, so a file with only
                            // such rows leaves the list empty with no message.
                            if (parts.Length >= 6)
                            {
                                var card = new Border { Background = B("#16FFFFFF"), CornerRadius = new CornerRadius(9), Padding = new Thickness(14, 10, 14, 10), Margin = new Thickness(0, 0, 0, 7) };
                                var grid = new Grid();
                                // Fixed widths for time, duration, fps, p95 and VRAM, while the
                                // settings column takes the remaining space.
                                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(136) });
                                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(82) });
                                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(86) });
                                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(86) });
                                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(92) });

                                // Holds one foreground colour per column, by index, matching the
                                // field order.
                                string[] cols = { "#C8C0DF", "#FBBF24", "#FFFFFF", "#4ADE80", "#38BDF8", "#F472B6" };
                                for (int i = 0; i < 6; i++)
                                {
                                    var tb = new TextBlock { Text = parts[i], Foreground = B(cols[i]), FontSize = 12, TextTrimming = TextTrimming.CharacterEllipsis };
                                    Grid.SetColumn(tb, i);
                                    grid.Children.Add(tb);
                                }
                                card.Child = grid;
                                _sessionHistoryHost.Children.Add(card);
                            }
                        }
                    }
                    else _sessionHistoryHost.Children.Add(new TextBlock { Text = "No completed play sessions logged yet.", Foreground = B("#9B91B8"), FontSize = 12.5 });
                }
                else _sessionHistoryHost.Children.Add(new TextBlock { Text = "No completed play sessions logged yet.", Foreground = B("#9B91B8"), FontSize = 12.5 });
            }
            catch { }
        }

        private void OpenLatestLog()
        {
            try
            {
                var logDir = new DirectoryInfo(_cfg.LogDir);
                if (!logDir.Exists) return;
                // Opens the newest log with the shell's default handler for its extension.
                var latest = logDir.GetFiles("shadder-v10-*.log").OrderByDescending(f => f.LastWriteTimeUtc).FirstOrDefault();
                if (latest != null) Process.Start(new ProcessStartInfo { FileName = latest.FullName, UseShellExecute = true });
                else Toast("No log files yet.");
            }
            catch { }
        }

        #endregion

        #region GPU Tools

        /// <summary>
        /// Windows keeps one GPU choice per program, named by its full path, under the current
        /// user's UserGpuPreferences key; "GpuPreference=2;" asks for high performance. Written for
        /// the launcher and for the game when one is set.
        /// </summary>
        private void EnsureHighPerformanceGpuPreference()
        {
            try
            {
                using (RegistryKey key = Registry.CurrentUser.CreateSubKey(@"Software\Microsoft\DirectX\UserGpuPreferences"))
                {
                    key.SetValue(Process.GetCurrentProcess().MainModule.FileName, "GpuPreference=2;");
                    if (!string.IsNullOrWhiteSpace(_cfg.GameExe)) key.SetValue(_cfg.GameExe, "GpuPreference=2;");
                }
            }
            catch { }
        }

        /// <summary>
        /// The driver profile is the engine's to change: it runs hidden with the size in MB, and
        /// its exit code, which comes on a worker thread, decides the toast.
        /// </summary>
        private void ApplyNvidiaShaderHeap()
        {
            if (!HardwareInfo.Current.IsNvidia)
            {
                Toast("No NVIDIA GPU found: the shader heap is an NVIDIA driver setting.");
                return;
            }
            if (!File.Exists(_engineExe))
            {
                MessageBox.Show("Select game_scarlett_master.exe first.", "SHADDER v10", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }
            _cfg.NvHeapPrompted = true;
            _cfg.Save(_configPath);

            try
            {
                var proc = Process.Start(new ProcessStartInfo
                {
                    FileName = _engineExe,
                    Arguments = "nv-shader-heap 1024",
                    WorkingDirectory = _engineDir,
                    UseShellExecute = false,
                    CreateNoWindow = true
                });
                if (proc == null) return;
                proc.Exited += (s, ev) =>
                {
                    int code = -1;
                    try { code = proc.ExitCode; } catch { }
                    proc.Dispose();
                    Dispatcher.BeginInvoke(new Action(() =>
                        Toast(code == 0 ? "NVIDIA 1 GB shader heap applied." : "Shader heap fix failed with exit code " + code + ".")));
                };
                proc.EnableRaisingEvents = true;
            }
            catch (Exception ex)
            {
                Toast("Shader heap fix failed: " + ex.Message);
            }
        }

        #endregion

        #region Visual Toast & Window Events

        private void OpenFolder(string path)
        {
            try
            {
                // Creating the folder first makes sure the path exists before Explorer is asked to
                // open it, and the quotes keep a path with spaces intact.
                Directory.CreateDirectory(path);
                Process.Start("explorer.exe", "\"" + path + "\"");
            }
            catch { }
        }

        private void Toast(string msg)
        {
            // Returns early until the banner has been built.
            if (_toastBanner == null) return;
            _toastText.Text = msg;

            // The banner fades in over 160 ms, stays fully visible until 2.8 s and fades out by
            // 3.3 s. A new call replaces the running animation, so the newest message always gets
            // the full display time.
            var anim = new System.Windows.Media.Animation.DoubleAnimationUsingKeyFrames();
            anim.KeyFrames.Add(new System.Windows.Media.Animation.EasingDoubleKeyFrame(1.0, System.Windows.Media.Animation.KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(160))));
            anim.KeyFrames.Add(new System.Windows.Media.Animation.DiscreteDoubleKeyFrame(1.0, System.Windows.Media.Animation.KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(2800))));
            anim.KeyFrames.Add(new System.Windows.Media.Animation.EasingDoubleKeyFrame(0.0, System.Windows.Media.Animation.KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(3300))));
            _toastBanner.BeginAnimation(Border.OpacityProperty, anim);
        }

        private void OnStatusTimerTick(object s, EventArgs e)
        {
            TickStatus();
        }

        /// <summary>
        /// Runs every second: the pre-warm's elapsed time while one runs, the free memory, and
        /// the running or ready state on the home bar and in the sidebar.
        /// </summary>
        private void TickStatus()
        {
            if (_prepProc != null)
                _prepElapsedText.Text = "Elapsed " + (DateTime.UtcNow - _prepStartUtc).ToString(@"hh\:mm\:ss");
            _barRamSub.Text = HardwareInfo.Current.AvailRamGb + " GB Available";

            bool running = _gameProc != null;
            Brush dot = running ? B("#FF2E93") : B("#4ADE80");
            _barStatusDot.Fill = dot;
            _sidebarStatusDot.Fill = dot;
            _barStatusTitle.Text = running ? "Game Running" : "Runtime Ready";
            _barStatusSub.Text = running ? "Session " + (DateTime.UtcNow - _gameStartUtc).ToString(@"hh\:mm\:ss") : "v10.0";
            _sidebarVersionText.Text = running ? "v10.0  •  Playing" : "v10.0";
        }

        private void OnWindowClosing(object s, System.ComponentModel.CancelEventArgs e)
        {
            // Saves the settings, then kills a still-running pre-warm child so it does not outlive
            // the launcher.
            _cfg.Save(_configPath);
            try { if (_prepProc != null && !_prepProc.HasExited) _prepProc.Kill(); } catch { }
        }

        private void OnWindowLoaded(object s, RoutedEventArgs e)
        {
            CheckNvidiaShaderHeapOnceAsync();
        }

        /// <summary>
        /// Asks once, on an NVIDIA GPU, whether to apply the 1 GB shader heap; either answer is
        /// remembered in the settings, so the question never comes back. It waits until the
        /// window has painted before asking.
        /// </summary>
        private async void CheckNvidiaShaderHeapOnceAsync()
        {
            if (_cfg.NvHeapPrompted || !HardwareInfo.Current.IsNvidia) return;
            await Dispatcher.Yield(DispatcherPriority.ApplicationIdle);
            MessageBoxResult answer = MessageBox.Show(this,
                "Apply the NVIDIA 1 GB shader heap to your driver profile for smoother pipeline caching?\n\nYou can apply it later from Tools & Paths.",
                "SHADDER v10", MessageBoxButton.YesNo, MessageBoxImage.Question);
            _cfg.NvHeapPrompted = true;
            _cfg.Save(_configPath);
            if (answer == MessageBoxResult.Yes) ApplyNvidiaShaderHeap();
        }
        #endregion
    }
}
