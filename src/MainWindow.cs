/*
 * Builds the whole window in code, with no markup. BuildShell makes a bordered two-column grid:
 * the sidebar from BuildSidebar sits on the left, and a layered content area sits on the right. It
 * then stacks the progress overlay from BuildPrepOverlay over both and fills the _pages table. The
 * content area draws, bottom to top, the hero image, two gradient shades, a collapsible backdrop,
 * the page host, the drag bar with window buttons, and the hidden notification banner.
 * BuildPrepOverlay keeps its title, bar, texts and four step rows in fields, and SetPrepStepState
 * later repaints those rows from one active index. The constructor is where everything starts: it
 * loads the settings, finds the engine and the artwork beside the executable, builds the shell and
 * starts the status timer. B, AccentGrad and VecIcon turn colour codes and path data into the
 * brushes and icons that every builder uses.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using WinForms = System.Windows.Forms;

namespace ShadderV10
{
    public sealed partial class MainWindow : Window
    {
        // ----- settings, engine and artwork -----
        private readonly ShadderConfig _cfg;
        private readonly string _configPath;
        private readonly string _engineDir;
        private readonly string _engineExe;
        private readonly List<ImageSource> _artworkImages = new List<ImageSource>();

        // ----- shell, navigation and settings rows -----
        private readonly Dictionary<string, UIElement> _pages = new Dictionary<string, UIElement>();
        private readonly Dictionary<string, Border> _navItems = new Dictionary<string, Border>();
        private readonly Dictionary<string, TextBlock> _navLabels = new Dictionary<string, TextBlock>();
        private string _activePage;
        private readonly Dictionary<string, Border> _presetCards = new Dictionary<string, Border>();
        private readonly List<Action> _syncActions = new List<Action>();
        private Image _heroBg;
        private Border _subpageBackdrop;
        private ContentControl _pageHost;
        private Border _toastBanner;
        private TextBlock _toastText;

        // ----- shader pre-warm overlay and its engine run -----
        private Grid _prepOverlay;
        private TextBlock _prepTitle, _prepSubtitle, _prepPctText, _prepCountText, _prepElapsedText;
        private Border _prepBarTrack, _prepBarFill;
        private Button _prepCancelBtn;
        private readonly Border[] _prepStepRows = new Border[4];
        private readonly Ellipse[] _prepStepDots = new Ellipse[4];
        private readonly TextBlock[] _prepStepStatus = new TextBlock[4];
        private Process _prepProc;
        // Read by the output handler on a worker thread.
        private volatile bool _prepBalanced;
        private DateTime _prepStartUtc;

        // ----- sidebar, home page, status bar and the running game -----
        private Ellipse _sidebarStatusDot;
        private TextBlock _sidebarVersionText;
        private TextBlock _heroProfileBadge;
        private Button _playBtn, _stopBtn;
        private StackPanel _thumbStripHost;
        private int _thumbScrollOffset;
        private Ellipse _barStatusDot;
        private TextBlock _barStatusTitle, _barStatusSub, _barRamSub;
        private Process _gameProc;
        private DateTime _gameStartUtc;

        // ----- engine health and telemetry pages -----
        private WrapPanel _healthPanel;
        private TextBlock _telAvgFps, _telP95Ms, _telPeakVram, _telDuration, _telRawSummary;
        private StackPanel _sessionHistoryHost;

        /// <summary>
        /// Creates the settings and then loads the file beside the executable over them, in the
        /// order ShadderConfig needs; fills the artwork list before BuildShell, whose overlay reads
        /// it; and hooks the status timer, Closing and Loaded last, once every field they touch
        /// exists.
        /// </summary>
        public MainWindow()
        {
            string baseDir = AppDomain.CurrentDomain.BaseDirectory;
            _cfg = new ShadderConfig();
            _configPath = System.IO.Path.Combine(baseDir, "shadder-v10.ini");
            _cfg.Load(_configPath);
            _engineDir = System.IO.Path.Combine(baseDir, "engine");
            _engineExe = System.IO.Path.Combine(_engineDir, "shadder-engine.exe");

            // The artwork folder's images in name order.
            string artDir = System.IO.Path.Combine(baseDir, "artwork");
            if (Directory.Exists(artDir))
            {
                foreach (string file in Directory.GetFiles(artDir).OrderBy(f => f, StringComparer.OrdinalIgnoreCase))
                {
                    string ext = System.IO.Path.GetExtension(file).ToLowerInvariant();
                    if (ext == ".png" || ext == ".jpg" || ext == ".jpeg") _artworkImages.Add(LoadImageFile(file));
                }
            }

            // Borderless and transparent, so only BuildShell's rounded root border shows. The
            // width leaves the pages about 1040 units beside the 238-unit sidebar.
            Title = "SHADDER v10";
            Width = 1280; Height = 800;
            MinWidth = 1100; MinHeight = 700;
            WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
            WindowStyle = System.Windows.WindowStyle.None;
            AllowsTransparency = true;
            Background = System.Windows.Media.Brushes.Transparent;

            // MakeToggleRow finds its switch style among the window's resources.
            Resources["PillSwitch"] = MakePillSwitchStyle();
            BuildShell();
            SelectArtwork(_cfg.SelectedArtwork, false);
            SelectPage("home");

            System.Windows.Threading.DispatcherTimer statusTimer = new System.Windows.Threading.DispatcherTimer { Interval = TimeSpan.FromSeconds(1) };
            statusTimer.Tick += OnStatusTimerTick;
            statusTimer.Start();
            Closing += OnWindowClosing;
            Loaded += OnWindowLoaded;
        }

        /// <summary>
        /// Replaces the window's Content with a new tree, so it must run before any code touches
        /// _heroBg, _pageHost, _toastBanner, _prepOverlay or _pages. All of those fields are
        /// assigned here or in the builders it calls.
        /// </summary>
        private void BuildShell()
        {
            // Outermost frame with an 18-unit corner radius and a one-unit outline; every other
            // element ends up inside it through major.
            Border root = new Border
            {
                CornerRadius = new System.Windows.CornerRadius(18),
                Background = B("#0B0812"),
                BorderBrush = B("#2E2346"), BorderThickness = new System.Windows.Thickness(1), ClipToBounds = true
            };
            // major holds two layers in the same cell, the shell and then the prep overlay, so the
            // overlay covers the sidebar as well as the content when it is visible.
            Grid major = new Grid();
            Grid shell = new Grid();
            // The sidebar column is fixed at 238 units and the content column takes all remaining
            // width; at a window width of 1238, for example, the content gets 1000.
            shell.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(238) });
            shell.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            // ----- main content area (image bg + dark overlays) -----
            Grid wrap = new Grid { ClipToBounds = true };
            // wrap is a Grid with no rows or columns, so every child fills the same cell and later
            // children draw over earlier ones; the order of the Add calls below is the stacking
            // order.
            Grid.SetColumn(wrap, 1);

            // No Source is set here, so the hero image stays empty until other code assigns one;
            // UniformToFill crops rather than letterboxes, and wrap's ClipToBounds keeps the
            // overflow from spilling past the column.
            _heroBg = new Image { Stretch = System.Windows.Media.Stretch.UniformToFill, HorizontalAlignment = System.Windows.HorizontalAlignment.Center, VerticalAlignment = System.Windows.VerticalAlignment.Center };
            RenderOptions.SetBitmapScalingMode(_heroBg, System.Windows.Media.BitmapScalingMode.HighQuality);
            wrap.Children.Add(_heroBg);

            // Horizontal shade that is darkest at the left edge (alpha 232), still strong at 44%
            // across (alpha 165), and nearly clear by 86% (alpha 24), leaving the right side of
            // the artwork visible.
            Border heroOverlay = new Border
            {
                IsHitTestVisible = false,
                Background = new LinearGradientBrush
                {
                    StartPoint = new System.Windows.Point(0, .5), EndPoint = new System.Windows.Point(.86, .5),
                    GradientStops = new GradientStopCollection {
                        new GradientStop(System.Windows.Media.Color.FromArgb(232, 12, 8, 20), 0),
                        new GradientStop(System.Windows.Media.Color.FromArgb(165, 16, 10, 28), .44),
                        new GradientStop(System.Windows.Media.Color.FromArgb(24, 16, 10, 28), 1)
                    }
                }
            };
            wrap.Children.Add(heroOverlay);

            // A vertical shade, darkest at the bottom: clear above the top quarter, alpha 178 at
            // 72% down, and alpha 244 at the bottom edge.
            Border bottomShade = new Border
            {
                IsHitTestVisible = false,
                Background = new LinearGradientBrush
                {
                    StartPoint = new System.Windows.Point(.5, .25), EndPoint = new System.Windows.Point(.5, 1),
                    GradientStops = new GradientStopCollection {
                        new GradientStop(System.Windows.Media.Color.FromArgb(0, 11, 8, 18), 0),
                        new GradientStop(System.Windows.Media.Color.FromArgb(178, 11, 8, 18), .72),
                        new GradientStop(System.Windows.Media.Color.FromArgb(244, 11, 8, 18), 1)
                    }
                }
            };
            wrap.Children.Add(bottomShade);

            // Starts collapsed; it sits above both shades but below _pageHost, so showing it dims
            // the artwork while page content still draws on top.
            _subpageBackdrop = new Border
            {
                Background = B("#E60D0916"), // 90% opacity dark
                Visibility = System.Windows.Visibility.Collapsed
            };
            wrap.Children.Add(_subpageBackdrop);

            // Added after the shades and backdrop so pages draw over them; nothing is placed into
            // it here.
            _pageHost = new ContentControl();
            wrap.Children.Add(_pageHost);

            // top-right window chrome (drag area + min/max/close)
            Grid chrome = new Grid { Height = 46, VerticalAlignment = System.Windows.VerticalAlignment.Top };
            // A Transparent background, unlike a null one, makes the empty bar receive mouse
            // events across its full 46-unit height.
            Border dragBar = new Border { Background = System.Windows.Media.Brushes.Transparent };
            // A double click toggles maximize; any other press starts a window drag. DragMove
            // throws when the left button is no longer down, so that exception is caught and
            // dropped.
            dragBar.MouseLeftButtonDown += (s, e) => { if (e.ClickCount == 2) ToggleMaximize(); else { try { DragMove(); } catch { } } };
            chrome.Children.Add(dragBar);
            // Added after dragBar in the same chrome grid, so the buttons sit above the drag area
            // and take their own clicks instead of starting a drag.
            StackPanel chromeBtns = new StackPanel { Orientation = System.Windows.Controls.Orientation.Horizontal, HorizontalAlignment = System.Windows.HorizontalAlignment.Right, VerticalAlignment = System.Windows.VerticalAlignment.Center, Margin = new System.Windows.Thickness(0, 4, 14, 0) };
            // Only the close button passes danger as true, which gives it the distinct hover color
            // in MakeChromeBtn.
            chromeBtns.Children.Add(MakeChromeBtn("—", false, () => { WindowState = System.Windows.WindowState.Minimized; }));
            chromeBtns.Children.Add(MakeChromeBtn("□", false, () => { ToggleMaximize(); }));
            chromeBtns.Children.Add(MakeChromeBtn("✕", true, () => { Close(); }));
            chrome.Children.Add(chromeBtns);
            wrap.Children.Add(chrome);

            // Starts with zero opacity and ignores hit testing, so it is invisible and never
            // blocks clicks. Being the last child of wrap, it draws above the chrome and the pages
            // whenever other code raises its opacity.
            _toastBanner = new Border
            {
                HorizontalAlignment = System.Windows.HorizontalAlignment.Center, VerticalAlignment = System.Windows.VerticalAlignment.Top,
                Margin = new System.Windows.Thickness(0, 14, 0, 0), Padding = new System.Windows.Thickness(20, 10, 20, 10),
                CornerRadius = new System.Windows.CornerRadius(20),
                Background = B("#F2171028"), BorderBrush = B("#FF2E93"), BorderThickness = new System.Windows.Thickness(1),
                Opacity = 0, IsHitTestVisible = false,
                Effect = new DropShadowEffect { Color = System.Windows.Media.Color.FromRgb(255, 46, 147), BlurRadius = 18, ShadowDepth = 0, Opacity = 0.45 }
            };
            // _toastText is the banner's only child, so the banner's size follows the text plus 20
            // by 10 units of padding.
            _toastText = new System.Windows.Controls.TextBlock { Foreground = System.Windows.Media.Brushes.White, FontSize = 12.5, FontWeight = System.Windows.FontWeights.SemiBold };
            _toastBanner.Child = _toastText;
            wrap.Children.Add(_toastBanner);

            // wrap goes into the shell first; its column index of 1 was set above, before any
            // children were added.
            shell.Children.Add(wrap);

            // ----- sidebar -----
            Border sideBorder = BuildSidebar();
            // Column 0 is the fixed 238-unit sidebar column.
            Grid.SetColumn(sideBorder, 0);
            shell.Children.Add(sideBorder);

            // The shell is the first child of major, so the overlay added next draws over it.
            major.Children.Add(shell);

            // ----- shader prep overlay (progress screen) -----
            _prepOverlay = BuildPrepOverlay();
            // The overlay is built fully now but hidden; collapsing it also takes it out of layout
            // and hit testing, so the shell underneath stays usable.
            _prepOverlay.Visibility = System.Windows.Visibility.Collapsed;
            major.Children.Add(_prepOverlay);

            // Every page is built up front and kept in the table; the keys match the first
            // argument of each MakeNavRow call in BuildSidebar.
            _pages["home"] = BuildHomePage();
            _pages["presets"] = BuildPresetsPage();
            _pages["display"] = BuildDisplayPage();
            _pages["textures"] = BuildTexturesPage();
            _pages["lighting"] = BuildLightingPage();
            _pages["engine"] = BuildEngineModsPage();
            _pages["telemetry"] = BuildTelemetryPage();
            _pages["tools"] = BuildToolsPage();

            // Content is set last, so the window shows the finished tree in one assignment.
            root.Child = major;
            Content = root;
        }

        /// <summary>
        /// Returns a full-window grid and stores its live parts in fields (_prepTitle,
        /// _prepSubtitle, _prepBarFill, _prepPctText, _prepCountText, _prepElapsedText,
        /// _prepCancelBtn and the three step arrays) so other methods can update them after it is
        /// shown.
        /// </summary>
        private Grid BuildPrepOverlay()
        {
            // The solid background shows through wherever the optional artwork is absent or
            // transparent.
            Grid o = new Grid { Background = B("#0C0815"), ClipToBounds = true };

            // background artwork
            if (_artworkImages.Count > 0)
            {
                // Uses the last entry of _artworkImages and is skipped entirely when the list is
                // empty; the list is read only once, at build time, so images added later do not
                // appear here.
                Image art = new Image
                {
                    Source = _artworkImages[_artworkImages.Count - 1],
                    Stretch = System.Windows.Media.Stretch.UniformToFill, Opacity = .34
                };
                RenderOptions.SetBitmapScalingMode(art, System.Windows.Media.BitmapScalingMode.HighQuality);
                o.Children.Add(art);
            }
            // Vertical shade laid over the 34%-opacity artwork, rising from alpha 200 at the top
            // to 248 at the bottom, which keeps the centered text readable.
            o.Children.Add(new Border
            {
                Background = new LinearGradientBrush
                {
                    StartPoint = new System.Windows.Point(.5, 0), EndPoint = new System.Windows.Point(.5, 1),
                    GradientStops = new GradientStopCollection {
                        new GradientStop(System.Windows.Media.Color.FromArgb(200, 14, 9, 24), 0),
                        new GradientStop(System.Windows.Media.Color.FromArgb(228, 12, 8, 22), .55),
                        new GradientStop(System.Windows.Media.Color.FromArgb(248, 10, 6, 18), 1)
                    }
                }
            });

            // top-left brand
            Grid top = new Grid { Height = 64, VerticalAlignment = System.Windows.VerticalAlignment.Top, Margin = new System.Windows.Thickness(28, 10, 16, 0) };
            // Pressing in the brand strip drags the window, since this overlay covers the shell's
            // own drag bar; the same caught exception as in BuildShell applies.
            top.MouseLeftButtonDown += (s, e) => { try { DragMove(); } catch { } };
            {
                StackPanel brand = new StackPanel { Orientation = System.Windows.Controls.Orientation.Horizontal, VerticalAlignment = System.Windows.VerticalAlignment.Center };
                // The logo is optional; when LoadLogoImage returns null, only the text part of the
                // brand is shown.
                BitmapImage prepLogo = LoadLogoImage();
                if (prepLogo != null) {
                    Image logoImg = new Image { Source = prepLogo, Width = 34, Height = 34, Margin = new System.Windows.Thickness(0, 0, 12, 0) };
                    RenderOptions.SetBitmapScalingMode(logoImg, System.Windows.Media.BitmapScalingMode.HighQuality);
                    brand.Children.Add(logoImg);
                }
                brand.Children.Add(new TextBlock { Text = "SHADDER ", Foreground = System.Windows.Media.Brushes.White, FontSize = 19, FontWeight = System.Windows.FontWeights.ExtraBold, VerticalAlignment = System.Windows.VerticalAlignment.Center });
                brand.Children.Add(new TextBlock { Text = "v10", Foreground = B("#FF2E93"), FontSize = 18, FontWeight = System.Windows.FontWeights.Bold, VerticalAlignment = System.Windows.VerticalAlignment.Center });
                top.Children.Add(brand);
                o.Children.Add(top);
            }

            // center column
            {
                // The fixed width of 760 sets the width of the bar, the status row and the step
                // rows; the panel is centered both ways in the overlay.
                StackPanel center = new StackPanel { Width = 760, VerticalAlignment = System.Windows.VerticalAlignment.Center, HorizontalAlignment = System.Windows.HorizontalAlignment.Center, Margin = new System.Windows.Thickness(0, 20, 0, 0) };

                // Assigned to a field so its text can be changed while the overlay is on screen.
                _prepTitle = new TextBlock
                {
                    Text = "Compiling Pipelines",
                    Foreground = System.Windows.Media.Brushes.White, FontSize = 36, FontWeight = System.Windows.FontWeights.Bold,
                    HorizontalAlignment = System.Windows.HorizontalAlignment.Center
                };
                center.Children.Add(_prepTitle);

                // The bottom margin of 28 separates the subtitle from the progress row below it.
                _prepSubtitle = new TextBlock
                {
                    Text = "Building shaders and graphics pipelines...",
                    Foreground = B("#C5BEDD"), FontSize = 15,
                    HorizontalAlignment = System.Windows.HorizontalAlignment.Center, Margin = new System.Windows.Thickness(0, 8, 0, 28)
                };
                center.Children.Add(_prepSubtitle);

                // progress row: [track+fill][pct]
                Grid progRow = new Grid { Margin = new System.Windows.Thickness(0, 0, 0, 10) };
                // The bar takes all width left over after a fixed 76-unit column for the
                // percentage; within 760, that gives a 684-unit track.
                progRow.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                progRow.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(76) });

                // ClipToBounds keeps the fill from drawing outside the track if the fill is wider
                // than the track.
                _prepBarTrack = new Border
                {
                    Height = 14, CornerRadius = new System.Windows.CornerRadius(7),
                    Background = B("#55261A3D"), BorderBrush = B("#55FF2E93"), BorderThickness = new System.Windows.Thickness(1),
                    VerticalAlignment = System.Windows.VerticalAlignment.Center, ClipToBounds = true
                };
                // Starts 24 units wide and pinned to the left of the track, so a sliver of the
                // accent fill shows even at 0%.
                _prepBarFill = new Border
                {
                    Width = 24, HorizontalAlignment = System.Windows.HorizontalAlignment.Left,
                    CornerRadius = new System.Windows.CornerRadius(7),
                    Background = AccentGrad(),
                    Effect = new DropShadowEffect { Color = System.Windows.Media.Color.FromRgb(255, 46, 147), BlurRadius = 18, ShadowDepth = 0, Opacity = 0.85 }
                };
                _prepBarTrack.Child = _prepBarFill;
                Grid.SetColumn(_prepBarTrack, 0);
                progRow.Children.Add(_prepBarTrack);

                // Right-aligned in the 76-unit column so the percentage ends flush with the
                // panel's right edge.
                _prepPctText = new TextBlock
                {
                    Text = "0%", Foreground = System.Windows.Media.Brushes.White, FontSize = 22, FontWeight = System.Windows.FontWeights.Bold,
                    HorizontalAlignment = System.Windows.HorizontalAlignment.Right, VerticalAlignment = System.Windows.VerticalAlignment.Center
                };
                Grid.SetColumn(_prepPctText, 1);
                progRow.Children.Add(_prepPctText);
                center.Children.Add(progRow);

                // count + elapsed row
                Grid statusRow = new Grid { Margin = new System.Windows.Thickness(2, 0, 78, 30) };
                // Both texts share one grid cell, one aligned left and one right. With the row's
                // margins of 2 and 78 inside the 760 panel, they span units 2 to 682, which keeps
                // the elapsed text just short of the track's right end at 684.
                _prepCountText = new TextBlock { Text = "Starting engine...", Foreground = B("#D4CEE8"), FontSize = 13.5, HorizontalAlignment = System.Windows.HorizontalAlignment.Left };
                _prepElapsedText = new TextBlock { Text = "Elapsed 00:00:00", Foreground = B("#B4ACC8"), FontSize = 13.5, HorizontalAlignment = System.Windows.HorizontalAlignment.Right };
                statusRow.Children.Add(_prepCountText);
                statusRow.Children.Add(_prepElapsedText);
                center.Children.Add(statusRow);

                // ---- step rows (4) ----
                string[] stepLabels = { "Compiling shaders", "Building pipelines", "Optimizing cache", "Finalizing" };
                // The loop count, the four labels and the four slots of each step array must
                // agree; SetPrepStepState also walks exactly four slots.
                for (int i = 0; i < 4; i++)
                {
                    Border rBorder = new Border
                    {
                        CornerRadius = new System.Windows.CornerRadius(10),
                        Padding = new System.Windows.Thickness(18, 14, 18, 14),
                        Margin = new System.Windows.Thickness(0, 0, 0, 8),
                        Background = B("#40161026"), BorderBrush = B("#26FFFFFF"), BorderThickness = new System.Windows.Thickness(1)
                    };
                    Grid rGrid = new Grid();
                    rGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(34) });
                    rGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                    rGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = System.Windows.GridLength.Auto });

                    // The dot sits in a fixed 34-unit first column; the label takes the star
                    // column, and the status text sizes itself in the Auto column.
                    Ellipse dot = new Ellipse { Width = 16, Height = 16, Stroke = B("#786E96"), StrokeThickness = 2, Fill = System.Windows.Media.Brushes.Transparent, HorizontalAlignment = System.Windows.HorizontalAlignment.Left };
                    Grid.SetColumn(dot, 0);
                    rGrid.Children.Add(dot);

                    TextBlock lbl = new TextBlock { Text = stepLabels[i], Foreground = System.Windows.Media.Brushes.White, FontSize = 14.5, FontWeight = System.Windows.FontWeights.Medium, VerticalAlignment = System.Windows.VerticalAlignment.Center };
                    Grid.SetColumn(lbl, 1);
                    rGrid.Children.Add(lbl);

                    // Every row starts as Pending; SetPrepStepState later changes the text, color,
                    // dot and row colors together.
                    TextBlock stat = new TextBlock { Text = "Pending", Foreground = B("#968CB3"), FontSize = 13.5, FontWeight = System.Windows.FontWeights.SemiBold, VerticalAlignment = System.Windows.VerticalAlignment.Center };
                    Grid.SetColumn(stat, 2);
                    rGrid.Children.Add(stat);

                    rBorder.Child = rGrid;
                    // The three arrays share an index, so slot i of each refers to the same visual
                    // row.
                    _prepStepRows[i] = rBorder;
                    _prepStepDots[i] = dot;
                    _prepStepStatus[i] = stat;
                    center.Children.Add(rBorder);
                }

                // cancel button
                _prepCancelBtn = MakeGlassButton("Cancel & Return", 170, 42, () => { CancelShaderPrep(); });
                // The click calls CancelShaderPrep; its position and top margin are set after
                // creation because MakeGlassButton only receives the text, size and action.
                _prepCancelBtn.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
                _prepCancelBtn.Margin = new System.Windows.Thickness(0, 22, 0, 0);
                center.Children.Add(_prepCancelBtn);

                o.Children.Add(center);
            }

            return o;
        }

        /// <summary>
        /// Repaints all four step rows from one index: rows before activeIndex show Done, the row
        /// at activeIndex shows activeText, and rows after it show Pending. For example,
        /// activeIndex 2 gives Done, Done, activeText, Pending.
        /// </summary>
        private void SetPrepStepState(int activeIndex, string activeText)
        {
            for (int s = 0; s < 4; s++)
            {
                // An activeIndex of 4 or more marks every row Done, and a negative one leaves
                // every row Pending; in both cases activeText is never shown.
                if (s < activeIndex)
                {
                    // done
                    _prepStepRows[s].Background = B("#38152922");
                    _prepStepRows[s].BorderBrush = B("#554ADE80");
                    _prepStepDots[s].Stroke = B("#4ADE80");
                    _prepStepDots[s].Fill = B("#4ADE80");
                    _prepStepStatus[s].Text = "Done";
                    _prepStepStatus[s].Foreground = B("#4ADE80");
                }
                else if (s == activeIndex)
                {
                    // active
                    _prepStepRows[s].Background = B("#7828133A");
                    _prepStepRows[s].BorderBrush = B("#FF2E93");
                    _prepStepDots[s].Stroke = B("#FF2E93");
                    _prepStepDots[s].Fill = B("#55FF2E93");
                    // The caller's text replaces the status only on the active row, so a per-step
                    // message can appear there.
                    _prepStepStatus[s].Text = activeText;
                    _prepStepStatus[s].Foreground = B("#FF5CB0");
                }
                else
                {
                    // pending
                    _prepStepRows[s].Background = B("#35140E22");
                    _prepStepRows[s].BorderBrush = B("#22FFFFFF");
                    _prepStepDots[s].Stroke = B("#6E658C");
                    _prepStepDots[s].Fill = System.Windows.Media.Brushes.Transparent;
                    _prepStepStatus[s].Text = "Pending";
                    _prepStepStatus[s].Foreground = B("#8A80A8");
                }
            }
        }

        /// <summary>
        /// Shared by the drag bar's double click and the middle window button; any state other than
        /// Maximized, including Minimized, goes to Maximized.
        /// </summary>
        private void ToggleMaximize()
        {
            WindowState = WindowState == System.Windows.WindowState.Maximized ? System.Windows.WindowState.Normal : System.Windows.WindowState.Maximized;
        }
        /// <summary>
        /// Makes a small borderless window button whose whole look comes from the template below,
        /// so the default button visuals are not shown.
        /// </summary>
        private System.Windows.Controls.Button MakeChromeBtn(string glyph, bool danger, Action onClick)
        {
            System.Windows.Controls.Button b = new System.Windows.Controls.Button
            {
                Content = glyph, Width = 34, Height = 28, Margin = new System.Windows.Thickness(4, 0, 0, 0),
                Foreground = B("#EDE7FA"), Background = B("#360D0916"), BorderThickness = new System.Windows.Thickness(0),
                FontSize = 12, Cursor = System.Windows.Input.Cursors.Hand
            };
            // The template is only a rounded Border around a ContentPresenter; the glyph is
            // centered, and the button's BorderThickness is not used by the template.
            ControlTemplate t = new ControlTemplate(typeof(System.Windows.Controls.Button));
            FrameworkElementFactory borderF = new FrameworkElementFactory(typeof(Border));
            // Naming the Border lets the hover setter below target it through the name bd.
            borderF.Name = "bd";
            borderF.SetValue(Border.CornerRadiusProperty, new System.Windows.CornerRadius(7));
            // TemplateBinding makes the Border show the button's own Background until the hover
            // trigger overrides it.
            borderF.SetValue(Border.BackgroundProperty, new TemplateBindingExtension(System.Windows.Controls.Button.BackgroundProperty));
            FrameworkElementFactory cp = new FrameworkElementFactory(typeof(ContentPresenter));
            cp.SetValue(FrameworkElement.HorizontalAlignmentProperty, System.Windows.HorizontalAlignment.Center);
            cp.SetValue(FrameworkElement.VerticalAlignmentProperty, System.Windows.VerticalAlignment.Center);
            borderF.AppendChild(cp);
            t.VisualTree = borderF;
            // Hover turns the Border a strong red for the danger button and a muted purple for the
            // others; leaving the button restores the bound Background.
            Trigger trig = new Trigger { Property = System.Windows.UIElement.IsMouseOverProperty, Value = true };
            trig.Setters.Add(new Setter(Border.BackgroundProperty, danger ? B("#E11D48") : B("#662D2047"), "bd"));
            t.Triggers.Add(trig);
            b.Template = t;
            // Click only calls the supplied action, so each button's behaviour lives in the lambda
            // given by BuildShell.
            b.Click += (s, e) => onClick();
            return b;
        }

        /// <summary>
        /// Builds the left column as a DockPanel: the brand is docked to the top, the version line
        /// to the bottom, and the navigation list fills what is left between them.
        /// </summary>
        private Border BuildSidebar()
        {
            // An angle of 90 makes the gradient run from top to bottom; the one-unit right border
            // separates the sidebar from the content column.
            Border bd = new Border
            {
                Background = new LinearGradientBrush(System.Windows.Media.Color.FromRgb(14, 10, 22), System.Windows.Media.Color.FromRgb(9, 6, 15), 90),
                BorderBrush = B("#261C3A"), BorderThickness = new System.Windows.Thickness(0, 0, 1, 0)
            };
            DockPanel dp = new DockPanel { Margin = new System.Windows.Thickness(16, 22, 16, 18) };
            // brand at top
            StackPanel brand = new StackPanel { Orientation = System.Windows.Controls.Orientation.Horizontal, Margin = new System.Windows.Thickness(4, 0, 0, 28), Background = System.Windows.Media.Brushes.Transparent };
            // The Transparent background set on this panel makes the gaps between the logo and the
            // text clickable, so a press anywhere in the brand starts a drag.
            brand.MouseLeftButtonDown += (s, e) => { try { DragMove(); } catch { } };
            // As in the overlay, the logo is optional and only the text shows when LoadLogoImage
            // returns null.
            BitmapImage sideLogo = LoadLogoImage();
            if (sideLogo != null)
            {
                Image logoImg = new Image { Source = sideLogo, Width = 36, Height = 36, Margin = new System.Windows.Thickness(0, 0, 11, 0), VerticalAlignment = System.Windows.VerticalAlignment.Center };
                RenderOptions.SetBitmapScalingMode(logoImg, System.Windows.Media.BitmapScalingMode.HighQuality);
                brand.Children.Add(logoImg);
            }
            StackPanel brandText = new StackPanel { VerticalAlignment = System.Windows.VerticalAlignment.Center };
            StackPanel nameRow = new StackPanel { Orientation = System.Windows.Controls.Orientation.Horizontal };
            nameRow.Children.Add(new TextBlock { Text = "SHADDER ", Foreground = System.Windows.Media.Brushes.White, FontSize = 18.5, FontWeight = System.Windows.FontWeights.ExtraBold });
            nameRow.Children.Add(new TextBlock { Text = "v10", Foreground = B("#FF2E93"), FontSize = 16.5, FontWeight = System.Windows.FontWeights.Bold, VerticalAlignment = System.Windows.VerticalAlignment.Bottom, Margin = new System.Windows.Thickness(0, 0, 0, 1) });
            brandText.Children.Add(nameRow);
            brandText.Children.Add(new TextBlock { Text = "GTA VI Runtime & Optimizer", Foreground = B("#8F86AD"), FontSize = 10.5, Margin = new System.Windows.Thickness(0, 1, 0, 0) });
            brand.Children.Add(brandText);
            DockPanel.SetDock(brand, Dock.Top);
            dp.Children.Add(brand);

            // version + status dot at very bottom
            StackPanel vline = new StackPanel { Orientation = System.Windows.Controls.Orientation.Horizontal, VerticalAlignment = System.Windows.VerticalAlignment.Center, Margin = new System.Windows.Thickness(10, 12, 0, 2) };
            // Both are kept in fields so other code can recolor the dot or change the version text
            // after the sidebar is built.
            _sidebarStatusDot = new Ellipse { Width = 8, Height = 8, Fill = B("#4ADE80"), Margin = new System.Windows.Thickness(0, 0, 9, 0) };
            _sidebarVersionText = new TextBlock { Text = "v10.0", Foreground = B("#B4ACC8"), FontSize = 12, FontWeight = System.Windows.FontWeights.Medium };
            vline.Children.Add(_sidebarStatusDot);
            vline.Children.Add(_sidebarVersionText);
            // The version line must be added before the nav panel, because a DockPanel lets its
            // last child fill the remaining space; adding nav earlier would squeeze the version
            // line.
            DockPanel.SetDock(vline, Dock.Bottom);
            dp.Children.Add(vline);

            // Each row's first argument is the same key used for _pages in BuildShell, so the
            // table and this list must change together.
            StackPanel nav = new StackPanel();
            nav.Children.Add(MakeNavRow("home", ICO_HOME, "Home"));
            nav.Children.Add(MakeNavRow("presets", ICO_SLIDERS, "Presets"));
            nav.Children.Add(MakeNavRow("display", ICO_DISPLAY, "Display & Upscaling"));
            nav.Children.Add(MakeNavRow("textures", ICO_LAYERS, "Textures & VRAM"));
            nav.Children.Add(MakeNavRow("lighting", ICO_SUN, "Lighting & Visuals"));
            nav.Children.Add(MakeNavRow("engine", ICO_CPU, "Engine & Mods"));
            nav.Children.Add(MakeNavRow("telemetry", ICO_CHART, "Session Telemetry"));
            // A one-unit divider sets Tools & Paths apart from the other pages.
            nav.Children.Add(new Border { Height = 1, Background = B("#211934"), Margin = new System.Windows.Thickness(8, 12, 8, 12) });
            nav.Children.Add(MakeNavRow("tools", ICO_FOLDER, "Tools & Paths"));
            // Added last and left undocked, so it fills the space between the brand and the
            // version line.
            dp.Children.Add(nav);
            bd.Child = dp;
            return bd;
        }

        // Icon path data. The art is not part of the sources, so each is a blank placeholder: a
        // lone point that draws nothing in the icon's box.
        private const string ICO_BLANK = "M0,0";
        private const string ICO_HOME = ICO_BLANK, ICO_SLIDERS = ICO_BLANK, ICO_DISPLAY = ICO_BLANK, ICO_LAYERS = ICO_BLANK,
            ICO_SUN = ICO_BLANK, ICO_CPU = ICO_BLANK, ICO_CHART = ICO_BLANK, ICO_FOLDER = ICO_BLANK, ICO_PLAY = ICO_BLANK,
            ICO_STOP = ICO_BLANK, ICO_RAM = ICO_BLANK, ICO_WIN = ICO_BLANK, ICO_SPARK = ICO_BLANK;

        /// <summary>
        /// A frozen solid brush from "#RRGGBB" or "#AARRGGBB".
        /// </summary>
        private static Brush B(string hex)
        {
            SolidColorBrush brush = new SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString(hex));
            brush.Freeze();
            return brush;
        }

        /// <summary>
        /// The accent fill of the primary button and the pre-warm bar: magenta into violet, left
        /// to right.
        /// </summary>
        private static Brush AccentGrad()
        {
            LinearGradientBrush brush = new LinearGradientBrush(System.Windows.Media.Color.FromRgb(0xFF, 0x2E, 0x93), System.Windows.Media.Color.FromRgb(0xE8, 0x55, 0xF7), 0);
            brush.Freeze();
            return brush;
        }

        /// <summary>
        /// Draws path data scaled into a size-by-size box, outlined in the colour or, with fill,
        /// filled with it.
        /// </summary>
        private static UIElement VecIcon(string pathData, string colorHex, double size, double strokeThickness, bool fill)
        {
            Brush color = B(colorHex);
            return new System.Windows.Shapes.Path
            {
                Data = Geometry.Parse(pathData),
                Width = size, Height = size, Stretch = System.Windows.Media.Stretch.Uniform,
                Stroke = fill ? null : color, StrokeThickness = fill ? 0 : strokeThickness,
                StrokeLineJoin = PenLineJoin.Round, StrokeStartLineCap = PenLineCap.Round, StrokeEndLineCap = PenLineCap.Round,
                Fill = fill ? color : null
            };
        }

        /// <summary>
        /// The logo file beside the executable, or null when there is none.
        /// </summary>
        private static BitmapImage LoadLogoImage()
        {
            string path = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "logo.png");
            return File.Exists(path) ? LoadImageFile(path) : null;
        }

        /// <summary>
        /// Reads the whole image at once, so the file is not held open, and freezes it.
        /// </summary>
        private static BitmapImage LoadImageFile(string path)
        {
            BitmapImage img = new BitmapImage();
            img.BeginInit();
            img.CacheOption = BitmapCacheOption.OnLoad;
            img.UriSource = new Uri(path, UriKind.Absolute);
            img.EndInit();
            img.Freeze();
            return img;
        }
    }
}
