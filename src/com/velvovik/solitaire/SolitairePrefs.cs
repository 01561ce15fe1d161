/*
 * Exposes player options from two stores. Device-local PlayerPrefs hold cards turned, language,
 * handedness, score display, sounds and music. An 'options' dictionary in the client's shared
 * state holds animation speed, scoring mode and Vegas cumulative scoring. The server-backed
 * setters write the value and at once call the client's doUpdate, while the PlayerPrefs setters
 * make no such call and two of them also refresh the game board.
 */
using System.Collections.Generic;
using com.velvovik.soliatire;
using gs.data;
using UnityEngine;

namespace com.velvovik.solitaire
{
    public class SolitairePrefs
    {
        // top-level state
        public static IDictionary<string, object> options
        {
            // Creates the 'options' dictionary the first time it is missing and calls save, so a
            // mere read can trigger a doUpdate.
            get
            {
                var state = SolitaireClient.instance.state;
                if (!state.ContainsKey("options"))
                {
                    state["options"] = new Dictionary<string, object>();
                    save();
                }
                return state["options"] as IDictionary<string, object>;
            }
        }

        #region old deprecated attributes, kept only to support code linking

        /// <summary>
        /// Defaults to 1 when the key has never been written; SolitaireStats sends 1 to the 1-card
        /// stats and any other value to the 3-card stats.
        /// </summary>
        public static int cardsTurned
        {
            get
            {
                if (PlayerPrefs.HasKey("cardsTurned"))
                {
                    return PlayerPrefs.GetInt("cardsTurned");
                }
                else
                {
                    return 1;
                }
            }
            set
            {
                PlayerPrefs.SetInt("cardsTurned", value);
            }
        }

        public static string language
        {
            get
            {
                if (PlayerPrefs.HasKey("language"))
                {
                    return PlayerPrefs.GetString("language");
                }
                else
                {
                    return string.Empty;
                }
            }
            set
            {
                PlayerPrefs.SetString("language", value);
            }
        }

        /// <summary>
        /// Booleans are stored as ints, 1 for true and 0 for false; a missing key or any nonzero
        /// value reads as true.
        /// </summary>
        public static bool isRightHand
        {
            get
            {
                if (PlayerPrefs.HasKey("isRightHand"))
                {
                    int val = PlayerPrefs.GetInt("isRightHand", 1);
                    if (val == 0)
                    {
                        return false;
                    }
                }

                return true;
            }
            set
            {
                if (value) PlayerPrefs.SetInt("isRightHand", 1);
                else PlayerPrefs.SetInt("isRightHand", 0);
                // Refreshes the board's card side right after the new value is written.
                MainGame.instance.gameBoard.updateCardSide();
            }
        }

        public static bool showScores
        {
            get
            {
                if (PlayerPrefs.HasKey("showScores"))
                {
                    int val = PlayerPrefs.GetInt("showScores", 1);
                    if (val == 0)
                    {
                        return false;
                    }
                }

                return true;
            }
            set
            {
                if (value) PlayerPrefs.SetInt("showScores", 1);
                else PlayerPrefs.SetInt("showScores", 0);
                // Calls the board's showScoresMoves after the write, as isRightHand does with
                // updateCardSide.
                MainGame.instance.gameBoard.showScoresMoves();
            }
        }

        /// <summary>
        /// Sounds and music use the same 1/0 encoding, but their setters touch no board state.
        /// </summary>
        public static bool playSounds
        {
            get
            {
                if (PlayerPrefs.HasKey("playSounds"))
                {
                    int val = PlayerPrefs.GetInt("playSounds", 1);
                    if (val == 0)
                    {
                        return false;
                    }
                }

                return true;
            }
            set
            {
                if (value) PlayerPrefs.SetInt("playSounds", 1);
                else PlayerPrefs.SetInt("playSounds", 0);
            }
        }

        public static bool playMusic
        {
            get
            {
                if (PlayerPrefs.HasKey("playMusic"))
                {
                    int val = PlayerPrefs.GetInt("playMusic", 1);
                    if (val == 0)
                    {
                        return false;
                    }
                }

                return true;
            }
            set
            {
                if (value) PlayerPrefs.SetInt("playMusic", 1);
                else PlayerPrefs.SetInt("playMusic", 0);
            }
        }

        #endregion

        // BEGIN NEW SERVER-BASED ACCESSORS
        public static ANIM_SPEED animationSpeed
        {
            // Stored as an int and cast back to the enum; with no stored value, the default 0 is
            // cast.
            get { return (ANIM_SPEED) Data.Opt(options, "animationSpeed", 0); }
            set
            {
                Data.Set(options, "animationSpeed", (int) value);
                save();
            }
        }

        public static SCORING scoringMode
        {
            // Same int storage as animationSpeed; an unset mode reads as SCORING value 0.
            get { return (SCORING) Data.Opt(options, "scoringMode", 0); }
            set
            {
                Data.Set(options, "scoringMode", (int) value);
                save();
            }
        }

        public static bool vegasCumulative
        {
            get { return Data.Opt(options, "vegasCumulative", false); }
            set
            {
                Data.Set(options, "vegasCumulative", value);
                save();
            }
        }

        /// <summary>
        /// Unlike SolitaireStats.save, always uses doUpdate rather than startUpdate.
        /// </summary>
        private static void save()
        {
            SolitaireClient.instance.doUpdate();
        }
    }
}
