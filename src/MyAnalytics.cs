/*
 * Sends custom events through Unity Analytics and keeps the running counters those events report.
 * Counters for sessions, menu sessions, card taps and unlocks live in static fields. Serialize
 * saves them to PlayerPrefs and DeSerialize restores them, and the nested event structs copy them
 * when constructed. Attributes are either gathered in the shared dictionary or supplied by the
 * caller, and both send methods empty the dictionary after sending.
 */
using System.Collections.Generic;
using UnityEngine.Analytics;
using UnityEngine;
 

public class MyAnalytics 
{
    /// <summary>
    /// Shared, process-wide attribute bag filled by callers before SendFilledAtribute.
    /// </summary>
    public static Dictionary<string, object> analitic_attributes = new Dictionary<string, object>();

    public static void SendFilledAtribute(string tagEvent)
    {
        Analytics.CustomEvent(tagEvent, analitic_attributes);
        // Cleared after sending, so each event must be refilled from scratch.
        analitic_attributes.Clear();
    }

    public static void SendCustomAtribute(string tagEvent, ref Dictionary<string, object> custom_attributes)
    {
        Analytics.CustomEvent(tagEvent, custom_attributes);
        // Empties the caller's dictionary after the event is sent, leaving it ready to refill.
        custom_attributes.Clear();
    }

    /// <summary>
    /// Writes the four counters under fixed keys; DeSerialize reads the same keys back.
    /// </summary>
    public static void Serialize()
    {
        // * serialize ga_card_comulativeOrder
        PlayerPrefs.SetInt( "ga_card_comulativeOrder", MyAnalytics.AnalyticCardTapped.comulativeOrder );

        // * serialize ga_unlock_comulativeOrder
        PlayerPrefs.SetInt(
            "ga_unlock_comulativeOrder",
            MyAnalytics.AnalyticUnlocking.comulativeOrder );

        // * serialize ga_unlock_comulativeMenuSession
        PlayerPrefs.SetInt(
            "ga_unlock_comulativeMenuSession",
            MyAnalytics.AnalyticUnlocking.comulativeMenuSession );

        // * serialize ga_comulativesession
        PlayerPrefs.SetInt( "ga_comulativesession", MyAnalytics.comulativesession );
    }

    /// <summary>
    /// Missing keys restore as 0, so a first run starts every counter from zero.
    /// </summary>
    public static void DeSerialize()
    {
        // * deserealize ga_card_comulativeOrder
        MyAnalytics.AnalyticCardTapped.comulativeOrder =
            PlayerPrefs.GetInt( "ga_card_comulativeOrder", 0 );

        // * deserealize ga_unlock_comulativeOrder
        MyAnalytics.AnalyticUnlocking.comulativeOrder =
            PlayerPrefs.GetInt( "ga_unlock_comulativeOrder", 0 );

        // * deserealize ga_unlock_comulativeMenuSession
        MyAnalytics.AnalyticUnlocking.comulativeMenuSession =
            PlayerPrefs.GetInt( "ga_unlock_comulativeMenuSession", 0 );

        // * deserealize ga_comulativesession
        MyAnalytics.comulativesession = PlayerPrefs.GetInt( "ga_comulativesession", 0 );
    }

    //! session number, serialized
        public static int comulativesession { get; protected set; }
    //! session number
    public static void AddSessionCount() { ++MyAnalytics.comulativesession; }

	//! menu session number
	public static void AddMenuSessionCount()
    {
		// Stored on AnalyticUnlocking, so unlock events created afterwards carry the new
		// menu-session number.
		++MyAnalytics.AnalyticUnlocking.comulativeMenuSession;
    }


    public static void GAMakeInnApp(string productID, decimal amount, string currency)
    {
        // Reports a purchase with no receipt or signature data.
        Analytics.Transaction( productID, amount, currency, null, null );
    }

    //! Tapped card: type of reg/purch and levelname
        public struct AnalyticCardTapped
    {
        //! Tapped card: type of reg/purch and levelname -
        public AnalyticCardTapped( Type type, string levelName )
        {
            // The shared counter rises before being copied, so the first tap in a fresh count gets
            // order 1, the next 2, and so on. Every construction advances it.
            AnalyticCardTapped.comulativeOrder++;
            this.type = type;
            this.levelName = levelName;
            this.order = AnalyticCardTapped.comulativeOrder;
        }

        public enum Type
        {
            FREE,
            LOCK,
            UNLOCK
        }

        //! levelname that was tapped
        public string levelName;
        //! Tapped card: type of reg/purch and levelname -
        public Type type;
        //! Number of cards tapped so far
        public int order;

        /// <summary>
        /// Shared by all card-tap events and persisted through Serialize and DeSerialize.
        /// </summary>
        public static int comulativeOrder;

        public string GetTagEventName()
        {
            return tagEventName;
        }

        /// <summary>
        /// Event name reported for card taps, returned by GetTagEventName.
        /// </summary>
        private static string tagEventName = "AnimalCardTap";
    }

    //! unlocking of a level
        public struct AnalyticUnlocking
    {
        public AnalyticUnlocking( Type type, string levelName, bool isCompleted )
        {
            // Advances the shared unlock counter on every construction before copying it into
            // order.
            AnalyticUnlocking.comulativeOrder++;
            this.type = type;
            this.levelName = levelName;
            this.order = AnalyticUnlocking.comulativeOrder;
            // Snapshot of the menu-session counter at creation time; later increments do not
            // change this event.
            this.menuSession = MyAnalytics.AnalyticUnlocking.comulativeMenuSession;
            this.isCompleted = isCompleted;
        }

        public enum Type
        {
            ADS,
            INAPP,
            FULL,
            RATE,
            SHARE,
            LIKE
        }

        //!  unlocking - LevelName
        public string levelName;
        //!  unlocking - unlockingType
        public Type type;
        //!  unlocking - unlockingOrder
        public int order;
        //!  unlocking - unlockingSessionMenu
        public int menuSession;
        //!  unlocking - unlockingIsFinalLevel
        public bool isCompleted;

        public static int comulativeMenuSession;

        public static int comulativeOrder;

        public string GetTagEventName()
        {
            return tagEventName;
        }

        private static string tagEventName = "AnimalUnlocking";
    }

    //! click on special mini game
        public struct MiniGameClick
    {
        public MiniGameClick( Type type )
        {
            this.type = type;
            // Captures the session count at the moment the click is recorded.
            session = MyAnalytics.comulativesession;
        }

        public enum Type
        {
            PUZZLE,
            MATCH2
        }

        public Type type;

        public int session;

        public string GetTagEventName()
        {
            return tagEventName;
        }

        /// <summary>
        /// Event name reported for mini-game clicks, returned by GetTagEventName.
        /// </summary>
        private static string tagEventName = "MiniGameClick";
    }
}
