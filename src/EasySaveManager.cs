/*
 * Exposes named entries in the ES2 save store as static properties and lookup methods for player
 * settings, bus customisation, unlocks, statistics and the last session state. Every getter checks
 * ES2.Exists for its key and falls back to a fixed default when the entry is absent, and every
 * setter saves at once, so nothing is cached and each access reaches storage. The string constants
 * are the storage keys; changing one's text leaves data saved under the old key unread, so its
 * getter returns the default. Unlock checks build their key by joining a prefix with an item id.
 */
using UnityEngine;
using System;

public class EasySaveManager : MonoBehaviour
{
    public static string PlayerName
    {
        get
        {
            // A fresh save shows the placeholder name rather than an empty string.
            if (ES2.Exists(PLAYER_NAME))
                return ES2.Load<string>(PLAYER_NAME);
            else
                return "- Driver Name -";
        }
        set
        {
            ES2.Save(value, PLAYER_NAME);
        }
    }

    public static bool Spion
    {
        get
        {
            if (ES2.Exists(SPION))
                return ES2.Load<bool>(SPION);
            else
                return false;
        }
        set
        {
            ES2.Save(value, SPION);
        }
    }

    public static int MoneySpent
    {
        get
        {
            if (ES2.Exists(MONEYSPENT))
                return ES2.Load<int>(MONEYSPENT);
            else
                return 0;
        }
        set
        {
            // Setting adds to the stored total instead of replacing it: with 100 stored,
            // MoneySpent = 50 saves 150, so callers pass only the amount just spent.
            var lastMoney = EasySaveManager.MoneySpent + value;
            ES2.Save(lastMoney, MONEYSPENT);
        }
    }

    #region Last Values
    /// <summary>
    /// Keys for the last session; LAST_POS, LAST_ROT, LAST_FUEL and LAST_MAP back properties in
    /// this class.
    /// </summary>
    public const string LAST_POS = "lastposition";
    public const string LAST_ROT = "lastrotation";
    public const string LAST_PASSENGER = "lastpassenger";
    public const string LAST_FUEL = "lastfuel";
    public const string LAST_DISTANCE = "lastdistance";
    public const string LAST_MAP = "lastmap";
    #endregion

    #region Accessories
    public const string LAST_TELOLET = "lasttelolet";
    #endregion

    public const string START_SESSION = "startsession";

    public static float Fuel
    {
        get
        {
            // A save without this key starts with a fuel value of 100.
            if (ES2.Exists(LAST_FUEL))
                return ES2.Load<float>(LAST_FUEL);
            else
                return 100;
        }
        set
        {
            ES2.Save(value, LAST_FUEL);
        }
    }

    public static string Start_Location
    {
        get
        {
            // Returns string.Empty when no session entry has been saved.
            if (ES2.Exists(START_SESSION))
                return ES2.Load<string>(START_SESSION);
            else
                return string.Empty;
        }
        set
        {
            ES2.Save(value, START_SESSION);
        }
    }

    /// <summary>
    /// Keys behind SteerInput and Quality.
    /// </summary>
    public const string STEER = "steer";

    public const string QUALITY = "quality";

    public static bool Mute
    {
        get
        {
            if (ES2.Exists(MUTE))
                return ES2.Load<bool>(MUTE);
            else
                return false;
        }
        set
        {
            ES2.Save(value, MUTE);
        }
    }

    public static int Quality
    {
        get
        {
            // Defaults to 1 when no quality has been saved.
            int i = 1;
            if (ES2.Exists(QUALITY))
                i = ES2.Load<int>(QUALITY);
            return i;
        }
        set
        {
            ES2.Save(value, QUALITY);
        }
    }

    public static TimeSpan PlayTime
    {
        get
        {
            // Only the seconds key gates the read; a missing hour or minute entry counts as 0. The
            // TimeSpan constructor folds overflowing parts together, so saved 1, 70, 70 reads as
            // 2:11:10.
            if (ES2.Exists(PLAYTIMESECOND))
            {
                int h = ES2.Exists(PLAYTIMEHOUR) ? ES2.Load<int>(PLAYTIMEHOUR) : 0;
                int m = ES2.Exists(PLAYTIMEMINUTE) ? ES2.Load<int>(PLAYTIMEMINUTE) : 0;
                int s = ES2.Exists(PLAYTIMESECOND) ? ES2.Load<int>(PLAYTIMESECOND) : 0;

                // Logs the raw stored parts on every read.
                Debug.Log(h + " " + m + " " + s);
                return new TimeSpan(h, m, s);
            }

            else
                return new TimeSpan(0, 0, 0);
        }
        set
        {
            var t = (TimeSpan)value;
            // Each part of value is added to its own stored counter without carrying, and only
            // Hours, Minutes and Seconds are read, so whole days in value are not added. With 0,
            // 50, 30 stored, adding 0:20:40 saves 0, 70, 70, which the getter reads back as
            // 1:11:10.
            var timeinH = t.Hours + (ES2.Exists(PLAYTIMEHOUR) ? ES2.Load<int>(PLAYTIMEHOUR) : 0);
            int timeInM = t.Minutes + (ES2.Exists(PLAYTIMEMINUTE) ? ES2.Load<int>(PLAYTIMEMINUTE) : 0);
            int timeInS = t.Seconds + (ES2.Exists(PLAYTIMESECOND) ? ES2.Load<int>(PLAYTIMESECOND) : 0);

            ES2.Save(timeinH, PLAYTIMEHOUR);
            ES2.Save(timeInM, PLAYTIMEMINUTE);
            ES2.Save(timeInS, PLAYTIMESECOND);
        }
    }

