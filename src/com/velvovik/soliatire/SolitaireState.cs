/*
 * Keeps solitaire statistics in nested string-keyed dictionaries. SolitaireState wraps one such
 * dictionary and exposes its 'stats' sub-dictionary. GameStats and SolitaireStats instead read the
 * client's shared state through SolitaireClient.instance, creating 'stats' and a per-mode entry
 * ('1card' or '3card') on demand. SolitaireStats picks one GameStats from the challenge flag and
 * the cards-turned setting, updates it, then asks the client to push the state with startUpdate or
 * doUpdate.
 */
using System.Collections.Generic;
using com.velvovik.soliatire;
using com.velvovik.solitaire.data;
using gs.data;
using gs.json;
using QuameVio.PandaPop.GS2;
using UnityEngine;

namespace com.velvovik.soliatire
{
    /// <summary>
    /// Session state object. Client should not rely on this as anything more than a pointer back to the server data, which it knows nothing about.
    /// </summary>
    public class SolitaireState
    {
        public Dictionary<string, object> state { get; private set; }

        /// <summary>
        /// Adopts the given dictionary as is; a missing 'stats' entry is added only later, by the
        /// stats getter.
        /// </summary>
        public SolitaireState(Dictionary<string, object> s)
        {
            this.state = s;
        }

        public SolitaireState()
        {
            // STATS is static, so it is already set when this constructor runs even though it is
            // declared below.
            this.state = new Dictionary<string, object>
            {
                {STATS, new Dictionary<string, object>()}
            };
        }

        // value is overwritten if set from the server.
        private static readonly string STATS = "stats";

        public void SetStats(string name, object val)
        {
            stats[name] = val;
        }

        /// <summary>
        /// Returns the object stored under name, or dft when the key is absent; a key stored with a
        /// null value returns null, not dft.
        /// </summary>
        public object GetStats(string name, string dft)
        {
            object res;
            if (stats.TryGetValue(name, out res))
            {
                return res;
            }

            return dft;
        }

        /// <summary>
        /// Looked up on every access rather than cached, so it follows whatever dictionary
        /// currently sits under 'stats'; when the lookup returns null, a new empty dictionary is
        /// stored there and a warning is logged.
        /// </summary>
        private Dictionary<string, object> stats
        {
            get
            {
                var d = GSDataUtils.GetDataObject(state, STATS, null);
                if (d == null)
                {
                    Debug.LogWarning("[" + Time.time + "] " +
                                     GetType() +
                                     "::get_stats CANNOT INITIALIZE DICTIONARY HERE. MAKE WORK W SERVER");
                    d = new Dictionary<string, object>();
                    state[STATS] = d;
                }

                return d;
            }
        }
    }
}

namespace com.velvovik.solitaire
{
    public class GameStats
    {
        private string name = string.Empty;

        public GameStats(string n)
        {
            name = n;
        }

        /// <summary>
        /// Each read walks state['stats'][name] and creates either level when it is missing,
        /// calling save for each creation, so a first read on a fresh state can start two updates.
        /// </summary>
        public IDictionary<string, object> stats
        {
            get
            {
                var state = SolitaireClient.instance.state;
                if (!state.ContainsKey("stats"))
                {
                    state["stats"] = new Dictionary<string, object>();
                    save();
                }

                var statsObj = state["stats"] as IDictionary<string, object>;
                if (!statsObj.ContainsKey(name))
                {
                    statsObj[name] = new Dictionary<string, object>();
                    save();
                }

                return statsObj[name] as IDictionary<string, object>;
            }
        }

        /// <summary>
        /// These counters read through stats with zero defaults; their setters only change the
        /// dictionary and never call save, so callers such as SolitaireStats must save afterwards.
        /// </summary>
        public int gamesWon
        {
            get { return Data.Opt(stats, "gamesWon", 0); }
            set { Data.Set(stats, "gamesWon", value); }
        }

        public int gamesPlayed
        {
            get { return Data.Opt(stats, "gamesPlayed", 0); }
            set { Data.Set(stats, "gamesPlayed", value); }
        }

        public int bestScore
        {
            get { return Data.Opt(stats, "bestScore", 0); }
            set { Data.Set(stats, "bestScore", value); }
        }

        public int leastMoves
        {
            get { return Data.Opt(stats, "leastMoves", 0); }
            set { Data.Set(stats, "leastMoves", value); }
        }

        public float bestTime
        {
            get { return Data.Opt(stats, "bestTime", 0.0f); }
            set { Data.Set(stats, "bestTime", value); }
        }

