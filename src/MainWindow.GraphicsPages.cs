/*
 * Builds three settings pages for the dashboard. Each page is a scrolling sub-page that holds
 * titled cards of dropdown and toggle rows. Every builder runs the same way: MakeSubPage returns
 * the outer element and hands back an inner StackPanel; each MakeCard call adds a card to that
 * panel and hands back the card's own StackPanel; each MakeComboRow or MakeToggleRow call then
 * appends one row to the card. Each row gets a getter and a setter lambda over one member of _cfg,
 * so all three pages read and write the same configuration object.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Controls;

namespace ShadderV10 {
public sealed partial class MainWindow : Window {

    // ── Page builders ───────────────────────────────────────────────

    UIElement BuildDisplayPage() {
        // p starts unassigned and is filled through MakeSubPage's out parameter. Every card on
        // this page goes into p, but the method returns scroll instead.
        StackPanel p;
        var scroll = MakeSubPage("Display, Upscaling & Frame Generation",
            "Configure native 16:10/16:9 output, DLSS / Intel XeSS 3.0.2 / AMD FSR upscaling, and DLSS MFG / XeSS FG / FSR FG.", out p);

        // Each card's inner panel arrives through one of these out variables, so a card's rows can
        // only be added after its MakeCard call has assigned it.
        StackPanel display, upscale, fg;

        // Cards stack in the order they are added to p, so this card sits at the top of the page.
        p.Children.Add(MakeCard("DISPLAY & OUTPUT", out display));
        // The lambdas read and write this._cfg whenever they run, rather than copying a value now.
        // A row therefore always works on whatever object _cfg refers to at that moment.
        display.Children.Add(MakeComboRow("Console Profile",
            "Series S saves ~1.2 GB VRAM and boosts native FPS on 6–8 GB GPUs; Series X unlocks full console fidelity.",
            new[] { "series-s", "series-x" }, () => _cfg.ConsoleProfile, v => _cfg.ConsoleProfile = v));
        // The hint is a fixed literal. Its 1280x800 figure is 1920x1200 at the Quality mode's 67%
        // (1920 × 0.667 ≈ 1280, 1200 × 0.667 ≈ 800). Nothing here recomputes the hint when another
        // resolution is picked.
        display.Children.Add(MakeComboRow("Output Resolution",
            "1920x1200 Quality renders at 1280x800 internal (>=720p base). 1680x1050 Quality renders at 1120x700.",
            new[] { "1920x1200", "1680x1050", "1280x800", "1920x1080", "2560x1600", "2560x1440", "3440x1440", "3840x2160", "3840x2400", "default" },
            () => _cfg.Resolution, v => _cfg.Resolution = v));
        display.Children.Add(MakeComboRow("Window Mode",
            "Borderless fills the monitor with Direct Flip & instant Alt+Tab (Alt+Enter toggles live).",
            new[] { "borderless", "windowed" }, () => _cfg.DisplayMode, v => _cfg.DisplayMode = v));
        // Toggle rows take no option list, only the getter and setter pair. This row and the
        // non-16:9 entries in Output Resolution are separate members, and no code here links them.
        display.Children.Add(MakeToggleRow("16:10 / Ultrawide Aspect Patches",
            "Enables full-screen non-16:9 camera & UI scaling (required for 1920x1200, 1680x1050, 2560x1600, 3440x1440).",
            () => _cfg.UltrawidePatches, v => _cfg.UltrawidePatches = v));
        display.Children.Add(MakeComboRow("Native FPS Cap",
            "Target frame rate for the game simulation (60 recommended; 30/40 for console-locked pacing).",
            new[] { "60", "40", "30", "20" }, () => _cfg.FrameRate, v => _cfg.FrameRate = v));
        display.Children.Add(MakeToggleRow("Tear-Free Borderless",
            "Eliminates screen tearing in borderless fullscreen without adding full VSync latency.",
            () => _cfg.NoTearing, v => _cfg.NoTearing = v));
        // VSync and NoTearing are independent members with their own rows. The advice to keep this
        // one off exists only in the hint text and is not enforced here.
        display.Children.Add(MakeToggleRow("Hardware VSync",
            "Locks presentation to monitor refresh rate (keep OFF if using Tear-Free or VRR/G-Sync).",
            () => _cfg.VSync, v => _cfg.VSync = v));
        display.Children.Add(MakeComboRow("HDR10 Output",
            "Requires Windows HDR enabled on your monitor; falls back cleanly to SDR otherwise.",
            new[] { "off", "on" }, () => _cfg.Hdr, v => _cfg.Hdr = v));

        // The upscaling card follows the display card and reuses the same row helpers.
        p.Children.Add(MakeCard("SUPER RESOLUTION UPSCALING", out upscale));
        upscale.Children.Add(MakeComboRow("Upscaler Backend",
            "DLSS (NVIDIA), Intel XeSS 3.0.2 (any GPU, great stability), AMD FSR 3.1/4, or Game Default (off).",
            new[] { "dlss", "xess", "fsr", "off" }, () => _cfg.Upscaler, v => _cfg.Upscaler = v));
        // The list runs from native to ultra performance. The 67% and 58% in the hint are text
        // only, and no scale factor is computed on this page.
        upscale.Children.Add(MakeComboRow("Upscaler Quality Mode",
            "Quality (67%, 1280x800 on 1920x1200) or Balanced (58%) keeps internal base crisp >=720p.",
            new[] { "native", "ultra quality", "quality", "balanced", "performance", "ultra performance" },
            () => _cfg.UpscalerMode, v => _cfg.UpscalerMode = v));
        upscale.Children.Add(MakeComboRow("DLSS Model Preset",
            "auto = CNN Preset E on RTX 20/30 (+2–3 ms GPU FPS & zero night RGB outlines), Transformer K on RTX 40/50.",
            new[] { "auto", "E", "K", "M", "J" }, () => _cfg.DlssPreset, v => _cfg.DlssPreset = v));
        upscale.Children.Add(MakeComboRow("DLSS-INT8 SM86 Runtime",
            "Natively unlocks 2x/3x/4x DLSS MFG on RTX 30 series with zero overlay popup (auto-int8 recommended).",
            new[] { "auto-int8", "auto-perf", "m-int8", "l-int8", "off" }, () => _cfg.DlssInt8, v => _cfg.DlssInt8 = v));
        // The steps run 0.1 to 0.9 and then "1", not "1.0". The first entry is the word "off", so
        // any code that parses this value as a number must handle that word.
        upscale.Children.Add(MakeComboRow("Upscaler Sharpening",
            "0.4 recommended with DLSS Preset E for crisp detail without haloing.",
            new[] { "off", "0.1", "0.2", "0.3", "0.4", "0.5", "0.6", "0.7", "0.8", "0.9", "1" },
            () => _cfg.Sharpening, v => _cfg.Sharpening = v));
        upscale.Children.Add(MakeComboRow("DLSS Sharpener Filter",
            "AMD RCAS (anti-ringing + denoise) or AMD CAS (micro-contrast).",
            new[] { "rcas", "cas" }, () => _cfg.Sharpener, v => _cfg.Sharpener = v));
        upscale.Children.Add(MakeComboRow("DLSS Ray Reconstruction",
            "Denoises RT reflections/shadows via nvngx_dlssd.dll (~300 MB extra VRAM; best on 8+ GB GPUs).",
            new[] { "off", "on" }, () => _cfg.RayReconstruction, v => _cfg.RayReconstruction = v));

        p.Children.Add(MakeCard("FRAME GENERATION & LOW LATENCY", out fg));
        // The backend and the multiplier below are separate members, so off can be picked in one
        // while a multiplier is picked in the other. This page makes no check between them.
        fg.Children.Add(MakeComboRow("Frame Generator Backend",
            "dlss = NVIDIA DLSS MFG (2x/3x/4x on RTX 30 via DLSS-INT8); xess = Intel XeSS 3.0.2 FG + XeLL (2x on NVIDIA/AMD, up to 4x on Arc; set here or click Restart in F10); fsr = AMD FSR FG (2x).",
            new[] { "dlss", "xess", "fsr", "off" }, () => _cfg.FrameGenerator, v => _cfg.FrameGenerator = v));
        fg.Children.Add(MakeComboRow("Frame Generation Multiplier",
            "2x gives cleanest image & lowest latency; 3x/4x enables Multi-Frame Gen with DLSS MFG.",
            new[] { "off", "2x", "3x", "4x" }, () => _cfg.FrameGeneration, v => _cfg.FrameGeneration = v));
        // FgFpsCap is a different member from FrameRate, with a different list: 36, 48 and 72
        // appear only here.
        fg.Children.Add(MakeComboRow("Frame Gen Output FPS Cap",
            "Optional cap on presented FG output (e.g. 40 or 48) for steady pacing & lower input lag.",
            new[] { "off", "30", "36", "40", "48", "60", "72" }, () => _cfg.FgFpsCap, v => _cfg.FgFpsCap = v));
        fg.Children.Add(MakeComboRow("NVIDIA Reflex",
            "boost holds highest GPU clocks and slashes input latency with Frame Gen.",
            new[] { "boost", "on", "off" }, () => _cfg.Reflex, v => _cfg.Reflex = v));
        fg.Children.Add(MakeComboRow("Reflex 2 Frame Warp (Experimental)",
            "Reprojects HUDless 3D frame to latest aim before display (best in 1st-person without FG).",
            new[] { "off", "on" }, () => _cfg.FrameWarp, v => _cfg.FrameWarp = v));

        // Unlike the earlier cards, hud is declared inline with out var. Its scope is still the
        // rest of the method body, like the other panel variables.
        p.Children.Add(MakeCard("CAMERA & IN-GAME HUD", out var hud));
        hud.Children.Add(MakeComboRow("First-Person View at Start",
            "Also toggleable anytime live in-game with F7 or F10 -> Picture.",
            new[] { "off", "on" }, () => _cfg.FirstPerson, v => _cfg.FirstPerson = v));
        // "game" is the only non-numeric entry. The others are whole degrees from 75 to 120.
        hud.Children.Add(MakeComboRow("First-Person FOV",
            "Horizontal FOV in degrees when First-Person View is active ('game' uses stock FOV).",
            new[] { "game", "75", "80", "85", "90", "95", "100", "105", "110", "120" },
            () => _cfg.FirstPersonFov, v => _cfg.FirstPersonFov = v));
        hud.Children.Add(MakeToggleRow("Show F9 Performance HUD at Launch",
            "F9 cycles SHADDER v10 HUD: Off -> Compact -> Expanded -> Off.",
            () => _cfg.PerfOverlayOnStart, v => _cfg.PerfOverlayOnStart = v));
        // The scale values keep their % sign in the strings, running from 75% to 200%.
        hud.Children.Add(MakeComboRow("F9 / F10 Overlay Scale",
            "Adjusts in-game HUD size.",
            new[] { "75%", "100%", "125%", "150%", "200%" }, () => _cfg.PanelScale, v => _cfg.PanelScale = v));
        hud.Children.Add(MakeToggleRow("Hide Top Pipeline Compilation Banner",
            "Hides the top magenta pipeline bar during shader compilation.",
            () => _cfg.HidePipelineBanner, v => _cfg.HidePipelineBanner = v));

        // Returns the element from MakeSubPage rather than p, which received all the cards above.
        return scroll;
    }

    /// <summary>
    /// Builds the texture, VRAM and ray-tracing page with the same sub-page, card and row sequence
    /// as the display page. Each call creates new elements, so a second call yields another tree
    /// bound to the same _cfg members.
    /// </summary>
    UIElement BuildTexturesPage() {
        StackPanel p;
        var scroll = MakeSubPage("Textures, VRAM & Ray-Tracing Memory",
            "Balanced 6 GB streaming prevents shared-RAM PCIe thrashing and keeps textures consistently sharp.", out p);

        StackPanel vram, rt;

        p.Children.Add(MakeCard("STREAMING & VRAM BUDGETS", out vram));
        // The hint sizes this against 6 GB cards. The 1850 MB stream budget sits below the 4800 MB
        // card cap in the next row, but nothing here checks that one stays under the other.
        vram.Children.Add(MakeComboRow("Stream Budget (MB)",
            "1850 MB keeps 6 GB GPUs safely inside local VRAM without triggering emergency level-2 blur.",
            new[] { "1850", "1800", "2000", "2200", "2600", "3200", "4000", "default" },
            () => _cfg.StreamBudgetMb, v => _cfg.StreamBudgetMb = v));
        // The 200 MB headroom in the hint is 5000 − 4800, counting the 5.0 GB ceiling as 5000 MB.
        // As in Stream Budget, "default" is the last entry.
        vram.Children.Add(MakeComboRow("Card Budget Cap (MB)",
            "4800 MB gives 200 MB headroom below Windows DXGI's 5.0 GB ceiling to stop PCIe stutters.",
            new[] { "4800", "4700", "5000", "5200", "default" },
            () => _cfg.CardBudgetMb, v => _cfg.CardBudgetMb = v));
        vram.Children.Add(MakeComboRow("Texture Detail",
            "1 level down saves ~600 MB VRAM on 6 GB cards — prevents overflow to blurry emergency level-2!",
            new[] { "full", "1 level down", "2 levels down" }, () => _cfg.TextureDetail, v => _cfg.TextureDetail = v));
        vram.Children.Add(MakeComboRow("Kept Mips Cache (MB)",
            "Caps retained unreferenced mip levels in VRAM (128 MB recommended on 6 GB cards).",
            new[] { "128", "256", "512", "default" }, () => _cfg.KeptMipsMb, v => _cfg.KeptMipsMb = v));
        vram.Children.Add(MakeComboRow("Streamed Arena Keep (MB)",
            "Keeps committed staging pages warm in RAM to avoid VirtualAlloc hitches while driving.",
            new[] { "256", "128", "64", "0" }, () => _cfg.ArenaKeepMb, v => _cfg.ArenaKeepMb = v));
        // The entries are listed 8, 16, 4, 1 rather than sorted, and this array is the only order
        // that is passed in.
        vram.Children.Add(MakeComboRow("Anisotropic Filtering Floor",
            "8x keeps roads crisp while avoiding sub-pixel asphalt shimmering dots at 700–800p internal.",
            new[] { "8", "16", "4", "1" }, () => _cfg.Anisotropy, v => _cfg.Anisotropy = v));
        // Every numeric bias carries one decimal place, and "auto" is the only non-numeric entry.
        vram.Children.Add(MakeComboRow("Texture Mip Bias",
            "auto matches active upscaler scale; negative values sharpen further.",
            new[] { "auto", "-1.0", "-0.5", "0.0", "0.5" }, () => _cfg.MipBias, v => _cfg.MipBias = v));
        // Here "default" is listed first, whereas the two budget rows above list it last.
        vram.Children.Add(MakeComboRow("DirectStorage RAM Cache (GB)",
            "Caps DirectStorage decompression cache in system RAM (leave default for 16 GB RAM).",
            new[] { "default", "1", "2", "4" }, () => _cfg.DStorageCacheGb, v => _cfg.DStorageCacheGb = v));

        // The ray-tracing card holds three rows and comes after the streaming card on the page.
        p.Children.Add(MakeCard("ADAPTIVE RAY-TRACING VRAM OPTIMIZER", out rt));
        rt.Children.Add(MakeComboRow("RT Minimize Memory Flag",
            "Compacts BLAS acceleration structures by ~20–30% on <9 GB cards.",
            new[] { "on", "auto", "off" }, () => _cfg.RtMinimizeMemory, v => _cfg.RtMinimizeMemory = v));
        // Unlike the streaming budgets, this list has no "default" entry, only four sizes from 192
        // to 512 MB.
        rt.Children.Add(MakeComboRow("RT Positions Pool (MB)",
            "Sparse RT vertex pool (256 MB recommended for 6 GB cards; 512 MB for 12+ GB).",
            new[] { "256", "192", "384", "512" }, () => _cfg.RtPositionsMb, v => _cfg.RtPositionsMb = v));
        rt.Children.Add(MakeComboRow("RT Fast Trace Mode",
            "off saves VRAM on 6–8 GB cards; all prioritizes trace speed on 12+ GB cards.",
            new[] { "off", "auto", "all" }, () => _cfg.RtFastTrace, v => _cfg.RtFastTrace = v));

        return scroll;
    }

    /// <summary>
    /// Builds the lighting, world-density, fixes and post-processing page with the same
    /// MakeSubPage, MakeCard and row sequence as the other two builders.
    /// </summary>
    UIElement BuildLightingPage() {
        StackPanel p;
        var scroll = MakeSubPage("Lighting, Visuals & Stability Fixes",
            "Fine-tune world density, shadows, screen effects, and SHADDER v10's visual bug fixes.", out p);

        StackPanel world, fixes, post;

        // World density rows come first, followed by the visual fixes card and then the
        // post-processing card.
        p.Children.Add(MakeCard("WORLD DETAIL & DENSITY", out world));
        world.Children.Add(MakeComboRow("Lighting & Shadow Profile",
            "balanced_console keeps rich lighting while trimming expensive RT local shadows & grass; max_fps pushes highest native FPS.",
            new[] { "balanced_console", "max_fps", "stock" }, () => _cfg.VisualProfile, v => _cfg.VisualProfile = v));
        // The percentages keep their % sign. 125% is the only value above 100% and is listed last,
        // after 50%.
        world.Children.Add(MakeComboRow("Draw Distance Scale",
            "Scales object & grass LOD distance live to cut CPU draw calls in dense city zones.",
            new[] { "100%", "90%", "80%", "70%", "60%", "50%", "125%" }, () => _cfg.DrawScale, v => _cfg.DrawScale = v));
        // The crowd and traffic rows share the same six-entry list but bind to separate members,
        // so each can be set on its own.
        world.Children.Add(MakeComboRow("Pedestrian Crowd Density",
            "Scales ambient pedestrian spawns live (85% or 75% boosts dense city 1% lows).",
            new[] { "100%", "85%", "75%", "65%", "50%", "125%" }, () => _cfg.CrowdDensity, v => _cfg.CrowdDensity = v));
        world.Children.Add(MakeComboRow("Vehicle Traffic Density",
            "Scales road & parked vehicle spawns live.",
            new[] { "100%", "85%", "75%", "65%", "50%", "125%" }, () => _cfg.TrafficDensity, v => _cfg.TrafficDensity = v));

        // All three fixes are toggle rows, each bound to its own member of _cfg.
        p.Children.Add(MakeCard("SHADDER v10 VISUAL FIXES", out fixes));
        fixes.Children.Add(MakeToggleRow("Unfused FMA Shadow Fix (NVIDIA 16x16 Blocks)",
            "Splits fused v_fma_f32 in DXIL to eliminate 16x16 dark shadow squares & X-crosses on NVIDIA GPUs.",
            () => _cfg.FmaSplit, v => _cfg.FmaSplit = v));
        fixes.Children.Add(MakeToggleRow("Backlit Hair Glow Fix (Low RT Shadows)",
            "Prevents hair from glowing against sunlight when rt_local_shadows is set to low.",
            () => _cfg.HairTileShadows, v => _cfg.HairTileShadows = v));
        fixes.Children.Add(MakeToggleRow("Dynamic Weather & Cloud Fix",
            "Fixes stuck or broken dynamic weather transitions.",
            () => _cfg.WeatherFix, v => _cfg.WeatherFix = v));

        p.Children.Add(MakeCard("POST-PROCESSING & LANGUAGE", out post));
        post.Children.Add(MakeComboRow("Motion Blur",
            "off recommended for sharper driving & cleaner Frame Generation.",
            new[] { "off", "on" }, () => _cfg.MotionBlur, v => _cfg.MotionBlur = v));
        // This row and the vignette, edge and haze rows list "on" before "off", the reverse of
        // Motion Blur above.
        post.Children.Add(MakeComboRow("Depth of Field",
            "Screen-space cinematic blur.",
            new[] { "on", "off" }, () => _cfg.DepthOfField, v => _cfg.DepthOfField = v));
        post.Children.Add(MakeComboRow("Vignette",
            "Darkens screen corners.",
            new[] { "on", "off" }, () => _cfg.Vignette, v => _cfg.Vignette = v));
        post.Children.Add(MakeComboRow("Aim & Speed Vignette",
            "Darker vignette while aiming or driving fast.",
            new[] { "on", "off" }, () => _cfg.AimVignette, v => _cfg.AimVignette = v));
        post.Children.Add(MakeComboRow("Dark Screen Edges",
            "Edge gradient in final composite.",
            new[] { "on", "off" }, () => _cfg.DarkEdges, v => _cfg.DarkEdges = v));
        post.Children.Add(MakeComboRow("Heat Haze Shimmer",
            "Atmospheric heat shimmer distortion.",
            new[] { "on", "off" }, () => _cfg.HeatHaze, v => _cfg.HeatHaze = v));
        // Each entry except "auto" is a language-region tag such as en-US or es-MX. Spanish and
        // Chinese each appear twice, with different regions.
        post.Children.Add(MakeComboRow("Game Language",
            "Overrides in-game language (auto follows Windows).",
            new[] { "auto", "en-US", "fr-FR", "de-DE", "es-ES", "es-MX", "pt-BR", "it-IT", "ru-RU", "pl-PL", "ko-KR", "zh-CN", "zh-TW" },
            () => _cfg.GameLanguage, v => _cfg.GameLanguage = v));

        // Returns the MakeSubPage element holding all three cards to the caller.
        return scroll;
    }
}

} // namespace
