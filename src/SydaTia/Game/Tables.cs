/*
 * Gives typed access to text tables read through TableReader. Each table is read on its first
 * request, kept in a static field and not read again. Reward, classic-level and cube-level rows
 * are looked up by their key column through TableReader.FindAtOrBelow. Main-task rows are indexed
 * by id, with one dictionary per table name. GetCubeTypeByScore picks a piece type at random,
 * using the weights of the row found for a score.
 */
using System;
using System.Collections.Generic;
using Ixberex;
using UnityEngine;

namespace SydaTia.Game
{
    public class TDReward
    {
        public int day;
        public float dailyRewardMax;
        public float singleRewardMax;
        public float singleRewardMin;
    }

    /// <summary>
    /// Bonus limits in yuan per day since the first login (1..30).
    /// </summary>
    public static class TDRewardTable
    {
        private static List<TDReward> m_DataList;

        public static TDReward GetData(int day)
        {
            if (m_DataList == null)
            {
                // The header is discarded because each row's cells are read by column name.
                m_DataList = TableReader.Read("TDRewardTable", out _).ConvertAll(row => new TDReward
                {
                    day = TableReader.ToInt(row["day"]),
                    dailyRewardMax = TableReader.ToFloat(row["dailyRewardMax"]),
                    singleRewardMax = TableReader.ToFloat(row["singleRewardMax"]),
                    singleRewardMin = TableReader.ToFloat(row["singleRewardMin"]),
                });
            }
            return TableReader.FindAtOrBelow(m_DataList, day, x => x.day);
        }
    }

    public class TDClassicModeLevel
    {
        public int level;
        public int score;
    }

    /// <summary>
    /// Total score needed to pass each tap-to-clear level; levels past the table use the last row.
    /// </summary>
    public static class TDClassicModeLevelTable
    {
        private static List<TDClassicModeLevel> m_DataList;

        public static TDClassicModeLevel GetData(int level)
        {
            if (m_DataList == null)
            {
                m_DataList = TableReader.Read("TDClassicModeLevelTable", out _).ConvertAll(row => new TDClassicModeLevel
                {
                    level = TableReader.ToInt(row["level"]),
                    score = TableReader.ToInt(row["score"]),
                });
            }
            return TableReader.FindAtOrBelow(m_DataList, level, x => x.level);
        }
    }

    public class TDCubeLevel
    {
        public int minScore;
        public float[] weights;
    }

    /// <summary>
    /// Piece weights by best score: a row applies from its minScore; one weight column per
    /// CubeType, named after it.
    /// </summary>
    public static class TDCubeLevelsTable
    {
        private static List<TDCubeLevel> m_DataList;
        private static CubeType[] m_Types;

        public static CubeType GetCubeTypeByScore(int historyScore, float rnd01)
        {
            Load();
            var data = TableReader.FindAtOrBelow(m_DataList, historyScore, x => x.minScore);
            // When no row is found, the 1x1 piece is returned.
            if (data == null)
            {
                return CubeType._1x1;
            }
            float total = 0;
            foreach (var weight in data.weights)
            {
                total += weight;
            }
            // rnd01 is clamped to 0..1 and scaled to the total weight, which gives a point along
            // the weights laid end to end.
            float rest = Mathf.Clamp01(rnd01) * total;
            CubeType result = CubeType._1x1;
            // Each positive weight is subtracted in turn, and the type that takes rest below zero
            // wins. With weights 2, 0, 3 and rnd01 0.5, the total is 5 and rest is 2.5. The first
            // type leaves 0.5, the zero is skipped, and the third leaves -2.5, so the third type
            // is chosen. At rnd01 1, rest ends at zero rather than below it, so the last
            // positively weighted type is returned.
            for (int i = 0; i < m_Types.Length; i++)
            {
                // A weight of zero or less is never chosen.
                if (data.weights[i] <= 0)
                {
                    continue;
                }
                result = m_Types[i];
                rest -= data.weights[i];
                if (rest < 0)
                {
                    break;
                }
            }
            return result;
        }

        private static void Load()
        {
            if (m_DataList != null)
            {
                return;
            }
            m_DataList = new List<TDCubeLevel>();
            // Only header columns that parse as a CubeType become weight columns, kept in header
            // order, so m_Types[i] and weights[i] name the same type.
            var rows = TableReader.Read("TDCubeLevelsTable", out string[] header);
            var types = new List<CubeType>();
            foreach (var column in header)
            {
                if (Enum.TryParse(column, out CubeType type))
                {
                    types.Add(type);
                }
            }
            m_Types = types.ToArray();
            foreach (var row in rows)
            {
                var data = new TDCubeLevel { minScore = TableReader.ToInt(row["minScore"]), weights = new float[m_Types.Length] };
                for (int i = 0; i < m_Types.Length; i++)
                {
                    // The cell is found by the type's name, so its column header must spell the
                    // enum member exactly.
                    data.weights[i] = TableReader.ToFloat(row[m_Types[i].ToString()]);
                }
                m_DataList.Add(data);
            }
        }
    }

    public class TDMainTask
    {
        public int id;
        public string conditionChecker;
        public string targetValue;
        public string rewardHandler;
        public string rewardValue;
    }

    /// <summary>
    /// Main tasks: condition checker and reward handler class names with their values. Tables
    /// of this shape are read by name.
    /// </summary>
    public static class TDMainTaskTable
    {
        /// <summary>
        /// Cache keyed by table name, so each table of this shape is read once and kept apart from
        /// the others.
        /// </summary>
        private static Dictionary<string, Dictionary<int, TDMainTask>> m_Tables = new Dictionary<string, Dictionary<int, TDMainTask>>();

        public static TDMainTask GetData(int id, string tableName)
        {
            if (!m_Tables.TryGetValue(tableName, out var table))
            {
                table = new Dictionary<int, TDMainTask>();
                foreach (var row in TableReader.Read(tableName, out _))
                {
                    var data = new TDMainTask
                    {
                        id = TableReader.ToInt(row["id"]),
                        conditionChecker = row["conditionChecker"],
                        targetValue = row["targetValue"],
                        rewardHandler = row["rewardHandler"],
                        rewardValue = row["rewardValue"],
                    };
                    // If an id repeats, the later row overwrites the earlier one.
                    table[data.id] = data;
                }
                m_Tables[tableName] = table;
            }
            // An unknown id leaves result null.
            table.TryGetValue(id, out var result);
            return result;
        }
    }
}
