namespace Game.Tests
{
	// Inside the namespace, so Xunit's Assert wins over the game's own global Assert.
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Linq;
	using System.Reflection;
	using System.Runtime.Loader;
	using Xunit;

	/// <summary>
	/// The game as a player starts it: the host's Session builds scene GameMain and takes typed commands. Each Session
	/// runs in its own load of the game, engine and host, as a new start of the program would, over one data folder.
	/// </summary>
	public class StartTests
	{
		[Fact]
		public void NewPlayerWinsLevelOneAndTheNextStartResumesAtLevelTwo()
		{
			string data = Directory.CreateTempSubdirectory().FullName;

			dynamic first = start(data);
			run(first, "tap PlayButton", "frames 300");
			// The intro opens the park; closing it leads to level 1's menu.
			Assert.Contains("[SafariParkMenu]", (string)first.Show());
			run(first, "tap CloseButton", "frames 200");
			Assert.Contains("Level 01", (string)first.Show());
			run(first, "tap PlayButton", "frames 200");
			Assert.Equal("moves 20", movesLine((string)first.Show()));

			// Swaps that match, red ones first, until the goal of twelve red pieces is met.
			string screen = first.Show();
			Assert.Contains("Goal/Text: 12", screen);
			for (int i = 0; i < 20 && !screen.Contains("Goal/Text: \n"); i++)
			{
				int[] swap = findSwap(screen);
				Assert.NotNull(swap);
				run(first, string.Format("swap {0} {1} {2} {3}", swap[0], swap[1], swap[2], swap[3]));
				screen = first.Show();
			}
			run(first, "frames 300");
			screen = first.Show();
			Assert.Contains("[PostgameMenu]", screen);
			Assert.Contains("Stars/Star1: *", screen);

			run(first, "tap NextButton", "frames 300");
			// The day's calendar reward, then the map.
			Assert.Contains("[CalendarMenu]", (string)first.Show());
			run(first, "tap CollectButton", "frames 100", "tap TapButton", "frames 100");
			screen = first.Show();
			Assert.Contains("[StatusBanner]", screen);
			Assert.Contains("map: levels 1-20, playable: 1 2", screen);
			// The park tutorial leads to the first park task: the map's task button, then the task's Upgrade.
			Assert.Contains("[GameIntro-4]", screen);
			run(first, "tap ToggleMapButton", "frames 100", "tap UpgradeButton", "frames 300", "tap CloseButton", "frames 100");
			// The play-button tutorial: the map's Play opens level 2's menu, whose Play starts it.
			Assert.Contains("[GameIntro-PlayButton]", (string)first.Show());
			run(first, "tap PlayButton", "frames 200");
			Assert.Contains("Level 02", (string)first.Show());
			run(first, "tap PlayButton", "frames 200");
			Assert.Equal("moves 22", movesLine((string)first.Show()));
			run(first, "quit");

			// A second start over the same data: the map, with level 2 the one to play.
			dynamic second = start(data);
			run(second, "tap PlayButton", "frames 300");
			screen = second.Show();
			Assert.DoesNotContain("[SafariParkMenu]", screen);
			Assert.Contains("map: levels 1-20, playable: 1 2", screen);
			run(second, "tap PlayButton", "frames 200");
			Assert.Contains("Level 02", (string)second.Show());
			run(second, "quit");
		}

		// The line "Portrait/MovesPanel/MainPanel/Text: N" of the level's HUD, as "moves N".
		internal static string movesLine(string screen)
		{
			string line = screen.Split('\n').FirstOrDefault(l => l.Contains("MovesPanel/MainPanel/Text:"));
			return line == null ? "" : "moves " + line.Substring(line.IndexOf(':') + 1).Trim();
		}

		/// <summary>
		/// A swap of two neighbouring plain pieces that lines up three or more of a colour, from the board as shown:
		/// the first that makes a line of the given colour (red), or else the first that makes any.
		/// </summary>
		internal static int[] findSwap(string screen, char colour = 'R')
		{
			string[] lines = screen.Split('\n');
			int top = Array.FindIndex(lines, l => l.StartsWith("board "));
			var rows = new List<string>();
			// Rows read "  6  G  O ...", top row first; the column numbers under them start with spaces.
			for (int i = top + 1; i < lines.Length && lines[i].Length > 4 && char.IsDigit(lines[i][2]); i++)
				rows.Add(lines[i]);
			int height = rows.Count, width = (rows[0].Length - 4) / 3;
			// rows[0] is the top row; a cell is its colour letter when it holds a plain piece.
			char cell(int x, int y) => x < 0 || y < 0 || x >= width || y >= height || rows[height - 1 - y][5 + 3 * x + 1] != ' ' ? '.' : rows[height - 1 - y][5 + 3 * x];
			int[] any = null;
			for (int x = 0; x < width; x++)
			{
				for (int y = 0; y < height; y++)
				{
					foreach (var (dx, dy) in new[] { (1, 0), (0, 1) })
					{
						int x2 = x + dx, y2 = y + dy;
						char a = cell(x, y), b = cell(x2, y2);
						if (a == '.' || b == '.' || a == b) continue;
						char after(int px, int py) => px == x && py == y ? b : px == x2 && py == y2 ? a : cell(px, py);
						int line(int px, int py, int sx, int sy)
						{
							int n = 1;
							for (int k = 1; after(px + sx * k, py + sy * k) == after(px, py); k++) n++;
							for (int k = 1; after(px - sx * k, py - sy * k) == after(px, py); k++) n++;
							return n;
						}
						bool lineAt(int px, int py) => line(px, py, 1, 0) >= 3 || line(px, py, 0, 1) >= 3;
						bool redLine = (b == colour && lineAt(x, y)) || (a == colour && lineAt(x2, y2));
						if (redLine) return new[] { x, y, x2, y2 };
						if (any == null && (lineAt(x, y) || lineAt(x2, y2))) any = new[] { x, y, x2, y2 };
					}
				}
			}
			return any;
		}

		internal static void run(dynamic session, params string[] commands)
		{
			foreach (string command in commands)
				session.Execute(command);
		}

		/// <summary>
		/// A Session in a new load of the host, the game and the engine, with the engine's data folder pointed at data.
		/// </summary>
		internal static dynamic start(string data)
		{
			var context = new SessionContext();
			Assembly engine = context.LoadFromAssemblyName(new AssemblyName("Stubs"));
			engine.GetType("UnityEngine.Application").GetProperty("persistentDataPath").SetValue(null, data);
			Assembly host = context.LoadFromAssemblyName(new AssemblyName("Host"));
			dynamic session = Activator.CreateInstance(host.GetType("Host.Session"), TextWriter.Null);
			session.Start();
			return session;
		}

		// Loads the program's own assemblies afresh from the test's folder; the runtime's are shared.
		private class SessionContext : AssemblyLoadContext
		{
			private static readonly string[] Own = { "Host", "Game", "Stubs", "LitJson" };

			public SessionContext() : base(true)
			{
			}

			protected override Assembly Load(AssemblyName name)
			{
				string path = Path.Combine(AppContext.BaseDirectory, name.Name + ".dll");
				return Array.IndexOf(Own, name.Name) >= 0 && File.Exists(path) ? LoadFromAssemblyPath(path) : null;
			}
		}
	}
}
