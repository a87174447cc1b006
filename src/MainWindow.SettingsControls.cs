/*
 * Builds the main window's settings UI in code: round arrow buttons, scrolling sub-pages, cards,
 * and rows that tie a combo box or switch to a getter/setter pair over _cfg. Each row records a
 * sync closure in _syncActions, so SyncAllControls can reload every control from the config after
 * a preset changes values behind them. A per-row syncing flag keeps that reload from being taken
 * as a user edit. A user edit calls the setter, saves _cfg to _configPath at once and refreshes
 * the hero summary. Preset cards are kept in _presetCards by id, so clicking one can apply, save,
 * resync and restyle the whole set.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Effects;

namespace ShadderV10
{
    public sealed partial class MainWindow : Window
    {
        /// <summary>
        /// Replaces the button's default look with a template whose root Border is round: 36x36
        /// with a corner radius of 18, which is half the size. The given glyph is shown centered,
        /// and the hover trigger recolours only while the pointer is over it.
        /// </summary>
        private Button MakeCircleArrowBtn(string glyph, Action onClick)
        {
            Button btn = new Button
            {
                Content = glyph,
                Width = 36,
                Height = 36,
                Foreground = Brushes.White,
                Background = B("#B4161024"),
                BorderBrush = B("#48FFFFFF"),
                BorderThickness = new Thickness(1),
                FontSize = 19,
                FontWeight = FontWeights.SemiBold,
                Cursor = Cursors.Hand
            };

            ControlTemplate template = new ControlTemplate(typeof(Button));
            FrameworkElementFactory border = new FrameworkElementFactory(typeof(Border));
            // The name lets the hover setters below reach this Border through their target name.
            border.Name = "bd";
            border.SetValue(Border.CornerRadiusProperty, new CornerRadius(18));
            // Template bindings make the Border show the Background, BorderBrush and
            // BorderThickness set on the button itself. Without them the colours in the
            // initializer above would never appear.
            border.SetValue(Border.BackgroundProperty, new TemplateBindingExtension(Control.BackgroundProperty));
            border.SetValue(Border.BorderBrushProperty, new TemplateBindingExtension(Control.BorderBrushProperty));
            border.SetValue(Border.BorderThicknessProperty, new TemplateBindingExtension(Control.BorderThicknessProperty));

            FrameworkElementFactory presenter = new FrameworkElementFactory(typeof(ContentPresenter));
            presenter.SetValue(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Center);
            presenter.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Center);
            // The negative top margin lifts the glyph 3 px inside the circle.
            presenter.SetValue(FrameworkElement.MarginProperty, new Thickness(0, -3, 0, 0));
            border.AppendChild(presenter);
            template.VisualTree = border;

            // Setters aimed at "bd" take precedence over the template bindings only while
            // IsMouseOver is true. When the pointer leaves, the button's own colours return.
            Trigger hover = new Trigger { Property = UIElement.IsMouseOverProperty, Value = true };
            hover.Setters.Add(new Setter(Border.BorderBrushProperty, B("#FF2E93"), "bd"));
            hover.Setters.Add(new Setter(Border.BackgroundProperty, B("#D028193E"), "bd"));
            template.Triggers.Add(hover);

            btn.Template = template;
            // The sender and arguments are dropped and onClick is just invoked, so a null onClick
            // throws only when the button is clicked.
            btn.Click += (s, e) => onClick();
            return btn;
        }

        /// <summary>
        /// Returns the scroller to place in the window, and hands back the inner StackPanel through
        /// body so callers add cards under the title and subtitle.
        /// </summary>
        private ScrollViewer MakeSubPage(string title, string subtitle, out StackPanel body)
        {
            ScrollViewer scroller = new ScrollViewer
            {
                VerticalScrollBarVisibility = ScrollBarVisibility.Auto,
                HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled,
                Margin = new Thickness(0, 46, 0, 0)
            };

            body = new StackPanel { Margin = new Thickness(40, 8, 40, 38) };
            body.Children.Add(new TextBlock
            {
                Text = title,
                Foreground = Brushes.White,
                FontSize = 25,
                FontWeight = FontWeights.Bold
            });
            body.Children.Add(new TextBlock
            {
                Text = subtitle,
                Foreground = B("#A69BC2"),
                FontSize = 13,
                Margin = new Thickness(0, 5, 0, 22),
                TextWrapping = TextWrapping.Wrap
            });

            scroller.Content = body;
            return scroller;
        }

        /// <summary>
        /// Returns the framed card and gives out its inner StackPanel for rows. A null or empty
        /// heading yields a card with no heading line.
        /// </summary>
        private Border MakeCard(string heading, out StackPanel content)
        {
            Border card = new Border
            {
                Background = B("#D4140F22"),
                BorderBrush = B("#32254C"),
                BorderThickness = new Thickness(1),
                CornerRadius = new CornerRadius(15),
                Padding = new Thickness(24, 20, 24, 14),
                Margin = new Thickness(0, 0, 0, 18)
            };

            content = new StackPanel();
            if (!string.IsNullOrEmpty(heading))
            {
                content.Children.Add(new TextBlock
                {
                    Text = heading,
                    Foreground = B("#FF4DA6"),
                    FontSize = 11.5,
                    FontWeight = FontWeights.Bold,
                    Margin = new Thickness(0, 0, 0, 14)
                });
            }

            card.Child = content;
            return card;
        }

        /// <summary>
        /// Label and optional hint take the flexible left column, and the combo box a fixed 240 px
        /// right column. The combo reads its value through getter on creation and on every
        /// SyncAllControls, and writes through setter only on a user selection.
        /// </summary>
        private Border MakeComboRow(string label, string hint, string[] options, Func<string> getter, Action<string> setter)
        {
            Border row = new Border
            {
                BorderBrush = B("#16FFFFFF"),
                BorderThickness = new Thickness(0, 0, 0, 1),
                Padding = new Thickness(0, 9, 0, 12)
            };

            Grid grid = new Grid();
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(240) });

            StackPanel labels = new StackPanel
            {
                VerticalAlignment = VerticalAlignment.Center,
                Margin = new Thickness(0, 0, 22, 0)
            };
            labels.Children.Add(new TextBlock
            {
                Text = label,
                Foreground = Brushes.White,
                FontSize = 13.5,
                FontWeight = FontWeights.SemiBold
            });
            if (!string.IsNullOrEmpty(hint))
            {
                labels.Children.Add(new TextBlock
                {
                    Text = hint,
                    Foreground = B("#9B91B8"),
                    FontSize = 11.8,
                    TextWrapping = TextWrapping.Wrap,
                    Margin = new Thickness(0, 3, 0, 0),
                    LineHeight = 16.5
                });
            }
            Grid.SetColumn(labels, 0);
            grid.Children.Add(labels);

            ComboBox cb = new ComboBox();
            foreach (string option in options)
            {
                cb.Items.Add(option);
            }

            // Each row captures its own flag. It is set while sync writes SelectedItem, so the
            // resulting SelectionChanged does not call setter or save the file again.
            bool syncing = false;
            Action sync = () =>
            {
                syncing = true;
                string current = getter();
                // A config value that is not among the options is appended so it can still be
                // shown. For example, options {"Low","High"} with a stored "Medium" become Low,
                // High, Medium. The Contains check keeps later syncs from adding it twice.
                if (!cb.Items.Contains(current))
                {
                    cb.Items.Add(current);
                }
                cb.SelectedItem = current;
                syncing = false;
            };
            // The first sync runs before the SelectionChanged handler is attached, so filling the
            // initial value never saves. Registering the closure lets SyncAllControls rerun it
            // later.
            sync();
            _syncActions.Add(sync);

            cb.SelectionChanged += (s, e) =>
            {
                // A null selection is ignored rather than passed to setter. After that the order
                // is fixed: update the config, save it, then refresh the summary from the new
                // values.
                if (syncing || cb.SelectedItem == null) return;
                setter(cb.SelectedItem.ToString());
                _cfg.Save(_configPath);
                UpdateHeroProfileSummary();
            };

            Grid.SetColumn(cb, 1);
            grid.Children.Add(cb);
            row.Child = grid;
            return row;
        }

        /// <summary>
        /// Works like MakeComboRow, but for a boolean. The CheckBox sits in an Auto-width column,
        /// so the switch takes only the width it needs.
        /// </summary>
        private Border MakeToggleRow(string label, string hint, Func<bool> getter, Action<bool> setter)
        {
            Border row = new Border
            {
                BorderBrush = B("#16FFFFFF"),
                BorderThickness = new Thickness(0, 0, 0, 1),
                Padding = new Thickness(0, 10, 0, 13)
            };

            Grid grid = new Grid();
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

            StackPanel labels = new StackPanel
            {
                VerticalAlignment = VerticalAlignment.Center,
                Margin = new Thickness(0, 0, 22, 0)
            };
            labels.Children.Add(new TextBlock
            {
                Text = label,
                Foreground = Brushes.White,
                FontSize = 13.5,
                FontWeight = FontWeights.SemiBold
            });
            if (!string.IsNullOrEmpty(hint))
            {
                labels.Children.Add(new TextBlock
                {
                    Text = hint,
                    Foreground = B("#9B91B8"),
                    FontSize = 11.8,
                    TextWrapping = TextWrapping.Wrap,
                    Margin = new Thickness(0, 3, 0, 0),
                    LineHeight = 16.5
                });
            }
            Grid.SetColumn(labels, 0);
            grid.Children.Add(labels);

            CheckBox chk = new CheckBox { VerticalAlignment = VerticalAlignment.Center };
            // TryFindResource returns null when no "PillSwitch" style is found, so the checkbox
            // keeps its default look instead of throwing.
            Style pillStyle = TryFindResource("PillSwitch") as Style;
            if (pillStyle != null)
            {
                chk.Style = pillStyle;
            }

            bool syncing = false;
            Action sync = () =>
            {
                syncing = true;
                // Setting IsChecked raises Checked or Unchecked only when the value actually
                // changes, and the flag makes both handlers skip that case.
                chk.IsChecked = getter();
                syncing = false;
            };
            sync();
            _syncActions.Add(sync);

            chk.Checked += (s, e) =>
            {
                if (syncing) return;
                setter(true);
                _cfg.Save(_configPath);
                UpdateHeroProfileSummary();
            };
            chk.Unchecked += (s, e) =>
            {
                if (syncing) return;
                setter(false);
                _cfg.Save(_configPath);
                UpdateHeroProfileSummary();
            };

            Grid.SetColumn(chk, 1);
            grid.Children.Add(chk);
            row.Child = grid;
            return row;
        }

        /// <summary>
        /// The "PillSwitch" style that MakeToggleRow looks up: a rounded track whose knob slides
        /// to the right, and whose track takes the accent fill, while the box is checked.
        /// </summary>
        private static Style MakePillSwitchStyle()
        {
            FrameworkElementFactory track = new FrameworkElementFactory(typeof(Border));
            track.Name = "track";
            track.SetValue(FrameworkElement.WidthProperty, 42.0);
            track.SetValue(FrameworkElement.HeightProperty, 22.0);
            track.SetValue(Border.CornerRadiusProperty, new CornerRadius(11));
            track.SetValue(Border.BackgroundProperty, B("#2A2140"));
            track.SetValue(Border.BorderBrushProperty, B("#4A3C6A"));
            track.SetValue(Border.BorderThicknessProperty, new Thickness(1));
            FrameworkElementFactory knob = new FrameworkElementFactory(typeof(System.Windows.Shapes.Ellipse));
            knob.Name = "knob";
            knob.SetValue(FrameworkElement.WidthProperty, 16.0);
            knob.SetValue(FrameworkElement.HeightProperty, 16.0);
            knob.SetValue(FrameworkElement.MarginProperty, new Thickness(2, 0, 2, 0));
            knob.SetValue(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Left);
            knob.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Center);
            knob.SetValue(System.Windows.Shapes.Shape.FillProperty, B("#B8B0CF"));
            track.AppendChild(knob);

            ControlTemplate template = new ControlTemplate(typeof(CheckBox)) { VisualTree = track };
            Trigger on = new Trigger { Property = ToggleButton.IsCheckedProperty, Value = true };
            on.Setters.Add(new Setter(Border.BackgroundProperty, AccentGrad(), "track"));
            on.Setters.Add(new Setter(Border.BorderBrushProperty, B("#FF2E93"), "track"));
            on.Setters.Add(new Setter(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Right, "knob"));
            on.Setters.Add(new Setter(System.Windows.Shapes.Shape.FillProperty, Brushes.White, "knob"));
            template.Triggers.Add(on);

            Style style = new Style(typeof(CheckBox));
            style.Setters.Add(new Setter(Control.TemplateProperty, template));
            style.Setters.Add(new Setter(FrameworkElement.CursorProperty, Cursors.Hand));
            return style;
        }

        /// <summary>
        /// Reruns every registered row sync in the order the rows were built, then updates the
        /// summary once rather than per row.
        /// </summary>
        private void SyncAllControls()
        {
            foreach (Action sync in _syncActions)
            {
                sync();
            }
            UpdateHeroProfileSummary();
        }

        /// <summary>
        /// Four preset cards go into a two-column UniformGrid, which lays them out as a 2x2 grid.
        /// </summary>
        private UIElement BuildPresetsPage()
        {
            StackPanel body;
            ScrollViewer page = MakeSubPage("Performance Presets", "One-click hardware-tuned profiles. All 6 GB defaults keep >=720p base resolution and hold VRAM safely under 4.8 GB.", out body);

            UniformGrid cards = new UniformGrid { Columns = 2 };
            cards.Children.Add(MakePresetCard("6gb_1610_smooth", "RECOMMENDED • 6 GB LAPTOP", "6 GB Laptop 16:10 Smooth (800p Base)", "1920x1200 borderless • Series S • DLSS Quality (1280x800 internal) • Auto Preset E (CNN, zero night RGB halos) • 0.4 RCAS Sharpen • 2x DLSS MFG • 1850 MB Stream / 4800 MB Cap • 1-Level Textures (zero 6 GB spill!) • 8x AF • 85% Crowd/Traffic"));
            cards.Children.Add(MakePresetCard("6gb_max_fps", "HIGHEST NATIVE FPS • 6 GB", "6 GB Max Native FPS (720p+ Base)", "1680x1050 borderless • Series S • DLSS Quality (~1120x700 internal) • Auto Preset E • 2x DLSS MFG • 1800 MB Stream • 1-Level Textures • 80% Draw Distance • 75% Crowd/Traffic • Lighter Shadows & Grass for 24–30+ native FPS in dense city"));
            cards.Children.Add(MakePresetCard("8gb_high", "8–12 GB GPUS", "8–12 GB High Visuals", "1920x1200 / 1080p • Series X console visuals • DLSS Quality • Auto Preset • 2x DLSS MFG • 3200 MB Stream • Full Textures • 256 MB Kept Mips • 100% Crowd & Traffic"));
            cards.Children.Add(MakePresetCard("16gb_ultra", "16+ GB / RTX 4080–5090", "16+ GB Ultra / 1600p–4K", "2560x1600 / 2560x1440 • Series X stock ultra • DLSS Preset K (Transformer) • 2x DLSS MFG • Unlimited Stream Budget • Full Hardware RT Fast Trace"));
            body.Children.Add(cards);

            // This must come after the cards are made, because highlighting only styles entries
            // already in _presetCards. If the stored preset matches no card id, no card is
            // highlighted.
            HighlightPresetCard(_cfg.Preset);
            return page;
        }

        /// <summary>
        /// Builds one clickable card, and registers it under id so highlighting can find it.
        /// </summary>
        private Border MakePresetCard(string id, string tag, string title, string desc)
        {
            Border card = new Border
            {
                Background = B("#D0140F22"),
                BorderBrush = B("#32254C"),
                BorderThickness = new Thickness(1.5),
                CornerRadius = new CornerRadius(15),
                Padding = new Thickness(22, 20, 22, 20),
                Margin = new Thickness(0, 0, 14, 14),
                Cursor = Cursors.Hand
            };

            StackPanel stack = new StackPanel();
            stack.Children.Add(new TextBlock
            {
                Text = tag,
                Foreground = B("#FF4DA6"),
                FontSize = 11,
                FontWeight = FontWeights.Bold,
                Margin = new Thickness(0, 0, 0, 7)
            });
            stack.Children.Add(new TextBlock
            {
                Text = title,
                Foreground = Brushes.White,
                FontSize = 16.5,
                FontWeight = FontWeights.Bold,
                Margin = new Thickness(0, 0, 0, 9)
            });
            stack.Children.Add(new TextBlock
            {
                Text = desc,
                Foreground = B("#B8B0CF"),
                FontSize = 12.5,
                TextWrapping = TextWrapping.Wrap,
                LineHeight = 19
            });
            card.Child = stack;

            card.MouseLeftButtonUp += (s, e) =>
            {
                HardwareInfo hw = HardwareInfo.Current;
                // The screen counts as 16:10 when width divided by height is within 0.05 of 1.6.
                // 1920x1200 gives 1.6 and is true. 1920x1080 gives about 1.78 and is false. A zero
                // width or height skips the division and counts as not 16:10.
                bool is16by10 = hw.ScreenWidth > 0 && hw.ScreenHeight > 0 &&
                                Math.Abs((double)hw.ScreenWidth / hw.ScreenHeight - 1.6) < 0.05;
                // The order matters. The preset is applied and saved first, then SyncAllControls
                // pushes the new values into every row without re-saving, and only then is this
                // card highlighted and the toast shown.
                _cfg.ApplyPreset(id, is16by10);
                _cfg.Save(_configPath);
                SyncAllControls();
                HighlightPresetCard(id);
                Toast("Applied preset: " + title);
            };

            // Indexer assignment replaces any earlier card under the same id, so only the latest
            // card with that id can be highlighted.
            _presetCards[id] = card;
            return card;
        }

        /// <summary>
        /// Restyles every registered card on each call. Only the card whose key equals activeId, by
        /// case-sensitive string comparison, gets the active border, background and glow, and a
        /// null activeId leaves all cards plain.
        /// </summary>
        private void HighlightPresetCard(string activeId)
        {
            foreach (KeyValuePair<string, Border> entry in _presetCards)
            {
                bool active = entry.Key == activeId;
                entry.Value.BorderBrush = active ? B("#FF2E93") : B("#32254C");
                entry.Value.Background = active ? B("#E0231438") : B("#D0140F22");
                // Each active card gets a new glow in the same RGB as its active border. Inactive
                // cards get a null Effect, which removes any glow from an earlier highlight.
                entry.Value.Effect = active
                    ? new DropShadowEffect
                    {
                        Color = Color.FromRgb(255, 46, 147),
                        BlurRadius = 18,
                        ShadowDepth = 0,
                        Opacity = 0.4
                    }
                    : null;
            }
        }
    }
}
