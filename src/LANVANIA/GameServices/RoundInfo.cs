/*
 * Collects statistics for one match round and builds heatmap codes from it. Callers update the
 * public counters directly. The heatmap part sorts the supplied positions into a fixed order, and
 * a position's index in that order serves as its object id. It then records either hippo spawn and
 * despawn moves, or positions cleared when a parakeet, gold or bamboo is collected. getHeatmapInfo
 * turns this into six-character codes. Every position lookup needs an exact match against the
 * sorted array.
 */
namespace LANVANIA.GameServices
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using UnityEngine;

    internal class RoundInfo
    {
        /// <summary>
        /// Bounds x and y in toMask, so the tile number y*32+x stays below 1024.
        /// </summary>
        public const int MAX_BOARD_SIZE = 32;
        public int TotalNumMoves;

        public int Match4Count;
        public int Match5Count;
        public int MatchSquareCount;
        public int ShuffleCount;
        public int RocketUseCount;
        public int CrossUseCount;
        public int RainbowUseCount;
        public int BonusTimeMovesLeft;
        public int ExtraMovesPurchasedCount;
        public int CombinationCount;

        public DateTime StartTime;

        public string AnimalPowerupId;
        public bool DidAnimalPowerupMeterFill;
        public int AnimalPowerupTriggerCount;

        public int NumBoostersPurchased;
        
        /// <summary>
        /// Sorted once in the constructor; the index of a position here is the id stored in spawn
        /// events, in the cleared list and in each code.
        /// </summary>
        private Vector2Int[]                _indexedHeatmapPositions;
        private List<HeatmapSpawnEvent>     _heatmapSpawnEvents;
        /// <summary>
        /// May hold the same index more than once if a position is flagged twice; the Contains
        /// check in getHeatmapInfo works either way.
        /// </summary>
        private List<int>                   _clearedPositions;

        /// <summary>
        /// A null position list gives an empty array, so no heatmap codes are produced. A null
        /// powerup id becomes an empty string. StartTime is local time at construction.
        /// </summary>
        public RoundInfo(int totalNumMoves, List<Vector2Int> heatmapPositions, string animalPowerupId)
        {
            TotalNumMoves               = totalNumMoves;
            AnimalPowerupId             = animalPowerupId ?? string.Empty;
            
            _indexedHeatmapPositions    = createSortedArray(heatmapPositions);
            _heatmapSpawnEvents         = new List<HeatmapSpawnEvent>();
            _clearedPositions           = new List<int>();
            
            StartTime                   = DateTime.Now;
        }

        /// <summary>
        /// All three collectible flags go through record, so the cleared list does not say which
        /// collectible cleared a position.
        /// </summary>
        public void FlagParakeetAsCollected(Vector2Int position) { record(position); }

        public void FlagGoldAsCollected(Vector2Int position) { record(position); }

        public void FlagBambooAsCollected(Vector2Int position) { record(position); }

        /// <summary>
        /// The mode depends on whether any hippo spawn was recorded. If so, one code is emitted per
        /// despawned spawn, and spawns never despawned are left out. Otherwise one code is emitted
        /// per position never cleared, with move count 0. Example: a spawn at move 3 and a despawn
        /// at move 10 give duration 7, written as 07.
        /// </summary>
        public string[] getHeatmapInfo()
        {
            List<string> heatmapInfos = new List<string>();

            if (_heatmapSpawnEvents.Count > 0)
            {
                for (int i = 0; i < _heatmapSpawnEvents.Count; ++i)
                {
                    HeatmapSpawnEvent spawnEvent = _heatmapSpawnEvents[i];

                    if (spawnEvent.WasDespawned == true)
                    {
                        Vector2Int position = _indexedHeatmapPositions[spawnEvent.SpawnIndex];
                        int objectDuration  = (spawnEvent.DespawnMove - spawnEvent.SpawnMove);

                        heatmapInfos.Add(toMask(objectDuration, spawnEvent.SpawnIndex, position.x, position.y));
                    }
                }
            }
            else
            {
                for (int i = 0; i < _indexedHeatmapPositions.Length; ++i)
                {
                    if (_clearedPositions.Contains(i) == false)
                    {
                        var position    = _indexedHeatmapPositions[i];
                        heatmapInfos.Add(toMask(i, position.x, position.y));
                    }
                }
            }
            return heatmapInfos.ToArray();
        }

        public void AddHippoSpawn(Vector2Int position, int movesMade)
        {
            // Unknown positions are only logged, so no stored spawn event has index -1.
            int index = System.Array.IndexOf(_indexedHeatmapPositions, position);

            if (index != -1)
            {
                _heatmapSpawnEvents.Add(new HeatmapSpawnEvent(index, movesMade));
            }
            else
            {
                Log.Warning(this, "Hippo was spawned from an unknown spawn point: " + position);
            }
        }

        public void AddHippoDespawn(Vector2Int position, int movesMade)
        {
            bool found = false;
            // An unknown position gives -1. No event has that index, so the loop ends with found
            // still false and the warning is logged.
            int index = System.Array.IndexOf(_indexedHeatmapPositions, position);

            for (int i = 0; i < _heatmapSpawnEvents.Count; ++i)
            {
                HeatmapSpawnEvent currentEvent = _heatmapSpawnEvents[i];

                // Takes the earliest spawn at this index that has no despawn move yet.
                // HeatmapSpawnEvent is a class, so this assignment updates the stored event.
                if (currentEvent.SpawnIndex == index && currentEvent.WasDespawned == false)
                {
                    currentEvent.DespawnMove = movesMade;

                    found = true;
                    break;
                }
            }

            if (found == false)
            {
                Log.Warning(this, "Hippo was despawned from an unknown spawn point: " + position);
            }
        }

        private static Vector2Int[] createSortedArray(List<Vector2Int> positions)
        {
            if (positions != null)
            {
                // Sort key -y*100 + x. Example: (0,5) gives -500, (2,5) gives -498 and (0,4) gives
                // -400. Rows with higher y come first, and each row runs left to right while x
                // stays under 100.
                var temp = from p in positions orderby -p.y * 100 + p.x select p;

                return temp.ToArray();
            }
            else
            {
                return new Vector2Int[0];
            }
        }

        private void record(Vector2Int positionToFlag)
        {
            int index = System.Array.IndexOf(_indexedHeatmapPositions, positionToFlag);

            if (index != -1)
            {
                _clearedPositions.Add(index);
            }
            else
            {
                Log.Warning(this, "Flag created from an unknown spawn point: " + positionToFlag);
            }
        }

        /// <summary>
        /// Form used for cleared positions; the move-count field is written as 00.
        /// </summary>
        private static string toMask(int objectId, int x, int y)
        {
            return toMask(0, objectId, x, y);
        }

        /// <summary>
        /// Builds the code from the two-digit move count, the two-character id and the
        /// two-character tile. The alphabet has 32 characters, and ids and tiles below 1024 fit in
        /// two characters; one-character results get a leading 0. Example: moveCount 7, x 3, y 1
        /// gives tile number 35 and a code starting with 07.
        /// </summary>
        private static string toMask(int moveCount, int objectId, int x, int y)
        {
            // Range assertions.
            Assert.That(moveCount >= 0, "MoveCount underflow: " + moveCount);
            Assert.That(moveCount < 100, "MoveCount overflow: " + moveCount);
            Assert.That(objectId >= 0, "Index underflow: " + objectId);
            Assert.That(objectId < 1024, "Index overflow: " + objectId);
            Assert.That(x >= 0, "X underflow: " + x);
            Assert.That(x < MAX_BOARD_SIZE, "X overflow: " + x);
            Assert.That(y >= 0, "Y underflow: " + y);
            Assert.That(y < MAX_BOARD_SIZE, "Y overflow: " + y);

            // Convert to base 32.
            int tileXYCount = (y * MAX_BOARD_SIZE) + x;
            // y is multiplied by MAX_BOARD_SIZE, so each (x, y) inside the board maps to its own
            // tile number.
            string tileXY = Util.ConvertIntToString(tileXYCount, "0123456789ABCDEFGHIJKLMNOPQRSTUV");
            if (tileXY.Length == 1)
            {
                tileXY = "0" + tileXY;
            }
            string idString = Util.ConvertIntToString(objectId, "0123456789ABCDEFGHIJKLMNOPQRSTUV");
            if (idString.Length == 1)
            {
                idString = "0" + idString;
            }
            return moveCount.ToString("00") + idString + tileXY;
        }
        
        /// <summary>
        /// A reference type: AddHippoDespawn changes the instance held in the list directly,
        /// without writing it back.
        /// </summary>
        private class HeatmapSpawnEvent
        {
            public int SpawnIndex;
            public int SpawnMove;
            public int DespawnMove;

            public HeatmapSpawnEvent(int spawnIndex, int spawnMove)
            {
                SpawnIndex  = spawnIndex;
                SpawnMove   = spawnMove;
                // -1 marks a hippo still on the board; WasDespawned checks for it.
                DespawnMove = -1;
            }

            public bool WasDespawned { get { return DespawnMove != -1; } }
        }
    }
}