        public float totalTime
        {
            get { return Data.Opt(stats, "totalTime", 0.0f); }
            set { Data.Set(stats, "totalTime", value); }
        }

        private void save()
        {
            SolitaireClient.instance.startUpdate();
        }
    }

    public class SolitaireStats
    {
        private bool update;

        private SolitaireStats()
        {
        }

        /// <summary>
        /// Top-level stats dictionary; the per-mode GameStats entries live inside it under '1card'
        /// and '3card'.
        /// </summary>
        public static IDictionary<string, object> stats
        {
            get
            {
                var state = SolitaireClient.instance.state;
                if (!state.ContainsKey("stats"))
                {
                    state["stats"] = new Dictionary<string, object>();
                    save(false);
                }

                return state["stats"] as IDictionary<string, object>;
            }
        }

        public static GameStats game1Card = new GameStats("1card");
        /// <summary>
        /// Tracks the "3card" entry, used for any cardsTurned value other than 1.
        /// </summary>
        public static GameStats game3Card = new GameStats("3card");
        public static bool isLoadSave = false;
        /// <summary>
        /// Stored at the top level of stats, beside the mode entries, so 1-card and 3-card games
        /// share it.
        /// </summary>
        public static int vegasCumulativeScore
        {
            get { return Data.Opt(stats, "vegasCumulativeScore", 0); }
            set { Data.Set(stats, "vegasCumulativeScore", value); }
        }

        public static bool bestScore = false;
        public static bool bestTime = false;
        public static bool bestMoves = false;

        /// <summary>
        /// Adds dt to the total time of the current mode; challenge games are skipped and make no
        /// save call.
        /// </summary>
        public static void updateTime(float dt)
        {
            if (MainGame.instance.gameData.isChallengeGame)
                return;

            if (SolitairePrefs.cardsTurned == 1)
            {
                game1Card.totalTime += dt;
            }
            else
            {
                game3Card.totalTime += dt;
            }
            save(false);
        }

        public static void updatePlayed()
        {
            if (MainGame.instance.gameData.isChallengeGame)
                return;

            if (SolitairePrefs.cardsTurned == 1)
            {
                game1Card.gamesPlayed++;
            }
            else
            {
                game3Card.gamesPlayed++;
            }
            save(false);
        }

        /// <summary>
        /// Clears the three record flags first, so after a challenge game or a Vegas game they read
        /// false; a Vegas win still reaches save(true) even though no stats change.
        /// </summary>
        public static void updateWon(int score, int moves, float time)
        {
            bestScore = false;
            bestTime = false;
            bestMoves = false;
            if (MainGame.instance.gameData.isChallengeGame)
                return;

            if (GameData.instance.currentGameType != SCORING.VEGAS)
            {
                if (SolitairePrefs.cardsTurned == 1)
                {
                    game1Card.gamesWon++;

                    // Strict comparison: a score equal to the record leaves the record unchanged
                    // and bestScore false.
                    if (game1Card.bestScore < score)
                    {
                        game1Card.bestScore = score;
                        bestScore = true;
                    }

                    // A stored zero means no record yet, so the first win always sets it: with
                    // leastMoves 0 and 120 moves it becomes 120, and a later 100-move win lowers
                    // it to 100 and sets bestMoves.
                    if (game1Card.leastMoves == 0 || game1Card.leastMoves > moves)
                    {
                        game1Card.leastMoves = moves;
                        bestMoves = true;
                    }

                    // Same zero-means-no-record rule as leastMoves.
                    if (game1Card.bestTime == 0.0f || game1Card.bestTime > time)
                    {
                        game1Card.bestTime = time;
                        bestTime = true;
                    }
                }
                else
                {
                    game3Card.gamesWon++;
                    if (game3Card.bestScore < score)
                    {
                        bestScore = true;
                        game3Card.bestScore = score;
                    }

                    if (game3Card.leastMoves == 0 || game3Card.leastMoves > moves)
                    {
                        bestMoves = true;
                        game3Card.leastMoves = moves;
                    }

                    if (game3Card.bestTime == 0.0f || game3Card.bestTime > time)
                    {
                        game3Card.bestTime = time;
                        bestTime = true;
                    }
                }
            }

            save(true);
        }

        /// <summary>
        /// false calls the client's startUpdate and true calls doUpdate; updateTime and
        /// updatePlayed pass false, and updateWon passes true.
        /// </summary>
        public static void save(bool forceUpdate = false)
        {
            if (!forceUpdate)
            {
                SolitaireClient.instance.startUpdate();
            }
            else
            {
                SolitaireClient.instance.doUpdate();
            }
        }
    }
}
