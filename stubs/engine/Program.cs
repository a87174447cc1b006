/*
 * STAND-IN for the engine, the outside runtime and renderer that the launcher runs from its engine
 * folder as shadder-engine.exe. The real one can't be had, so this small console program answers
 * the three verbs that the launcher calls, doing plain work of its own and rendering nothing:
 *   prepare-shaders "<game exe>" [--prepare-mode balanced]
 *       indexes every file under LARP_GAME_DIR as a shader: its relative path and a SHA-256 of its
 *       bytes go into shader-index.tsv in LARP_CACHE_DIR, with "PROGRESS i/n" after each; balanced
 *       mode re-reads each file against the index in a second pass, printing "pipeline i/n".
 *   play "<game exe>" [game arguments]
 *       starts the game from its folder with those arguments, writes a start and an exit line to
 *       LARP_LOG_FILE, waits, and exits with the game's exit code. It measures no frames, so the
 *       log holds no frame-rate, pacing or card-memory line.
 *   nv-shader-heap <MB>
 *       stands in for the NVIDIA driver profile: writes the size to nv-shader-heap.txt beside
 *       this program and prints it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.Cryptography;

namespace ShadderV10.EngineStub
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string verb = args.Length > 0 ? args[0] : "";
            try
            {
                if (verb == "prepare-shaders" && args.Length >= 2) return PrepareShaders(args.Skip(2).Contains("balanced"));
                if (verb == "play" && args.Length >= 2) return Play(args[1], args.Skip(2).ToArray());
                if (verb == "nv-shader-heap" && args.Length >= 2) return SetShaderHeap(args[1]);
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine("error: " + ex.Message);
                return 1;
            }
            Console.Error.WriteLine("usage: shadder-engine prepare-shaders \"<game exe>\" [--prepare-mode balanced]");
            Console.Error.WriteLine("       shadder-engine play \"<game exe>\" [game arguments]");
            Console.Error.WriteLine("       shadder-engine nv-shader-heap <MB>");
            return 2;
        }

        private static int PrepareShaders(bool balanced)
        {
            string gameDir = Environment.GetEnvironmentVariable("LARP_GAME_DIR");
            if (string.IsNullOrEmpty(gameDir) || !Directory.Exists(gameDir))
            {
                Console.Error.WriteLine("error: game folder not found: " + gameDir);
                return 1;
            }
            string cacheDir = Environment.GetEnvironmentVariable("LARP_CACHE_DIR");
            if (string.IsNullOrEmpty(cacheDir)) cacheDir = Path.Combine(gameDir, "cache");
            Directory.CreateDirectory(cacheDir);

            string[] files = Directory.GetFiles(gameDir, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal).ToArray();
            var index = new List<KeyValuePair<string, string>>();
            for (int i = 0; i < files.Length; i++)
            {
                index.Add(new KeyValuePair<string, string>(files[i].Substring(gameDir.Length).TrimStart('\\', '/'), Hash(files[i])));
                Console.WriteLine("PROGRESS " + (i + 1) + "/" + files.Length);
            }
            string indexPath = Path.Combine(cacheDir, "shader-index.tsv");
            File.WriteAllLines(indexPath, index.Select(e => e.Key + "\t" + e.Value));

            if (balanced)
            {
                int stale = 0;
                for (int i = 0; i < index.Count; i++)
                {
                    if (Hash(Path.Combine(gameDir, index[i].Key)) != index[i].Value) stale++;
                    Console.WriteLine("pipeline " + (i + 1) + "/" + index.Count);
                }
                if (stale > 0)
                {
                    Console.Error.WriteLine("error: " + stale + " shader(s) changed while preparing");
                    return 1;
                }
            }
            Console.WriteLine("shader cache saved: " + index.Count + " entries in " + indexPath);
            return 0;
        }

        private static string Hash(string path)
        {
            using (var sha = SHA256.Create())
            using (var stream = File.OpenRead(path))
                return BitConverter.ToString(sha.ComputeHash(stream)).Replace("-", "").ToLowerInvariant();
        }

        private static int Play(string gameExe, string[] gameArgs)
        {
            string logPath = Environment.GetEnvironmentVariable("LARP_LOG_FILE");
            var psi = new ProcessStartInfo
            {
                FileName = gameExe,
                Arguments = string.Join(" ", gameArgs.Select(a => a.Contains(" ") ? "\"" + a + "\"" : a)),
                WorkingDirectory = Path.GetDirectoryName(Path.GetFullPath(gameExe)),
                UseShellExecute = false
            };
            using (Process game = Process.Start(psi))
            {
                Log(logPath, "play: started " + gameExe + " " + psi.Arguments + " (pid " + game.Id + ")");
                game.WaitForExit();
                Log(logPath, "play: game exited with code " + game.ExitCode);
                return game.ExitCode;
            }
        }

        private static void Log(string logPath, string line)
        {
            string stamped = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + line;
            Console.WriteLine(stamped);
            if (!string.IsNullOrEmpty(logPath)) File.AppendAllText(logPath, stamped + Environment.NewLine);
        }

        private static int SetShaderHeap(string sizeMb)
        {
            int mb;
            if (!int.TryParse(sizeMb, out mb) || mb <= 0)
            {
                Console.Error.WriteLine("error: not a size in MB: " + sizeMb);
                return 1;
            }
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "nv-shader-heap.txt");
            File.WriteAllText(path, mb + Environment.NewLine);
            Console.WriteLine("shader heap set to " + mb + " MB in " + path);
            return 0;
        }
    }
}
