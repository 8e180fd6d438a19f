namespace Game.Tests
{
	// Inside the namespace, so Xunit's Assert wins over the game's own global Assert.
	using UnityEngine;
	using Xunit;

	/// <summary>
	/// A shipped level played as the game plays it: the level file read into a LevelDefinition,
	/// its board joined to an InGameModel, swaps made on the board and frames run until it settles.
	/// </summary>
	public class BoardTests
	{
		private static readonly BlockColors[] Palette = { BlockColors.RED, BlockColors.GREEN, BlockColors.ORANGE, BlockColors.PURPLE, BlockColors.YELLOW };

		[Fact]
		public void LevelLoadsFromItsFile()
		{
			InGameModel game = startLevel(1, 20, 12);
			BoardModel board = game.MyBoardModel;

			Assert.Equal(7, board.TileWidth);
			Assert.Equal(7, board.TileHeight);
			Assert.Equal(BlockColors.RED, game.MyLevelDefinition.Goals[0].Color);
			Assert.Equal(12, game.GoalTrackers[0].MyGoal.Value);
			Assert.Equal(20, game.MyMovesModel.MovesLeft);
			Assert.Equal("order", game.MyLevelDefinition.GetLevelType());
			// The "any" pieces were given colours that make no match.
			for (int x = 0; x < 7; x++)
			{
				for (int y = 0; y < 7; y++)
				{
					Assert.NotEqual(BlockColors.NONE, board.GetSwappableBlock(x, y).Color);
				}
			}
			Assert.False(board.MatchExists());
		}

		[Fact]
		public void InvalidSwapIsRefusedAndSwapsBack()
		{
			InGameModel game = startLevel(1, 20, 12);
			BoardModel board = game.MyBoardModel;
			BlockModel left = board.GetSwappableBlock(5, 5);
			BlockModel right = board.GetSwappableBlock(6, 5);

			Assert.False(board.Swap(5, 5, 6, 5));
			Assert.True(EngineHost.RunUntil(() => board.MyState == BoardModel.BoardState.AWAITING_MOVE, 100));

			Assert.Same(left, board.GetSwappableBlock(5, 5));
			Assert.Same(right, board.GetSwappableBlock(6, 5));
			Assert.Equal(20, game.MyMovesModel.MovesLeft);
		}

		[Fact]
		public void SpecialMatchMakesItsSpecialBlock()
		{
			BoardModel board = startLevel(1, 20, 12).MyBoardModel;
			// Row 0 reads R R O R, and (2,1) is red: swapping it down makes four in a row, and the
			// row breaker appears where the moved piece landed.
			board.GetSwappableBlock(1, 0).Color = BlockColors.RED;
			board.GetSwappableBlock(3, 0).Color = BlockColors.RED;
			board.GetSwappableBlock(2, 1).Color = BlockColors.RED;

			Assert.True(board.Swap(2, 0, 2, 1));
			Assert.True(EngineHost.RunUntil(() => board.GetSwappableBlock(2, 0).Type == BlockTypes.ROW_BREAKER, 60));

			Assert.Equal(BlockColors.RED, board.GetSwappableBlock(2, 0).Color);
		}

		// Row 0 reads R R O ..., and (2,1) is red: swapping it down makes three reds, which break; the board refills.
		[Theory]
		[InlineData(1, 40, 0, false)] // The last move is spent before the goal: the level is lost.
		[InlineData(20, 3, 19, true)] // The goal is met with moves left: the level is won.
		public void LevelEndsWhenTheMovesRunOutOrTheGoalsAreMet(int moves, int goal, int movesLeft, bool won)
		{
			InGameModel game = startLevel(1, moves, goal);
			BoardModel board = game.MyBoardModel;
			board.GetSwappableBlock(1, 0).Color = BlockColors.RED;
			board.GetSwappableBlock(2, 1).Color = BlockColors.RED;

			Assert.True(board.Swap(2, 0, 2, 1));
			Assert.True(EngineHost.RunUntil(() => board.TopState == BoardModel.TopBoardState.GAMEOVER, 600));

			Assert.True(game.GoalTrackers[0].Progress >= 3);
			Assert.Equal(movesLeft, game.MyMovesModel.MovesLeft);
			Assert.Equal(won, game.AreAllGoalsComplete());
			// Everything fell and the spawners filled the board again.
			for (int x = 0; x < 7; x++)
			{
				for (int y = 0; y < 7; y++)
				{
					Assert.NotNull(board.GetSwappableBlock(x, y));
				}
			}
		}

		// A level of focal points whose board is built again, as the infinite path builds each next board: the new board
		// starts at the first point, not past the last (at once over) nor at the second.
		[Theory]
		[InlineData(1)]
		[InlineData(2)]
		public void ABoardBuiltAgainStartsAtTheFirstFocalPoint(int points)
		{
			EngineHost.Reset();
			addPieces();
			LevelDefinition level = JsonLoadingUtil.LoadLevelFromJson(new ResourceLevel(LevelConfig.GetLevelName(1), false).GetJson());
			BoardModel next = JsonLoadingUtil.LoadLevelFromJson(new ResourceLevel(LevelConfig.GetLevelName(1), false).GetJson()).BoardModel;
			level.FocalPoints = new System.Collections.Generic.List<BoardFocalPointModel>();
			for (int i = 0; i < points; i++)
			{
				level.FocalPoints.Add(new BoardFocalPointModel(new Vector2Int(0, 0), 7, 7, null));
			}
			level.BoardModel.FocalPoints = next.FocalPoints = level.FocalPoints;
			InGameModel game = new InGameModel();
			game.InitFromBoardModel(level.BoardModel, level);

			game.InitFromNewBoard(next, level);

			Assert.Same(level.FocalPoints[0], game.MyFocalPoint);
			Assert.NotEqual(BoardModel.TopBoardState.GAMEOVER, next.TopState);
		}

		/// <summary>
		/// Reads the level file, joins its board to a new InGameModel as InGameRoot does and lets the
		/// board settle, with the pieces recoloured to a pattern that has no match: (x + 2y) mod 5
		/// over five colours, so row 0 reads R G O P Y R G and row 1 O P Y R G O P.
		/// </summary>
		private static InGameModel startLevel(int number, int moves, int goal)
		{
			EngineHost.Reset();
			addPieces();
			LevelDefinition level = JsonLoadingUtil.LoadLevelFromJson(new ResourceLevel(LevelConfig.GetLevelName(number), false).GetJson());
			level.Moves = moves;
			level.Goals[0].Value = goal;

			InGameModel game = new InGameModel();
			game.InitFromBoardModel(level.BoardModel, level);
			BoardModel board = game.MyBoardModel;
			for (int x = 0; x < board.TileWidth; x++)
			{
				for (int y = 0; y < board.TileHeight; y++)
				{
					board.GetSwappableBlock(x, y).Color = Palette[(x + 2 * y) % Palette.Length];
				}
			}
			board.StartBoard();
			Assert.True(EngineHost.RunUntil(() => board.MyState == BoardModel.BoardState.AWAITING_MOVE, 300));
			// One more frame, so the swapped pieces are the ones moved last.
			EngineHost.RunFrames(1);
			return game;
		}

		/// <summary>
		/// The pieces the level and its matches are made of, as the board root's resource manager
		/// holds them: a view per piece name with its model.
		/// </summary>
		internal static void addPieces()
		{
			GameResourceManager resources = new GameObject("GameResourceManager").AddComponent<GameResourceManager>();
			addPiece(resources, "any", new BlockModel(BlockColors.NONE, BlockTypes.MATCH));
			addPiece(resources, "rainbow", new BlockModel(BlockColors.NONE, BlockTypes.RAINBOW));
			foreach (BlockColors color in Palette)
			{
				string name = color.ToString().ToLower();
				addPiece(resources, name, new BlockModel(color, BlockTypes.MATCH));
				addPiece(resources, name + "_row_breaker", new RowBreakerModel { Color = color });
				addPiece(resources, name + "_column_breaker", new ColumnBreakerModel { Color = color });
				addPiece(resources, name + "_bomb_breaker", new BombBreakerModel { Color = color });
				addPiece(resources, name + "_x_breaker", new XBreakerModel { Color = color });
				addPiece(resources, name + "_rocket", new RocketBreakerModel { Color = color });
			}
		}

		internal static void addPiece(GameResourceManager resources, string name, BlockModel model)
		{
			BlockView view = new GameObject(name).AddComponent<BlockView>();
			view.Model = model;
			resources.BlockTable[name] = view;
		}
	}
}
