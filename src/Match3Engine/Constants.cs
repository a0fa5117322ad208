/*
 * Gathers shared compile-time values: string names for templates, animation states and sounds,
 * numeric tuning values, and two static lookup dictionaries. COLLECT_CHIP_LOC maps integer ids to
 * localization keys; its keys are sparse (0–6, 10, 12, 13, 16, 17, 21–25, 29, 40–47, 51, 55, 56,
 * 301), so reading an absent id such as 7 with the indexer throws KeyNotFoundException.
 * CoinsForBomb maps ids 21–25 to 1, 1, 2, 3, 4; for example, id 24 gives 3. Being static fields
 * rather than const, the two dictionaries and TRANSPARENT_COLOR (white with zero alpha) are
 * created once when the class is first used and are shared by every caller.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Match3Engine
{
    /// <summary>
    /// Class contains all constants, templates, prefab name.
    /// </summary>
    public static class Constants
    {
        #region TEMPLATES
        /// <summary>
        /// Callers receive only the string text, so editing a value here changes what every user of
        /// the constant names, while renaming the constant leaves that text unchanged.
        /// </summary>
        public const string EMPTY_SLOT = "SlotEmpty";
        /// fx
        public const string WATER = "Water";
        public const string PHOTO = "Photo";
        public const string FIELD_BORDER = "FieldBorder";
        /// chips
        public const string BERRY = "Berry";
        public const string BERRYWS = "BerryWS";
        public const string RAINBOW = "Rainbow";
        /// <summary>
        /// The text differs from the name: BOMB holds "Bomb_R", and BOMB_ROCKET and ROCKET are two
        /// further distinct strings.
        /// </summary>
        public const string BOMB = "Bomb_R";
        public const string BOMB_ROCKET = "Bomb_Rocket";
        public const string ROCKET = "Rocket";
        /// environments
        public const string WALL = "Wall";
        /// <summary>
        /// Grass is the only template constant with a mixed-case name; its text "Grass" is distinct
        /// from EASTERGRASS's "EasterGrass".
        /// </summary>
        public const string Grass = "Grass";
        public const string BLOCK = "Block";
        public const string COLOR_BLOCK = "ColorBlock";
        public const string STONE = "Stone";
        public const string BOTTLE = "Bottle";
        public const string FRUITBOX = "Fruitbox";
        public const string GARDENBOX = "GardenBox";
        public const string COLLECTOR = "Collector";
        public const string YOGURT = "Yogurt";
        public const string PORTAL = "Portal";
        public const string GROUND = "Ground";
        public const string EASTERGRASS = "EasterGrass";
        public const string EMPTY_CHIP = "EmptyChip";
        /// <summary>
        /// JAM and JAM_BEAR hold "Juice" and "JuiceBear", not text matching their names.
        /// </summary>
        public const string JAM = "Juice";
        public const string JAM_BEAR = "JuiceBear";
        public const string CAP = "Cap";
        public const string UMBRELLA = "Umbrella";
        public const string ICE = "Ice";
        public const string SOIL = "Soil";
        public const string NUT = "Nut";
        public const string SHOVEL = "Shovel";
        public const string LOCK = "Lock";
        public const string TRANSPORTER = "Transporter";
        public const string LIZARD_HOLE = "LizardHole";
        public const string LIZARD = "Lizard";
        public const string TURTLE = "Turtle";
        public const string COLOR_BOTTLE = "ColorBottle";
        public const string SNAIL = "Snail";
        public const string ANIMAL = "Animal";
        public const string ANIMAL_ROAD = "AnimalRoad";
        /// abilities
        public const string SWAP_CHIP_EFFECT = "MatchEffect";
        public const string POKE_CHIP_EFFECT = "PokeEffect";
        public const string LOCK_ABILITY = "LockAbility";
        #endregion
        #region ANIMATION_HASH
        /// template animation
        public const string CHIP_APPEAR_ANIM = "Appear";
        /// <summary>
        /// CHIP_DESTROY_ANIM, ROLLER_DESTROY_ANIM, BLOCK_DESTROY_ANIM, STONE_DESTROY_ANIM,
        /// HONEY_DESTROY_ANIM, COLOR_BOX_DESTROY_ANIM and GRASS_DESTROY_ANIM all hold "Destroy", so
        /// they compare equal, and two of them cannot be case labels in one switch without a
        /// duplicate-label compile error.
        /// </summary>
        public const string CHIP_DESTROY_ANIM = "Destroy";
        public const string CHIP_IDLE_ANIM = "Idle";
        public const string CHIP_FALL_ANIM = "Fall";
        public const string CHIP_FADEIN_ANIM = "FadeIn";
        public const string CHIP_FADEOUT_ANIM = "FadeOut";
        public const string CHIP_BUMPDOWN_ANIM = "BumpDown";
        public const string CHIP_HINT_ANIM = "Hint";
        /// <summary>
        /// Same text, "Locked", as LOCK_ABILITY_TAP_ANIM below.
        /// </summary>
        public const string CHIP_LOCKED_ANIM = "Locked";
        public const string CHIP_DEFEAT_ANIM = "Defeat";
        public const string CHIP_PORTALIN_ANIM = "PortalIn";
        public const string CHIP_PORTALOUT_ANIM = "PortalOut";
        public const string CHIP_TAP_ANIM = "ChipTapSquash";
        /// <summary>
        /// One failed-match name per direction; the four differ only in the trailing Down, Up, Left
        /// or Right.
        /// </summary>
        public const string CHIP_MATCH_FAIL_DOWN = "ChipMatchFailDown";
        public const string CHIP_MATCH_FAIL_UP = "ChipMatchFailUp";
        public const string CHIP_MATCH_FAIL_LEFT = "ChipMatchFailLeft";
        public const string CHIP_MATCH_FAIL_RIGHT = "ChipMatchFailRight";
        /// <summary>
        /// The _T and _D pairs are separate strings for horizontal and vertical matches; nothing
        /// here relates the two suffixes.
        /// </summary>
        public const string CHIP_MATCH_HORIZONTAL_T = "ChipMatchHorizontal_T";
        public const string CHIP_MATCH_VERTICAL_T = "ChipMatchVertical_T";
        public const string CHIP_MATCH_HORIZONTAL_D = "ChipMatchHorizontal_D";
        public const string CHIP_MATCH_VERTICAL_D = "ChipMatchVertical_D";
        /// environment's animation
        public const string CAT_THIEVE_ANIM = "Thieve";
        public const string CAT_STAN_ANIM = "Stan";
        public const string CAT_STAN_OFF_ANIM = "StanOff";
        public const string ROLLER_MOVE_ANIM = "Move";
        public const string ROLLER_DESTROY_ANIM = "Destroy";
        public const string BLOCK_DESTROY_ANIM = "Destroy";
        /// <summary>
        /// BOTTLE_DAMAGE_ANIM and COLOR_BOX_DAMAGE_ANIM share the text "Damage".
        /// </summary>
        public const string BOTTLE_DAMAGE_ANIM = "Damage";
        public const string STONE_DESTROY_ANIM = "Destroy";
        public const string HONEY_DESTROY_ANIM = "Destroy";
        public const string COLOR_BOX_DESTROY_ANIM = "Destroy";
        public const string COLOR_BOX_DAMAGE_ANIM = "Damage";
        public const string GRASS_DESTROY_ANIM = "Destroy";
        /// <summary>
        /// Snail names carry a "Snail" prefix, so unlike the shared "Destroy" names they do not
        /// equal other constants; SNAIL_SHOW_ANIM holds "SnailUnhide".
        /// </summary>
        public const string SNAIL_IDLE_ANIM = "SnailIdle";
        public const string SNAIL_TREMOR_ANIM = "SnailTremor";
        public const string SNAIL_MOVE_ANIM = "SnailMove";
        public const string SNAIL_HIDE_ANIM = "SnailHide";
        public const string SNAIL_SHOW_ANIM = "SnailUnhide";
        /// ability animation
        public const string LOCK_ABILITY_TAP_ANIM = "Locked";
        public const string TAP_ANIM = "TapAnim";
        /// special chip's animation
        public const string BOMB_R0_DESTROY_ANIM = "Destroy_Bomb_R0";
        #endregion
        #region SOUNDS
        /// common
        public const string COINS_ADD_SOUND = "CoinsAdd";
        /// <summary>
        /// COIN_ADD_SOUND and COINS_ADD_SOUND differ by a single letter in both name and text, so
        /// they are different strings.
        /// </summary>
        public const string COIN_ADD_SOUND = "CoinAdd";
        /// <summary>
        /// KEY_ADD_SOUND and KEY_ADD_SOUND_2 hold "GetCoin" and "GetCoin2"; their text differs from
        /// their names.
        /// </summary>
        public const string KEY_ADD_SOUND = "GetCoin";
        public const string KEY_ADD_SOUND_2 = "GetCoin2";
        public const string MATCH_FLY = "MatchFly";
        /// chips
        public const string RAINBOW_COLLECT_TILES_SOUND = "CollectTiles";
        public const string RAINBOW_COLLECT_ENERGY_SOUND = "CollectEnergy";
        public const string TRANSPORTER_MOVE_SOUND = "TransporteMove";
        /// abilities
        public const string BROOM_USE_SOUND = "BroomUse";
        public const string YOU_WIN_SOUND = "YouWin";
        public const string YOU_LOSE_SOUND = "YouLose";
        public const string MENU_MUSIC_SOUND = "Menu";
        public const string FIELD_MUSIC_SOUND = "Field";
        public const string SWAP_FAILED_SOUND = "SwapFailed";
        public const string SWAP_SUCCESS_SOUND = "SwapSuccess";
        public const string TILE_FALL_SOUND = "Tilefall";
        /// <summary>
        /// Unlike most sound names, this text and AMAZING_SOUND's are lower case with underscores.
        /// </summary>
        public const string TILE_APPEAR_SOUND = "tile_fruit_fall";
        public const string SHUFFLE_SOUND = "Shuffle";
        public const string STEPS_OVER_SOUND = "StepsOver";
        public const string LEVEL_COMPLETE_SOUND = "LevelComplete";
        public const string TILES_COLLECTED = "TilesCollected";
        public const string TILE_TAP_SOUND = "TileTap";
        public const string CANT_MOVE_SOUND = "CantMove";
        public const string AMAZING_SOUND = "amazing_pop";
        #endregion
        //! Default layer order
        public const int DEFAULT_RENDER_LAYER_ORDER = 20;
        //! Slot Constants
        public const float SLOT_DISTANCE = 0.855f;
        public const float SLOT_IMG_REF_SIZE = 135f;
        //! Dict for Collect Chip String Loc
        public static Dictionary<int, string> COLLECT_CHIP_LOC = new Dictionary<int, string>
        {
            { 0, "CollectCherry"},
            { 1, "CollectApple" },
            { 2, "CollectBilberry" },
            { 3, "CollectLemon" },
            { 4, "CollectGrape" },
            { 5, "CollectRasberry" },
            { 10, "CollectPhoto" },
            { 6, "CollectNut" },
            { 51, "CollectShovel" },
            { 12, "CollectCoins" },
            { 13, "CollectLadybug" },
            { 16, "CollectHoney" },
            { 17, "CollectColorBlock" },
            { 21, "CollectPomegranate"},
            { 22, "CollectWatermelon"},
            { 23, "CollectPumpkin"},
            { 24, "CollectTNTBarrel"},
            { 25, "CollectFruitMix"},
            { 40, "CherryStar"},
            { 41, "AppleStar" },
            { 42, "BilberryStar"},
            { 43, "LemonStar" },
            { 44, "GrapeStar" },
            { 45, "RaspberryStar" },
            { 46, "PhotoStar" },
            { 29, "CollectColorBottle" },
            { 47, "CollectBerriesWithStar" },
            { 55, "CollectAnimalTarget" },
            { 301, "CollectGrassTarget" },
            { 56, "CollectUmbrella" }
        };
        //! Dict for Coins(Energy) for a Bomb
        public static Dictionary<int, int> CoinsForBomb = new Dictionary<int, int>
        {
            { 21, 1 },
            { 22, 1 },
            { 23, 2 },
            { 24, 3 },
            { 25, 4 },
        };
        //! Set Color to
        public static Color TRANSPARENT_COLOR = new Color(1.0f, 1.0f, 1.0f, 0.0f);

        //! Photo Collect Loc
        public const string COLLECT_PHOTOFRAG_LOC = "CollectGnome";
        /// <summary>
        /// The photo-fragment keys hold "CollectGnome" and "CollectBunnyPhoto", and
        /// COLLECT_HONEY_LOC below holds "ClearHoney", so loc names and texts do not line up one to
        /// one.
        /// </summary>
        public const string COLLECT_PHOTOFRAG_BUNNY_LOC = "CollectBunnyPhoto";
        public const string COLLECT_JAM_LOC = "CollectJam";
        public const string COLLECT_JAMBEAR_LOC = "CollectJamBear";
        public const string COLLECT_HONEY_LOC = "ClearHoney";
        public const string COLLECT_LIZARD_LOC = "CollectLizards";
        public const string COLLECT_TURTLE_LOC = "CollectTurtle";
        public const string COLLECT_BUBBLE_LOC = "CollectBubble";
        public const string COLLECT_SNAIL_LOC = "CollectSnail";
        public const string COLLECT_FRUITSBASKET_LOC = "CollectBasket";
        // berries have ids from 0 to 5 in sprite renderer
        public const int BERRY_MAX_ID = 5;
        //! Special Constants for Bomb, Barrel and Other Bombs.
        public const int BOMB_BARREL_RADIUS = 4;
        /// <summary>
        /// Equal to BOMB_BARREL_RADIUS (4) but a separate constant, so changing one leaves the
        /// other at 4.
        /// </summary>
        public const int BOMB_MAX_RADIUS = 4;
        /// <summary>
        /// BOMBS_MAX_CHAIN is an int while the boost beside it is a float, so arithmetic mixing the
        /// two yields a float; for example, 5 * 1.5f = 7.5f.
        /// </summary>
        public const int BOMBS_MAX_CHAIN = 5;
        public const float BOMBS_CHAIN_ENERGY_BOOST = 1.5f;
        //! Fruit Box Constants
        public const int FRUITBOX_CHIP_CHANGE_COUNT = 5;
        /// <summary>
        /// The fruit box and garden box constants hold the same values (5 and 3) but are
        /// independent, so changing one box type's values does not affect the other.
        /// </summary>
        public const int FRUITBOX_MAX_LEVEL = 3;
        //! Garden Box Constants
        public const int GARDENBOX_CHIP_CHANGE_COUNT = 5;
        public const int GARDENBOX_MAX_LEVEL = 3;
        //! Wait For Bomb Appear under Other Bombs Effect
        public const float WAIT_BOMB_APPEAR_EFFECT = 0.6f;
        //! Color for Color Bottle / Box Constants
        public const int OUT_OF_RANGE_COLOR = -1;
        /// <summary>
        /// OUT_OF_RANGE_COLOR above is negative, so it never equals a valid zero-based index; the
        /// unfilling speed (15) is three times the filling speed (5).
        /// </summary>
        public const float COLOR_BOTTLE_FILLING_SPEED = 5.0f;
        public const float COLOR_BOTTLE_UNFILLING_SPEED = 15.0f;
    }
}
