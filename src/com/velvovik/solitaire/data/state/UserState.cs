/*
 * Exposes saved player values as static properties over the shared state dictionary of
 * SolitaireClient.instance. Coins and stars sit in a nested "inventory" dictionary, and every
 * other value is a top-level key of that state. Each getter reads through Data.Opt with a default,
 * so a key that was never written yields the default without being stored. Each setter writes
 * through Data.Set and then calls save, so every assignment triggers its own client update, and
 * changing several values causes several updates. Dates are stored as whole epoch-day integers
 * converted by DataUtils.
 */
using System.Collections.Generic;
using UnityEngine;
using Soomla;
using Soomla.Store;
using System;
using QuameVio.PandaPop.GS2;
using gs.data;

namespace com.velvovik.solitaire.data.state
{
    /// <summary>
    /// Holds no fields of its own; each property looks up the client state on every access, so it
    /// reflects the dictionary's current contents.
    /// </summary>
    public class UserState
    {
       
        /// <summary>
        /// Creates the nested inventory dictionary on first access and saves it, so later coin and
        /// star reads find it. If the stored "inventory" value is not an
        /// IDictionary&lt;string,object&gt;, the as cast returns null.
        /// </summary>
        static public IDictionary<string,object> inventory{
            get {
                IDictionary<string,object> state = com.velvovik.soliatire.SolitaireClient.instance.state;
                string key = "inventory";
                if(!state.ContainsKey(key)){
                    state[key] = new Dictionary<string, object>();
                    save();
                }
                return state[key] as IDictionary<string,object>;
            }
        }

		static public int coins {
			get {
                // A missing coins key reads as 0; nothing is written back until the setter runs.
                return Data.Opt(inventory,"coins",0);
			}
			set {
                // Writes into the nested inventory, then saves the whole client state.
                Data.Set(inventory,"coins",value);
				save ();
			}
		}
		static public int stars {
			get {
                return Data.Opt(inventory,"stars",0);
			}
			set {
                Data.Set(inventory,"stars",value);
				save ();
			}
		}

        /// <summary>
        /// Top-level counter defaulting to 0; nothing in this class resets it, so any daily reset
        /// has to come from callers.
        /// </summary>
        static public int wonToday {
            get {
                var state = com.velvovik.soliatire.SolitaireClient.instance.state;
                return Data.Opt(state,"wonToday",0);
            }
            set {
                var state = com.velvovik.soliatire.SolitaireClient.instance.state;
                Data.Set(state,"wonToday",value);
                save ();
            }
        }
        static public int gamesPlayed {
            get {
                var state = com.velvovik.soliatire.SolitaireClient.instance.state;
                return Data.Opt(state,"gamesPlayed",0);
            }
            set {
                var state = com.velvovik.soliatire.SolitaireClient.instance.state;
                Data.Set(state,"gamesPlayed",value);
                save ();
            }
        }
        static public int boxesOpened {
            get {
                var state = com.velvovik.soliatire.SolitaireClient.instance.state;
                return Data.Opt(state,"boxesOpened",0);
            }
            set {
                var state = com.velvovik.soliatire.SolitaireClient.instance.state;
                Data.Set(state,"boxesOpened",value);
                save ();
            }
        }
        static public int playedToday {
            get {
                var state = com.velvovik.soliatire.SolitaireClient.instance.state;
                return Data.Opt(state,"playedToday",0);
            }
            set {
                var state = com.velvovik.soliatire.SolitaireClient.instance.state;
                Data.Set(state,"playedToday",value);
                save ();
            }
        }
        static public int consecutiveDaysPlayed {
            get {
                var state = com.velvovik.soliatire.SolitaireClient.instance.state;
                return Data.Opt(state,"consecutiveDaysPlayed",0);
            }
            set {
                var state = com.velvovik.soliatire.SolitaireClient.instance.state;
                Data.Set(state,"consecutiveDaysPlayed",value);
                save ();
            }
        }
		/// <summary>
		/// Unlike most flags here, this defaults to true, so a state without the key reads as a
		/// first run until something sets it false.
		/// </summary>
		static public bool firstTime {
			get {
                var state = com.velvovik.soliatire.SolitaireClient.instance.state;
                return Data.Opt(state,"firstTime",true);
			}
			set {
                var state = com.velvovik.soliatire.SolitaireClient.instance.state;
                Data.Set(state,"firstTime",value);
				save ();
			}
		}
		static public bool noGPS {
			get {
                var state = com.velvovik.soliatire.SolitaireClient.instance.state;
				return Data.Opt(state,"noGPS",false);
			}
			set {
                var state = com.velvovik.soliatire.SolitaireClient.instance.state;
                Data.Set(state,"noGPS",value);
				save ();
			}
		}