    /// <summary>
    /// Unlike MoneySpent, Passenger, Distance and Income replace the stored value on set, so
    /// callers pass the new total.
    /// </summary>
    public static int Passenger
    {
        get
        {
            if (ES2.Exists(PASSENGER))
                return ES2.Load<int>(PASSENGER);
            else
                return 0;
        }
        set
        {
            ES2.Save(value, PASSENGER);
        }
    }

    public static float Distance
    {
        get
        {
            if (ES2.Exists(DISTANCE))
                return ES2.Load<float>(DISTANCE);
            else
                return 0;
        }
        set
        {
            ES2.Save(value, DISTANCE);
        }
    }

    public static int Income
    {
        get
        {
            if (ES2.Exists(INCOME))
                return ES2.Load<int>(INCOME);
            else
                return 0;
        }
        set
        {
            ES2.Save(value, INCOME);
        }
    }

    public static string LastMap
    {
        get
        {
            // Gives the fallback map name when none has been saved.
            if (ES2.Exists(LAST_MAP))
                return ES2.Load<string>(LAST_MAP);
            else
                return "Bandung";
        }
        set
        {
            ES2.Save(value, LAST_MAP);
        }
    }

    public static Vector3 LastPosition
    {
        get
        {
            // With no saved entry the position is the world origin, and the rotation below is
            // Quaternion.identity.
            if (ES2.Exists(LAST_POS))
                return ES2.Load<Vector3>(LAST_POS);
            else
                return new Vector3(0, 0, 0);
        }
        set
        {
            ES2.Save(value, LAST_POS);
        }
    }

    public static Quaternion LastRotation
    {
        get
        {
            if (ES2.Exists(LAST_ROT))
                return ES2.Load<Quaternion>(LAST_ROT);
            else
                return Quaternion.identity;
        }
        set
        {
            ES2.Save(value, LAST_ROT);
        }
    }

    /// <summary>
    /// Plain keys hold the selected item id; the keys ending in a dash are prefixes that the
    /// Is...Unlocked methods join with an item id.
    /// </summary>
    public const string LIVERY = "buslivery";
    public const string UNLOCKED_LIVERY = "livery-";
    public const string VELG = "velg";
    public const string UNLOCKED_VELG = "velg-";
    public const string KLAKSON = "klakson";
    public const string UNLOCKED_KLAKSON = "klakson-";
    public const string TELOLET_1 = "teloletA";
    public const string TELOLET_2 = "teloletB";
    public const string UNLOCKED_TELOLET = "telolet-";
    public const string SDD = "sdd";
    public const string SHD_UPGRADED = "shdupgraded";
    public const string SDD_UNLOCKED = "sddunlocked";
    public const string MUTE = "mute";
    public const string STROBO = "strobo";
    public const string UNLOCKED_STROBO = "strobo-";

    public const string BUMPER_FRONT = "fBumper";
    public const string UNLOCKED_F_BUMPER = "fBumper-";
    public const string BUMPER_REAR = "rBumper";
    public const string UNLOCKED_R_BUMPER = "rBumper-";

    /// <summary>
    /// Keys for running statistics; play time is kept as three separate counters for hours, minutes
    /// and seconds.
    /// </summary>
    public const string INCOME = "income";
    public const string DISTANCE = "distance";
    public const string PASSENGER = "passenger";
    public const string PLAYTIMEHOUR = "playtimehour";
    public const string PLAYTIMEMINUTE = "playtimeminute";
    public const string PLAYTIMESECOND = "playtimesecond";
    public const string MONEYSPENT = "moneyspent";
    public const string SPION = "spion";

    public const string PLAYER_NAME = "playername";

    /// <summary>
    /// Item selections default to id 0 when nothing is saved.
    /// </summary>
    public static int Livery
    {
        get
        {
            if (ES2.Exists(LIVERY))
                return ES2.Load<int>(LIVERY);
            else
                return 0;
        }
        set
        {
            ES2.Save(value, LIVERY);
        }
    }

    public static int Velg
    {
        get
        {
            if (ES2.Exists(VELG))
                return ES2.Load<int>(VELG);
            else
                return 0;
        }
        set
        {
            ES2.Save(value, VELG);
        }
    }

    /// <summary>
    /// The key is the prefix followed by the id as text, so id 3 reads "livery-3"; an id never
    /// saved reports locked.
    /// </summary>
    public static bool IsLiveryUnlocked(int id)
    {
        if (ES2.Exists(UNLOCKED_LIVERY + id))
            return ES2.Load<bool>(UNLOCKED_LIVERY + id);
        else
            return false;
    }
    /// <summary>
    /// The velg, klakson, telolet and bumper checks below follow the same prefix-plus-id lookup,
    /// each false by default.
    /// </summary>
    public static bool IsVelgUnlocked(int id)
    {
        if (ES2.Exists(UNLOCKED_VELG + id))
            return ES2.Load<bool>(UNLOCKED_VELG + id);
        else
            return false;
    }

