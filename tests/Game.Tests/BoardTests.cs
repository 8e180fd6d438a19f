namespace Game.Tests
{
	// Inside the namespace, so Xunit's Assert wins over the game's own global Assert.
	using System;
	using System.Reflection;
	using UnityEngine;
	using Xunit;

	/// <summary>
	/// A shipped level played as the game plays it: the level file read into a LevelDefinition,
	/// its board joined to an InGameModel, swaps made on the board and frames run until it settles.
	/// The game's types are reached by name, so the tests build before the board does.
	/// </summary>
	public class BoardTests
	{
		private static readonly string[] Palette = { "RED", "GREEN", "ORANGE", "PURPLE", "YELLOW" };

		[Fact]
		public void LevelLoadsFromItsFile()
		{
			dynamic game = startLevel(1, 20, 12);
			dynamic board = game.MyBoardModel;

			Assert.Equal(7, (int)board.TileWidth);
			Assert.Equal(7, (int)board.TileHeight);
			Assert.True(isValue((object)game.MyLevelDefinition.Goals[0].Color, "RED"));
			Assert.Equal(12, (int)game.GoalTrackers[0].MyGoal.Value);
			Assert.Equal(20, (int)game.MyMovesModel.MovesLeft);
			Assert.Equal("order", (string)game.MyLevelDefinition.GetLevelType());
			// The "any" pieces were given colours that make no match.
			for (int x = 0; x < 7; x++)
			{
				for (int y = 0; y < 7; y++)
				{
					Assert.False(isValue((object)board.GetSwappableBlock(x, y).Color, "NONE"));
				}
			}
			Assert.False((bool)board.MatchExists());
		}

		[Fact]
		public void ValidSwapMatchesBreaksRefillsAndMovesTheGoal()
		{
			dynamic game = startLevel(1, 20, 12);
			dynamic board = game.MyBoardModel;
			// Row 0 reads R R O ..., and (2,1) is red: swapping it down makes three reds.
			setColor(board, 1, 0, "RED");
			setColor(board, 2, 1, "RED");

			Assert.True((bool)board.Swap(2, 0, 2, 1));
			Assert.True(EngineHost.RunUntil(() => isValue((object)board.MyState, "AWAITING_MOVE"), 600));

			Assert.True((int)game.GoalTrackers[0].Progress >= 3);
			Assert.Equal(19, (int)game.MyMovesModel.MovesLeft);
			// Everything fell and the spawners filled the board again.
			for (int x = 0; x < 7; x++)
			{
				for (int y = 0; y < 7; y++)
				{
					Assert.NotNull((object)board.GetSwappableBlock(x, y));
				}
			}
		}

		[Fact]
		public void InvalidSwapIsRefusedAndSwapsBack()
		{
			dynamic game = startLevel(1, 20, 12);
			dynamic board = game.MyBoardModel;
			object left = board.GetSwappableBlock(5, 5);
			object right = board.GetSwappableBlock(6, 5);

			Assert.False((bool)board.Swap(5, 5, 6, 5));
			Assert.True(EngineHost.RunUntil(() => isValue((object)board.MyState, "AWAITING_MOVE"), 100));

			Assert.Same(left, (object)board.GetSwappableBlock(5, 5));
			Assert.Same(right, (object)board.GetSwappableBlock(6, 5));
			Assert.Equal(20, (int)game.MyMovesModel.MovesLeft);
		}

		[Fact]
		public void SpecialMatchMakesItsSpecialBlock()
		{
			dynamic game = startLevel(1, 20, 12);
			dynamic board = game.MyBoardModel;
			// Row 0 reads R R O R, and (2,1) is red: swapping it down makes four in a row, and the
			// row breaker appears where the moved piece landed.
			setColor(board, 1, 0, "RED");
			setColor(board, 3, 0, "RED");
			setColor(board, 2, 1, "RED");

			Assert.True((bool)board.Swap(2, 0, 2, 1));
			Assert.True(EngineHost.RunUntil(() => isValue((object)board.GetSwappableBlock(2, 0).Type, "ROW_BREAKER"), 60));

			Assert.True(isValue((object)board.GetSwappableBlock(2, 0).Color, "RED"));
		}

		[Fact]
		public void RunningOutOfMovesLosesTheLevel()
		{
			dynamic game = startLevel(1, 1, 40);
			dynamic board = game.MyBoardModel;
			setColor(board, 1, 0, "RED");
			setColor(board, 2, 1, "RED");

			Assert.True((bool)board.Swap(2, 0, 2, 1));
			Assert.True(EngineHost.RunUntil(() => isValue((object)board.TopState, "GAMEOVER"), 600));

			Assert.Equal(0, (int)game.MyMovesModel.MovesLeft);
			Assert.False((bool)game.AreAllGoalsComplete());
		}

		[Fact]
		public void MeetingTheGoalsWinsTheLevel()
		{
			dynamic game = startLevel(1, 20, 3);
			dynamic board = game.MyBoardModel;
			setColor(board, 1, 0, "RED");
			setColor(board, 2, 1, "RED");

			Assert.True((bool)board.Swap(2, 0, 2, 1));
			Assert.True(EngineHost.RunUntil(() => isValue((object)board.TopState, "GAMEOVER"), 600));

			Assert.Equal(19, (int)game.MyMovesModel.MovesLeft);
			Assert.True((bool)game.AreAllGoalsComplete());
		}

		/// <summary>
		/// Reads the level file, joins its board to a new InGameModel and lets the board settle,
		/// with the pieces recoloured to a pattern that has no match: (x + 2y) mod 5 over five
		/// colours, so row 0 reads R G O P Y R G and row 1 O P Y R G O P.
		/// </summary>
		private static dynamic startLevel(int number, int moves, int goal)
		{
			EngineHost.Reset();
			addPieces();
			string name = (string)call("LevelConfig", "GetLevelName", number);
			dynamic selection = Activator.CreateInstance(gameType("ResourceLevel"), name, false);
			dynamic level = call("JsonLoadingUtil", "LoadLevelFromJson", (string)selection.GetJson());
			level.Moves = moves;
			level.Goals[0].Value = goal;

			dynamic game = Activator.CreateInstance(gameType("InGameModel"));
			game.InitFromBoardModel(level.BoardModel, level);
			dynamic board = game.MyBoardModel;
			for (int x = 0; x < (int)board.TileWidth; x++)
			{
				for (int y = 0; y < (int)board.TileHeight; y++)
				{
					setColor(board, x, y, Palette[(x + 2 * y) % Palette.Length]);
				}
			}
			board.StartBoard();
			Assert.True(EngineHost.RunUntil(() => isValue((object)board.MyState, "AWAITING_MOVE"), 300));
			// One more frame, so the swapped pieces are the ones moved last.
			EngineHost.RunFrames(1);
			return game;
		}

		/// <summary>
		/// The pieces the level and its matches are made of, as the board root's resource manager
		/// holds them: a view per piece name with its model.
		/// </summary>
		private static void addPieces()
		{
			dynamic resources = new GameObject("GameResourceManager").AddComponent(gameType("GameResourceManager"));
			addPiece(resources, "any", block("NONE", "MATCH"));
			addPiece(resources, "rainbow", block("NONE", "RAINBOW"));
			foreach (string color in Palette)
			{
				string name = color.ToLower();
				addPiece(resources, name, block(color, "MATCH"));
				addPiece(resources, name + "_row_breaker", powerUp("RowBreakerModel", color));
				addPiece(resources, name + "_column_breaker", powerUp("ColumnBreakerModel", color));
				addPiece(resources, name + "_bomb_breaker", powerUp("BombBreakerModel", color));
				addPiece(resources, name + "_x_breaker", powerUp("XBreakerModel", color));
				addPiece(resources, name + "_rocket", powerUp("RocketBreakerModel", color));
			}
		}

		private static void addPiece(dynamic resources, string name, object model)
		{
			dynamic view = new GameObject(name).AddComponent(gameType("BlockView"));
			view.Model = (dynamic)model;
			resources.BlockTable[name] = view;
		}

		private static object block(string color, string type)
		{
			return Activator.CreateInstance(gameType("BlockModel"), value("BlockColors", color), value("BlockTypes", type));
		}

		private static object powerUp(string model, string color)
		{
			dynamic powerUp = Activator.CreateInstance(gameType(model));
			powerUp.Color = (dynamic)value("BlockColors", color);
			return powerUp;
		}

		private static void setColor(dynamic board, int x, int y, string color)
		{
			board.GetSwappableBlock(x, y).Color = (dynamic)value("BlockColors", color);
		}

		/// <summary>
		/// Whether an enum value is the named one (compared by value, as some have two names).
		/// </summary>
		private static bool isValue(object enumValue, string name)
		{
			return enumValue.Equals(Enum.Parse(enumValue.GetType(), name));
		}

		private static object value(string enumType, string name)
		{
			return Enum.Parse(gameType(enumType), name);
		}

		private static object call(string type, string method, params object[] args)
		{
			return gameType(type).GetMethod(method, BindingFlags.Public | BindingFlags.Static).Invoke(null, args);
		}

		private static Type gameType(string name)
		{
			Type type = Assembly.Load("Game").GetType(name);
			Assert.True(type != null, name + " is not in the build yet");
			return type;
		}
	}
}
