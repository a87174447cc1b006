/*
 * Builds the launcher window's navigation rows, its home page and the button factories those pages
 * use, all in code. Each nav row registers itself in _navItems and _navLabels under its page id.
 * SelectPage walks those maps to restyle every row, then swaps the host content to the matching
 * entry in _pages with a fade. SelectArtwork wraps the chosen index and stores it in
 * _cfg.SelectedArtwork. It then moves _thumbScrollOffset so the choice stays inside a
 * three-thumbnail window, and RebuildThumbStrip redraws the thumbnails from that shared state.
 * BuildHomePage must create _thumbStripHost before any thumbnails can appear, and thumbnail or
 * arrow clicks persist the choice with _cfg.Save.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using WinForms = System.Windows.Forms;

namespace ShadderV10
{
    public sealed partial class MainWindow : Window
    {
        /// <summary>
        /// Creates one clickable nav row for a page id and records its pill and label under that
        /// id, so SelectPage can restyle it later. Calling it again with the same id replaces both
        /// map entries, so SelectPage no longer reaches the earlier row.
        /// </summary>
        private Border MakeNavRow(string id, string iconData, string label)
        {
            Border pill = new Border
            {
                CornerRadius = new CornerRadius(11),
                Padding = new Thickness(14, 11, 14, 11),
                Margin = new Thickness(0, 0, 0, 5),
                Background = Brushes.Transparent,
                BorderBrush = Brushes.Transparent,
                BorderThickness = new Thickness(1),
                Cursor = Cursors.Hand
            };
            StackPanel sp = new StackPanel { Orientation = Orientation.Horizontal };
            Border iconBox = new Border { Width = 18, Height = 18, Margin = new Thickness(0, 0, 12, 0),
                                          Child = VecIcon(iconData, "#C8C0DF", 15, 1.55, false) };
            sp.Children.Add(iconBox);
            TextBlock l = new TextBlock { Text = label, Foreground = B("#C8C0DF"), FontSize = 13.2,
                                          FontWeight = FontWeights.Medium, VerticalAlignment = VerticalAlignment.Center };
            sp.Children.Add(l);
            pill.Child = sp;
            pill.MouseEnter += delegate(object s, MouseEventArgs e)
            {
                // Hover tint applies only to inactive rows, so the active row keeps the gradient
                // SelectPage gave it when the mouse enters or leaves.
                if (_activePage != id)
                    pill.Background = B("#16FFFFFF");
            };
            pill.MouseLeave += delegate(object s, MouseEventArgs e)
            {
                if (_activePage != id)
                    pill.Background = Brushes.Transparent;
            };
            // The click goes straight to SelectPage, which ignores ids missing from _pages, so a
            // row for an unregistered page does nothing.
            pill.MouseLeftButtonUp += delegate(object s, MouseButtonEventArgs e)
            {
                SelectPage(id);
            };
            _navItems[id] = pill;
            _navLabels[id] = l;
            return pill;
        }

        /// <summary>
        /// Unknown ids return before any state changes, so _activePage only ever holds an id
        /// present in _pages.
        /// </summary>
        private void SelectPage(string id)
        {
            if (!_pages.ContainsKey(id)) return;
            _activePage = id;
            // The subpage backdrop shows behind every page except "home".
            _subpageBackdrop.Visibility = (id == "home") ? Visibility.Collapsed : Visibility.Visible;
            UIElement page = _pages[id];
            // Opacity is set to 0 before the page enters the host, so it cannot flash at full
            // opacity before the animation starts; the animation then overrides this local value.
            page.Opacity = 0;
            _pageHost.Content = page;
            // Page fade-in, 150ms cubic ease-out.
            page.BeginAnimation(OpacityProperty,
                new DoubleAnimation(0, 1, TimeSpan.FromMilliseconds(150))
                {
                    EasingFunction = new CubicEase { EasingMode = EasingMode.EaseOut }
                });
            // Every registered row is restyled on each call, so the previously active row is reset
            // without tracking it separately. The label lookups rely on _navLabels having the same
            // keys as _navItems, which MakeNavRow keeps by filling both together.
            foreach (KeyValuePair<string, Border> kv in _navItems)
            {
                bool active = (kv.Key == id);
                if (active)
                {
                    // Active nav row — magenta glow highlight.
                    kv.Value.Background = new LinearGradientBrush(
                        Color.FromArgb(165, 0xEC, 0x24, 0x80),
                        Color.FromArgb(48, 0x7E, 0x22, 0xCE), 0);
                    kv.Value.BorderBrush = B("#99FF4DA6");
                    kv.Value.Effect = new System.Windows.Media.Effects.DropShadowEffect
                    {
                        Color = Color.FromRgb(0xFF, 0x2E, 0x93),
                        BlurRadius = 16, ShadowDepth = 0, Opacity = 0.4
                    };
                    _navLabels[kv.Key].Foreground = Brushes.White;
                    _navLabels[kv.Key].FontWeight = FontWeights.SemiBold;
                }
                else
                {
                    kv.Value.Background = Brushes.Transparent;
                    kv.Value.BorderBrush = Brushes.Transparent;
                    kv.Value.Effect = null;
                    // This inactive colour differs from the "#C8C0DF" that MakeNavRow starts
                    // labels with, so rows only take it after the first SelectPage call.
                    _navLabels[kv.Key].Foreground = B("#B8B0CF");
                    _navLabels[kv.Key].FontWeight = FontWeights.Medium;
                }
            }
            // These refreshes run on every selection, including re-selecting the page already
            // shown, after the fade has started.
            if (id == "telemetry")
                RefreshTelemetryUI();
            if (id == "engine")
                RefreshHealthPanel();
            if (id == "presets")
                HighlightPresetCard(_cfg.Preset);
            if (id == "home")
                UpdateHeroProfileSummary();
        }

        /// <summary>
        /// Wraps by one step only. With 5 images, -1 becomes 4 and 5 becomes 0, which is how the
        /// arrow buttons cycle. Values further out land on the last or first image rather than
        /// wrapping by modulus.
        /// </summary>
        private void SelectArtwork(int index, bool animate)
        {
            // With no images it returns before touching _cfg.SelectedArtwork or the strip.
            if (_artworkImages.Count == 0) return;
            if (index < 0) index = _artworkImages.Count - 1;
            if (index >= _artworkImages.Count) index = 0;
            _cfg.SelectedArtwork = index;
            if (animate)
            {
                // Start at a dim 0.35 and crossfade up to 1.0 so new art materializes instead of snapping in.
                _heroBg.Opacity = 0.35;
                _heroBg.Source = _artworkImages[index];
                _heroBg.BeginAnimation(OpacityProperty,
                    new DoubleAnimation(0.35, 1.0, TimeSpan.FromMilliseconds(240)));
            }
            else
            {
                _heroBg.Source = _artworkImages[index];
            }
            // Keeps the selection inside the three visible thumbnails. With offset 0, selecting 4
            // gives 4 >= 3, so the offset becomes 2 and images 2, 3 and 4 show; selecting 1 next
            // moves the offset back to 1. With three or fewer images the offset is left alone, and
            // RebuildThumbStrip clamps it.
            if (_artworkImages.Count > 3)
            {
                if (index < _thumbScrollOffset)
                    _thumbScrollOffset = index;
                else if (index >= _thumbScrollOffset + 3)
                    _thumbScrollOffset = index - 2;
            }
            // The strip is rebuilt, not updated, so the border and glow follow the new selection.
            RebuildThumbStrip();
        }

        /// <summary>
        /// Returns silently until BuildHomePage has created _thumbStripHost. It draws at most three
        /// frames, starting at the clamped scroll offset.
        /// </summary>
        private void RebuildThumbStrip()
        {
            if (_thumbStripHost == null) return;
            _thumbStripHost.Children.Clear();
            int total = _artworkImages.Count;
            if (total == 0) return;
            int visible = Math.Min(3, total);
            // Clamps the offset to the range 0 to total minus visible. With total 5 and offset 4,
            // min(4, 2) gives 2, so images 2 to 4 show. With total 2, visible is 2 and start is 0.
            int start = Math.Max(0, Math.Min(_thumbScrollOffset, total - visible));
            for (int i = start; i < start + visible; i++)
            {
                // The for-loop variable is shared across iterations, so each click handler needs
                // its own copy; otherwise every handler would see the value left after the loop.
                int idx = i;
                // Compares against _cfg.SelectedArtwork, which SelectArtwork sets before it
                // rebuilds, so the highlighted frame matches the hero image.
                bool sel = (idx == _cfg.SelectedArtwork);
                Border frame = new Border
                {
                    Width = 152, Height = 84, CornerRadius = new CornerRadius(11),
                    Margin = new Thickness(0, 0, 12, 0),
                    BorderThickness = new Thickness(sel ? 2.2 : 1),
                    BorderBrush = sel ? B("#FF2E93") : B("#55FFFFFF"),
                    ClipToBounds = true,
                    Cursor = Cursors.Hand,
                    Effect = sel ? new System.Windows.Media.Effects.DropShadowEffect
                    {
                        Color = Color.FromRgb(0xFF, 0x2E, 0x93),
                        BlurRadius = 18, ShadowDepth = 0, Opacity = 0.7
                    } : null
                };
                Image th = new Image { Source = _artworkImages[idx], Stretch = Stretch.UniformToFill };
                RenderOptions.SetBitmapScalingMode(th, BitmapScalingMode.HighQuality);
                frame.Child = th;
                // Selects with the crossfade, then saves the config. SelectArtwork rebuilds the
                // strip, so this frame is discarded right after its own click.
                frame.MouseLeftButtonUp += delegate(object s, MouseButtonEventArgs e)
                {
                    SelectArtwork(idx, true);
                    _cfg.Save(_configPath);
                };
                _thumbStripHost.Children.Add(frame);
            }
        }

        /// <summary>
        /// Lays the page out as a star row holding the hero panel, anchored bottom-left, above an
        /// auto row for the status bar. Along the way it assigns fields other methods update later,
        /// such as _heroProfileBadge, _playBtn, _stopBtn, _thumbStripHost, the _barStatus elements
        /// and _barRamSub.
        /// </summary>
        private UIElement BuildHomePage()
        {
            Grid g = new Grid { Margin = new Thickness(46, 48, 38, 28) };
            g.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            g.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            // ── HERO PANEL (bottom-left) ──
            StackPanel hero = new StackPanel { VerticalAlignment = VerticalAlignment.Bottom, HorizontalAlignment = HorizontalAlignment.Left, Margin = new Thickness(0, 0, 0, 22) };

            StackPanel titleStack = new StackPanel { Margin = new Thickness(0, 0, 0, 12) };
            // Shared style for the large title lines; each call builds a fresh TextBlock and
            // shadow, since one element cannot sit in two parents.
            Func<string, TextBlock> makeTitleLine = delegate(string t)
            {
                return new TextBlock
                {
                    Text = t, Foreground = System.Windows.Media.Brushes.White,
                    FontFamily = new System.Windows.Media.FontFamily("Impact, Arial Black, Segoe UI Black"),
                    FontSize = 60, FontWeight = FontWeights.Black, LineHeight = 62,
                    LineStackingStrategy = System.Windows.LineStackingStrategy.BlockLineHeight,
                    Effect = new System.Windows.Media.Effects.DropShadowEffect
                    {
                        BlurRadius = 16, ShadowDepth = 3, Opacity = 0.88,
                        Color = System.Windows.Media.Colors.Black
                    }
                };
            };
            TextBlock l1 = makeTitleLine("grand");
            l1.Margin = new Thickness(0, 0, 0, 2);
            titleStack.Children.Add(l1);
            titleStack.Children.Add(makeTitleLine("theft"));
            // The third line is a horizontal panel so the larger gradient numeral can sit beside
            // the text; the negative top margin closes the gap to the line above.
            StackPanel l3 = new StackPanel { Orientation = Orientation.Horizontal, Margin = new Thickness(0, -2, 0, 0) };
            l3.Children.Add(makeTitleLine("auto "));
            // At 74pt against the 60pt lines, the numeral is lifted by a -10 top margin and pushed
            // right by 6 to line up with the text beside it.
            TextBlock viRoman = new TextBlock
            {
                Text = "VI",
                FontFamily = new System.Windows.Media.FontFamily("Georgia, Times New Roman, Impact"),
                FontSize = 74, FontWeight = FontWeights.Black,
                Margin = new Thickness(6, -10, 0, 0),
                Foreground = new LinearGradientBrush
                {
                    StartPoint = new System.Windows.Point(0, 0), EndPoint = new System.Windows.Point(0, 1),
                    GradientStops = new GradientStopCollection
                    {
                        new GradientStop(Color.FromRgb(0xE8, 0x55, 0xF7), 0.0),
                        new GradientStop(Color.FromRgb(0xFF, 0x2E, 0x93), 0.48),
                        new GradientStop(Color.FromRgb(0xFB, 0x92, 0x3C), 1.0)
                    }
                },
                Effect = new System.Windows.Media.Effects.DropShadowEffect
                {
                    BlurRadius = 22, ShadowDepth = 0, Opacity = 0.85,
                    Color = Color.FromRgb(0xFF, 0x2E, 0x93)
                }
            };
            l3.Children.Add(viRoman);
            titleStack.Children.Add(l3);
            hero.Children.Add(titleStack);

            hero.Children.Add(new TextBlock { Text = "GTA VI PC Runtime",
                Foreground = Brushes.White, FontSize = 30, FontStyle = FontStyles.Italic,
                FontWeight = FontWeights.SemiBold, Margin = new Thickness(0, 4, 0, 5),
                Effect = new System.Windows.Media.Effects.DropShadowEffect { BlurRadius = 10, ShadowDepth = 1, Opacity = 0.78, Color = System.Windows.Media.Colors.Black } });
            hero.Children.Add(new TextBlock { Text = "Optimized Runtime  •  Performance  •  Visual Configuration",
                Foreground = B("#E2DCF5"), FontSize = 13.5, Margin = new Thickness(0, 0, 0, 12) });

            // Profile badge
            Border badge = new Border
            {
                Background = B("#A6120C20"), BorderBrush = B("#55FF2E93"),
                BorderThickness = new Thickness(1), CornerRadius = new CornerRadius(14),
                Padding = new Thickness(13, 6, 13, 6), HorizontalAlignment = HorizontalAlignment.Left,
                Margin = new Thickness(0, 0, 0, 20)
            };
            // The badge text starts empty; the TextBlock is kept in a field so its text can be set
            // after construction.
            _heroProfileBadge = new TextBlock { Foreground = B("#F5ECFF"), FontSize = 12, FontWeight = FontWeights.Medium };
            badge.Child = _heroProfileBadge;
            hero.Children.Add(badge);

            // Buttons row
            StackPanel actions = new StackPanel { Orientation = Orientation.Horizontal, Margin = new Thickness(0, 0, 0, 22) };
            // Play and Stop are kept in fields so their state can change later. Stop starts
            // collapsed, so only Play and Presets show at first.
            _playBtn = MakeIconPrimaryButton(ICO_PLAY, true, "Play Game", 188, 50, delegate { LaunchGame(); });
            actions.Children.Add(_playBtn);
            // This button only navigates, through SelectPage.
            Button presetsBtn = MakeIconGlassButton(ICO_SLIDERS, false, "Presets  →", 160, 50, delegate { SelectPage("presets"); });
            presetsBtn.Margin = new Thickness(14, 0, 0, 0);
            actions.Children.Add(presetsBtn);
            _stopBtn = MakeIconGlassButton(ICO_STOP, true, "Stop", 112, 50, delegate { StopGame(); });
            _stopBtn.Margin = new Thickness(12, 0, 0, 0);
            // Set after creation; the glass template binds BorderBrush, so the red outline shows.
            // While the mouse is over it, the template trigger swaps in magenta.
            _stopBtn.BorderBrush = B("#F87171");
            _stopBtn.Visibility = Visibility.Collapsed;
            actions.Children.Add(_stopBtn);
            hero.Children.Add(actions);

            // Thumbnail strip + arrows
            StackPanel thumbRow = new StackPanel { Orientation = Orientation.Horizontal, VerticalAlignment = VerticalAlignment.Center };
            _thumbStripHost = new StackPanel { Orientation = Orientation.Horizontal };
            thumbRow.Children.Add(_thumbStripHost);
            // The arrows pass the current index plus or minus one, and SelectArtwork wraps these
            // at the ends; each step is saved right away.
            Button arrowL = MakeCircleArrowBtn("‹", delegate { SelectArtwork(_cfg.SelectedArtwork - 1, true); _cfg.Save(_configPath); });
            Button arrowR = MakeCircleArrowBtn("›", delegate { SelectArtwork(_cfg.SelectedArtwork + 1, true); _cfg.Save(_configPath); });
            // Only the left arrow takes a margin, which spaces it from the strip and from the
            // right arrow.
            arrowL.Margin = new Thickness(6, 0, 8, 0);
            thumbRow.Children.Add(arrowL);
            thumbRow.Children.Add(arrowR);
            hero.Children.Add(thumbRow);

            Grid.SetRow(hero, 0);
            g.Children.Add(hero);

            // ── TELEMETRY BAR (bottom) ──
            HardwareInfo hw = HardwareInfo.Current;
            Border telemetryBar = new Border
            {
                CornerRadius = new CornerRadius(14),
                Background = B("#D6120D1F"), BorderBrush = B("#40FF2E93"),
                BorderThickness = new Thickness(1), Padding = new Thickness(20, 14, 20, 14),
                Effect = new System.Windows.Media.Effects.DropShadowEffect
                {
                    Color = Colors.Black, BlurRadius = 24, ShadowDepth = 4, Opacity = 0.55
                }
            };
            Grid barG = new Grid();
            // Five equal star columns: the status block, then the graphics, processor, memory and
            // system cells.
            for (int i = 0; i < 5; i++)
                barG.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            StackPanel leftSp = new StackPanel { Orientation = Orientation.Horizontal, VerticalAlignment = VerticalAlignment.Center };
            _barStatusDot = new Ellipse { Width = 10, Height = 10, Fill = B("#4ADE80"), Margin = new Thickness(0, 0, 12, 0), VerticalAlignment = VerticalAlignment.Center };
            StackPanel statusText = new StackPanel();
            _barStatusTitle = new TextBlock { Text = "Runtime Ready", Foreground = Brushes.White, FontSize = 13.5, FontWeight = FontWeights.SemiBold };
            _barStatusSub = new TextBlock { Text = "v10.0", Foreground = B("#9E95B8"), FontSize = 11.5 };
            statusText.Children.Add(_barStatusTitle);
            statusText.Children.Add(_barStatusSub);
            leftSp.Children.Add(_barStatusDot);
            leftSp.Children.Add(statusText);
            Grid.SetColumn(leftSp, 0);
            barG.Children.Add(leftSp);

            // subRef receives sub-line TextBlocks that are not needed later and is overwritten by
            // each call. Only the memory cell's sub line goes to _barRamSub, so its
            // available-memory text can be updated.
            TextBlock subRef;
            Border bGpu = MakeTelemetryCell(ICO_DISPLAY, "#84CC16", hw.GpuShortName, hw.VramLabel, out subRef);
            Grid.SetColumn(bGpu, 1); barG.Children.Add(bGpu);
            Border bCpu = MakeTelemetryCell(ICO_CPU, "#38BDF8", hw.CpuShortName, hw.LogicalThreads + " Threads", out subRef);
            Grid.SetColumn(bCpu, 2); barG.Children.Add(bCpu);
            Border bRam = MakeTelemetryCell(ICO_RAM, "#F472B6", hw.RamGb + " GB RAM", hw.AvailRamGb + " GB Available", out _barRamSub);
            Grid.SetColumn(bRam, 3); barG.Children.Add(bRam);
            // The last argument draws this cell's icon filled instead of outlined.
            Border bOs = MakeTelemetryCell(ICO_WIN, "#60A5FA", hw.OsName, "Agility " + hw.AgilityVersion, out subRef, true);
            Grid.SetColumn(bOs, 4); barG.Children.Add(bOs);

            telemetryBar.Child = barG;
            Grid.SetRow(telemetryBar, 1);
            g.Children.Add(telemetryBar);

            // Now that _thumbStripHost exists, the strip is drawn. Any earlier SelectArtwork call
            // updated the state but its rebuild returned early.
            RebuildThumbStrip();
            return g;
        }

        /// <summary>
        /// Builds one status-bar cell with a left hairline border as a divider. The sub-line
        /// TextBlock is returned through the out parameter so callers can change its text later.
        /// </summary>
        private Border MakeTelemetryCell(string iconPath, string iconColor, string title, string sub, out TextBlock subBlock, bool fillIcon = false)
        {
            Border cell = new Border
            {
                BorderBrush = B("#26FFFFFF"), BorderThickness = new Thickness(1, 0, 0, 0),
                Padding = new Thickness(16, 0, 8, 0)
            };
            StackPanel sp = new StackPanel { Orientation = Orientation.Horizontal, VerticalAlignment = VerticalAlignment.Center };
            Border iconC = new Border { Width = 22, Height = 22, Margin = new Thickness(0, 0, 11, 0),
                                        Child = VecIcon(iconPath, iconColor, 18, 1.6, fillIcon) };
            sp.Children.Add(iconC);
            StackPanel txt = new StackPanel();
            // The title trims with an ellipsis so a long name cannot overflow its star column; the
            // sub line has no trimming.
            txt.Children.Add(new TextBlock { Text = title, Foreground = Brushes.White,
                FontSize = 13, FontWeight = FontWeights.SemiBold, TextTrimming = TextTrimming.CharacterEllipsis });
            subBlock = new TextBlock { Text = sub, Foreground = B("#9E95B8"), FontSize = 11.5 };
            txt.Children.Add(subBlock);
            sp.Children.Add(txt);
            cell.Child = sp;
            return cell;
        }

        // Primary filled button used for "Play Game" on the splash.
        // iconData is path data drawn in the icon slot; set fillIcon=true for
        // the solid play/stop glyphs.
        private Button MakeIconPrimaryButton(string iconData, bool fillIcon, string text, double width, double height, Action onClick)
        {
            // Horizontal row: icon + text
            StackPanel inner = new StackPanel { Orientation = Orientation.Horizontal,
                                                VerticalAlignment = VerticalAlignment.Center };
            // The icon sits in a Border whose right margin spaces it from the label.
            inner.Children.Add(new Border
            {
                Margin = new Thickness(0, 0, 10, 0),
                Child = VecIcon(iconData, "#FFFFFF", 14, 1.8, fillIcon)
            });
            inner.Children.Add(new TextBlock { Text = text, VerticalAlignment = VerticalAlignment.Center });
            Button btn = new Button
            {
                Content = inner,
                Width = width, Height = height,
                Foreground = Brushes.White,
                Background = AccentGrad(),
                FontSize = 15, FontWeight = FontWeights.Bold,
                BorderThickness = new Thickness(0),
                Cursor = Cursors.Hand,
                Effect = new System.Windows.Media.Effects.DropShadowEffect
                {
                    Color = Color.FromRgb(0xFF, 0x2E, 0x93), BlurRadius = 24,
                    ShadowDepth = 0, Opacity = 0.65
                }
            };
            // The custom template replaces the default chrome. It draws a rounded border filled
            // through a template binding to Button.Background, so the AccentGrad brush shows; no
            // border stroke is drawn.
            ControlTemplate tpl = new ControlTemplate(typeof(Button));
            FrameworkElementFactory bd = new FrameworkElementFactory(typeof(Border));
            bd.Name = "bd";
            bd.SetValue(Border.CornerRadiusProperty, new CornerRadius(12));
            bd.SetValue(Border.BackgroundProperty, new TemplateBindingExtension(Button.BackgroundProperty));
            FrameworkElementFactory cp = new FrameworkElementFactory(typeof(ContentPresenter));
            cp.SetValue(ContentPresenter.HorizontalAlignmentProperty, HorizontalAlignment.Center);
            cp.SetValue(ContentPresenter.VerticalAlignmentProperty, VerticalAlignment.Center);
            bd.AppendChild(cp);
            tpl.VisualTree = bd;
            // A template trigger without a target name sets Opacity on the button itself, dimming
            // it slightly on hover.
            Trigger trig = new Trigger { Property = UIElement.IsMouseOverProperty, Value = true };
            trig.Setters.Add(new Setter(UIElement.OpacityProperty, 0.92));
            tpl.Triggers.Add(trig);
            btn.Template = tpl;
            // The action runs on every click; the factory itself never invokes it.
            btn.Click += delegate { onClick(); };
            return btn;
        }

        // Glass secondary button used for "Presets" + "Stop" on the splash.
        // Same iconData / fillIcon semantics as MakeIconPrimaryButton.
        private Button MakeIconGlassButton(string iconData, bool fillIcon, string text, double width, double height, Action onClick)
        {
            StackPanel inner = new StackPanel { Orientation = Orientation.Horizontal,
                                                VerticalAlignment = VerticalAlignment.Center };
            inner.Children.Add(new Border
            {
                Margin = new Thickness(0, 0, 9, 0),
                Child = VecIcon(iconData, "#FFFFFF", 15, 1.65, fillIcon)
            });
            inner.Children.Add(new TextBlock { Text = text, VerticalAlignment = VerticalAlignment.Center });
            // Reuses the glass template and click wiring by building an empty-text glass button,
            // then swaps its content for the icon row.
            Button b = MakeGlassButton("", width, height, onClick);
            b.Content = inner;
            return b;
        }

        // Glass secondary button.
        private Button MakeGlassButton(string text, double width, double height, Action onClick)
        {
            // The button's Background, BorderBrush and BorderThickness feed the template through
            // bindings, so callers can restyle a button after creation.
            Button btn = new Button
            {
                Content = text,
                Width = width, Height = height,
                Foreground = Brushes.White,
                Background = B("#B819122A"),
                BorderBrush = B("#4DFFFFFF"),
                BorderThickness = new Thickness(1),
                FontSize = 13.5, FontWeight = FontWeights.SemiBold,
                Cursor = Cursors.Hand
            };
            // The border binds background, brush and thickness to the button, which is why later
            // per-button changes such as Stop's red BorderBrush appear.
            ControlTemplate tpl = new ControlTemplate(typeof(Button));
            FrameworkElementFactory bd = new FrameworkElementFactory(typeof(Border));
            bd.Name = "bd";
            bd.SetValue(Border.CornerRadiusProperty, new CornerRadius(11));
            bd.SetValue(Border.BackgroundProperty, new TemplateBindingExtension(Button.BackgroundProperty));
            bd.SetValue(Border.BorderBrushProperty, new TemplateBindingExtension(Button.BorderBrushProperty));
            bd.SetValue(Border.BorderThicknessProperty, new TemplateBindingExtension(Button.BorderThicknessProperty));
            FrameworkElementFactory cp = new FrameworkElementFactory(typeof(ContentPresenter));
            cp.SetValue(ContentPresenter.HorizontalAlignmentProperty, HorizontalAlignment.Center);
            cp.SetValue(ContentPresenter.VerticalAlignmentProperty, VerticalAlignment.Center);
            bd.AppendChild(cp);
            tpl.VisualTree = bd;
            // The hover setters target the "bd" border directly. Template triggers outrank the
            // template bindings, so they win only while the mouse is over the button, and the
            // bound colours return when it leaves.
            Trigger trig = new Trigger { Property = UIElement.IsMouseOverProperty, Value = true };
            trig.Setters.Add(new Setter(Border.BackgroundProperty, B("#D82C1D47"), "bd"));
            trig.Setters.Add(new Setter(Border.BorderBrushProperty, B("#FF2E93"), "bd"));
            tpl.Triggers.Add(trig);
            btn.Template = tpl;
            btn.Click += delegate { onClick(); };
            return btn;
        }
    }
}
