/*
 * Groups the game's shared enumerations inside one class, reached as Enums.WorldLevels,
 * Enums.TypeOfFilesForDownload and so on.
 */
using UnityEngine;

public class Enums : MonoBehaviour {

    public enum Worlds {
        WORLD_ONE,
        WORLD_TWO,
        WORLD_THREE
    }

    // Moguce vrijednosti level za mijenjanje u GeneralSettings
    public enum WorldLevels {
        LEVEL_1,
        LEVEL_2,
        LEVEL_2_TA,
        LEVEL_3,
        LEVEL_3_TA,
        LEVEL_4,
        LEVEL_4_TA,
        LEVEL_5,
        LEVEL_5_TA,

        /// <summary>
        /// Numbering restarts for each world: LEVEL_6 equals LEVEL_1 (0), LEVEL_6_TA equals LEVEL_2
        /// (1), and LEVEL_7 is 2 like LEVEL_2_TA, so a value names a level only together with its
        /// world.
        /// </summary>
        LEVEL_6 = 0,
        LEVEL_6_TA = 1,
        LEVEL_7,
        LEVEL_7_TA,
        LEVEL_8,
        LEVEL_8_TA,
        LEVEL_9,
        LEVEL_9_TA,
        LEVEL_10,
        LEVEL_10_TA,

        /// <summary>
        /// The third world restarts the same way, running from 0 up to LEVEL_15_TA at 9.
        /// </summary>
        LEVEL_11 = 0,
        LEVEL_11_TA = 1,
        LEVEL_12,
        LEVEL_12_TA,
        LEVEL_13,
        LEVEL_13_TA,
        LEVEL_14,
        LEVEL_14_TA,
        LEVEL_15,
        LEVEL_15_TA,

        /// <summary>
        /// Kept apart from 0–9 so it never matches a real level.
        /// </summary>
        NULL = 100
    }

    public enum IsLevelLocked {
        LOCKED,
        UNLOCKED
    }

    public enum NumberOfGames {
        GAME_ONE = 1,
        GAME_TWO = 2,
        GAME_THREE = 3,
        GAME_FOUR = 4,
        GAME_FIVE = 5,
        GAME_SIX = 6,
        /// <summary>
        /// GAME_TA and GAME_TUTORIAL share the value 1 with GAME_ONE, so they compare equal.
        /// </summary>
        GAME_TA = 1,
        GAME_TUTORIAL = 1
    }

    public enum NumberOfHiddenObjectsInGame {
        HO_GAME_ONE = 4,
        HO_GAME_TWO = 6,
        HO_GAME_THREE = 8,
        HO_GAME_FOUR = 10,
        HO_GAME_FIVE = 12,
        HO_GAME_SIX = 12,
        HO_GAME_TUTORIAL = 6
    }

    public enum CharacterMenuPhases {
        SHOW_1,
        SHOW_2,
        SHOW_3,
        SHOW_4,
        SHOW_5
    }

    public enum TutorialPhases {
        HIDDEN_OBJECTS,
        HINT,
        ZOOM_IN,
        PAN,
        ZOOM_OUT,
        DEFAULT
    }

    public enum TypeOfFilesForDownload {
        CROSSPROMO_JSON,
        CROSSPROMO_AB,
        ADS_JSON,
        SCENE
    }
}