    public static bool IsKlaksonUnlocked(int id)
    {
        if (ES2.Exists(UNLOCKED_KLAKSON + id))
            return ES2.Load<bool>(UNLOCKED_KLAKSON + id);
        else
            return false;
    }

    public static bool IsTeloletUnlocked(int id)
    {
        if (ES2.Exists(UNLOCKED_TELOLET + id))
            return ES2.Load<bool>(UNLOCKED_TELOLET + id);
        else
            return false;
    }

    public static bool IsFBumperUnlocked(int id)
    {
        if (ES2.Exists(UNLOCKED_F_BUMPER + id))
            return ES2.Load<bool>(UNLOCKED_F_BUMPER + id);
        else
            return false;
    }
    public static bool IsRBumperUnlocked(int id)
    {
        if (ES2.Exists(UNLOCKED_R_BUMPER + id))
            return ES2.Load<bool>(UNLOCKED_R_BUMPER + id);
        else
            return false;
    }

    #region Perlengkapan

    public static int Klakson
    {
        get
        {
            if (ES2.Exists(KLAKSON))
                return ES2.Load<int>(KLAKSON);
            else
                return 0;
        }
        set
        {
            ES2.Save(value, KLAKSON);
        }
    }

    /// <summary>
    /// The two telolet slots start on different ids, 0 here and 1 for TeloletB.
    /// </summary>
    public static int TeloletA
    {
        get
        {
            if (ES2.Exists(TELOLET_1))
                return ES2.Load<int>(TELOLET_1);
            else
                return 0;
        }
        set
        {
            ES2.Save(value, TELOLET_1);
        }
    }

    public static int TeloletB
    {
        get
        {
            if (ES2.Exists(TELOLET_2))
                return ES2.Load<int>(TELOLET_2);
            else
                return 1;
        }
        set
        {
            ES2.Save(value, TELOLET_2);
        }
    }

    /// <summary>
    /// Returns the saved id only while that id's unlock flag is true, otherwise -1, which also
    /// covers no saved selection: saved 2 with "strobo-2" false or absent gives -1. The setter
    /// saves any id without this check.
    /// </summary>
    public static int USED_STROBO
    {
        get
        {
            if (ES2.Exists(STROBO) && IsStroboUnlocked(ES2.Load<int>(STROBO)))
                return ES2.Load<int>(STROBO);
            else
                return -1;
        }
        set
        {
            ES2.Save(value, STROBO);
        }
    }

    public static bool IsStroboUnlocked(int id)
    {
        if (ES2.Exists(UNLOCKED_STROBO + id))
            return ES2.Load<bool>(UNLOCKED_STROBO + id);
        else
            return false;
    }

    /// <summary>
    /// Bumpers default to -1 when nothing is saved and, unlike USED_STROBO, are returned without an
    /// unlock check.
    /// </summary>
    public static int FRONT_BUMPER
    {
        get
        {
            if (ES2.Exists(BUMPER_FRONT))
                return ES2.Load<int>(BUMPER_FRONT);
            else
                return -1;
        }
        set
        {
            ES2.Save(value, BUMPER_FRONT);
        }
    }
    public static int REAR_BUMPER
    {
        get
        {
            if (ES2.Exists(BUMPER_REAR))
                return ES2.Load<int>(BUMPER_REAR);
            else
                return -1;
        }
        set
        {
            ES2.Save(value, BUMPER_REAR);
        }
    }
    /// <summary>
    /// IsSDD and SDD_Unlocked are separate entries; saving one neither reads nor changes the other.
    /// </summary>
    public static bool IsSDD
    {
        get
        {
            if (ES2.Exists(SDD))
                return ES2.Load<bool>(SDD);
            else
                return false;
        }
        set
        {
            ES2.Save(value, SDD);
        }
    }
    public static bool SDD_Unlocked
    {
        get
        {
            if (ES2.Exists(SDD_UNLOCKED))
                return ES2.Load<bool>(SDD_UNLOCKED);
            else
                return false;
        }
        set
        {
            ES2.Save(value, SDD_UNLOCKED);
        }
    }

    #endregion

    /// <summary>
    /// Defaults to 0 when no steering choice has been saved.
    /// </summary>
    public static int SteerInput
    {
        get
        {
            if (ES2.Exists(STEER))
                return ES2.Load<int>(STEER);
            else
                return 0;
        }
        set
        {
            ES2.Save(value, STEER);
        }
    }

    /// <summary>
    /// Kept under its own key, apart from the SDD flags.
    /// </summary>
    public static bool SHD_Upgraded
    {
        get
        {
            if (ES2.Exists(SHD_UPGRADED))
                return ES2.Load<bool>(SHD_UPGRADED);
            else
                return false;
        }
        set
        {
            ES2.Save(value, SHD_UPGRADED);
        }
    }
}