		static public DateTime lastPlayDate {
			get {
                var state = com.velvovik.soliatire.SolitaireClient.instance.state;
				// -1 marks an absent key. Any value at or below zero, including a stored 0, falls
				// through to FromEpochDays(0), so "never set" and day zero read the same. A stored
				// 3 returns FromEpochDays(3).
				int epochDays = Data.Opt(state,"lastPlayDate",-1);
				if (epochDays > 0) {
					return DataUtils.FromEpochDays (epochDays);
				}
				return DataUtils.FromEpochDays (0);
			}
			set {
                var state = com.velvovik.soliatire.SolitaireClient.instance.state;
                // Kept as an integer epoch-day count, so the state dictionary holds a number, not
                // a DateTime.
                Data.Set(state,"lastPlayDate",DataUtils.ToEpochDays(value));
				save ();
			}
		}

		static public DateTime firstPlayDate {
			get {
                var state = com.velvovik.soliatire.SolitaireClient.instance.state;
				// Same rule as lastPlayDate: a missing or non-positive value reads as
				// FromEpochDays(0).
				int epochDays = Data.Opt(state,"firstPlayDate",-1);
				if (epochDays > 0) {
					return DataUtils.FromEpochDays (epochDays);
				}
				return DataUtils.FromEpochDays (0);
			}
			set {
                var state = com.velvovik.soliatire.SolitaireClient.instance.state;
                Data.Set(state,"firstPlayDate",DataUtils.ToEpochDays(value));
				save ();
			}
		}

		/// <summary>
		/// Returns the raw stored int, not a DateTime; a missing or non-positive value reads as 0.
		/// The setter stores whatever int it is given.
		/// </summary>
		static public int lastRateUs {
			get {
                var state = com.velvovik.soliatire.SolitaireClient.instance.state;
				int epochDays = Data.Opt(state,"lastRateUs",-1);
				if (epochDays > 0) {
					return epochDays;
				}
				return 0;
			}
			set {
                var state = com.velvovik.soliatire.SolitaireClient.instance.state;
                Data.Set(state,"lastRateUs",value);
				save ();
			}
		}

		static public int lastRemoveAds {
			get {
                var state = com.velvovik.soliatire.SolitaireClient.instance.state;
				// Unlike lastRateUs, a missing or non-positive value reads as -1, so a stored 0
				// comes back as -1.
				int epochDays = Data.Opt(state,"lastRemoveAds",-1);
				if (epochDays > 0) {
					return epochDays;
				}
				return -1;
			}
			set {
                var state = com.velvovik.soliatire.SolitaireClient.instance.state;
                Data.Set(state,"lastRemoveAds",value);
				save ();
			}
		}


		/// <summary>
		/// This and the following flags through hasConnectedToFacebook default to false when their
		/// key is absent.
		/// </summary>
		static public bool hasRateUs {
			get {
                var state = com.velvovik.soliatire.SolitaireClient.instance.state;
				return Data.Opt(state,"hasRateUs",false);
			}
			set {
                var state = com.velvovik.soliatire.SolitaireClient.instance.state;
                Data.Set(state,"hasRateUs",value);
				save ();
			}
		}
		static public bool adjustD1 {
			get {
                var state = com.velvovik.soliatire.SolitaireClient.instance.state;
				return Data.Opt(state,"adjustD1",false);
			}
			set {
                var state = com.velvovik.soliatire.SolitaireClient.instance.state;
                Data.Set(state,"adjustD1",value);
				save ();
			}
		}
		static public bool adjustD7 {
			get {
                var state = com.velvovik.soliatire.SolitaireClient.instance.state;
				return Data.Opt(state,"adjustD7",false);
			}
			set {
                var state = com.velvovik.soliatire.SolitaireClient.instance.state;
                Data.Set(state,"adjustD7",value);
				save ();
			}
		}
		static public bool adjustFirstAd {
			get {
                var state = com.velvovik.soliatire.SolitaireClient.instance.state;
				return Data.Opt(state,"adjustFirstAd",false);
			}
			set {
                var state = com.velvovik.soliatire.SolitaireClient.instance.state;
                Data.Set(state,"adjustFirstAd",value);
				save ();
			}
		}
		static public bool hasConnectedToFacebook {
			get {
                var state = com.velvovik.soliatire.SolitaireClient.instance.state;
				return Data.Opt(state,"hasConnectedToFacebook",false);
			}
			set {
                var state = com.velvovik.soliatire.SolitaireClient.instance.state;
                Data.Set(state,"hasConnectedToFacebook",value);
				save ();
			}
		}

		/// <summary>
		/// Defaults to true, so it reads true for any state lacking the key until it is explicitly
		/// set false.
		/// </summary>
		static public bool showAds {
			get {
                var state = com.velvovik.soliatire.SolitaireClient.instance.state;
				return Data.Opt(state,"showAds",true);
			}
			set {
                var state = com.velvovik.soliatire.SolitaireClient.instance.state;
                Data.Set(state,"showAds",value);
				save ();
			}
		}

		/// <summary>
		/// Hands persistence to SolitaireClient.instance.doUpdate. Every setter calls it after
		/// writing, and the inventory getter calls it once when it creates the nested dictionary.
		/// </summary>
		static public void save(){
            com.velvovik.soliatire.SolitaireClient.instance.doUpdate();
        }

    }
}
