/*
 * Holds the audio paths the game passes around as plain strings, grouped by folder: background
 * music under ccats/bgm, shared sounds under ccats/base, cooking and tool effects under
 * ccats/make, and voice lines under ccats/vo. Callers such as SoundView read a field and hand its
 * value to AudioManager.Instance.PlaySoundEffect, so changing a path here changes what every such
 * caller plays. Four static methods each build a fixed pool from the current field values and
 * return one entry at random. The fields are public, static and not readonly, so any code can
 * reassign one, and every later read and every pool built after that sees the new path.
 */
using UnityEngine;

/// <summary>
/// The class is not static, but every member is static, so nothing here needs or uses an instance.
/// </summary>
public class SoundConifgs
{

    //bgm
    public static string Bgm_make = "ccats/bgm/bgm_make";
    public static string Bgm_home = "ccats/bgm/bgm_home";

    public static string Sound_ClickBtn = string.Empty;
    public static string Sound_Select = string.Empty;
    public static string Sound_Unlock = string.Empty;

    /// <summary>
    /// Sound_reset's path ends in select rather than reset, so by the code a reset plays the base
    /// select clip.
    /// </summary>
    public static string Sound_reset = "ccats/base/select";
    public static string Sound_next = "ccats/base/next";
    public static string Sound_previous = "ccats/base/previous";
    public static string Sound_Bite = "ccats/base/bite";
    public static string Sound_Camera = "ccats/base/camera";
    public static string Sound_Drink = "ccats/base/drink";
    public static string Sound_Eat_cream = "ccats/base/eat_cream";

    /// <summary>
    /// Every path from here down to Sound_single_click shares the ccats/make prefix, so a clip
    /// moved to another folder needs its prefix edited on each field that names it.
    /// </summary>
    public static string Sound_monster_eat = "ccats/make/monster_eat";
    public static string Sound_plastic_bag = "ccats/make/plastic_bag";
    public static string Sound_shop_door_bell = "ccats/make/shop_door_bell";
    public static string Sound_bling = "ccats/make/bling";
    public static string Sound_bottle_open = "ccats/make/bottle_open";

    public static string Sound_alarm_warning = "ccats/make/alarm_warning";
    public static string Sound_bar_in = "ccats/make/bar_in";
    public static string Sound_bread_fall = "ccats/make/bread_fall";
    /// <summary>
    /// SoundView.onClick plays this path, so it is the button sound for every view derived from
    /// SoundView that calls onClick.
    /// </summary>
    public static string Sound_click_button = "ccats/make/click_button";
    public static string Sound_clock_wind_up = "ccats/make/clock_wind_up";
    public static string Sound_cut_food = "ccats/make/cut_food";

    public static string Sound_ding = "ccats/make/ding";
    public static string Sound_drag_corn = "ccats/make/drag_corn";
    public static string Sound_egg_break = "ccats/make/egg_break";
    public static string Sound_fall_down = "ccats/make/fall_down";
    public static string Sound_fall_water = "ccats/make/fall_water";
    public static string Sound_freezer_running = "ccats/make/freezer_running";
    public static string Sound_hit_glass = "ccats/make/hit_glass";
    public static string Sound_ice_craking = "ccats/make/ice_craking";
    public static string Sound_ice_fall = "ccats/make/ice_fall";
    public static string Sound_liquid_hit = "ccats/make/liquid_hit";
    public static string Sound_liquid_mix = "ccats/make/liquid_mix";
    /// <summary>
    /// Sound_loading_1 to Sound_loading_3 and Sound_loading are four separate fields, not an
    /// indexed set, so a caller picks one by its field name.
    /// </summary>
    public static string Sound_loading_1 = "ccats/make/loading_1";
    public static string Sound_loading_2 = "ccats/make/loading_2";
    public static string Sound_loading_3 = "ccats/make/loading_3";
    public static string Sound_loading = "ccats/make/loading";
    public static string Sound_magic_effect = "ccats/make/magic_effect";
    public static string Sound_moving_glass = "ccats/make/moving_glass";
    public static string Sound_open_close_door_cone = "ccats/make/open_close_door_cone";
    public static string Sound_open_close_door = "ccats/make/open_close_door";
    /// <summary>
    /// SoundView plays this same path from both onOpen and onClose, so opening and closing a view
    /// sound alike.
    /// </summary>
    public static string Sound_popup = "ccats/make/popup";
    public static string Sound_pour_cereal = "ccats/make/pour_cereal";
    public static string Sound_pour_corn_kernal = "ccats/make/pour_corn_kernal";
    public static string Sound_pour_corn_syrup = "ccats/make/pour_corn_syrup";
    public static string Sound_pour_flour = "ccats/make/pour_flour";
    public static string Sound_pouring_juice = "ccats/make/pouring_juice";
    public static string Sound_pouring_sauce = "ccats/make/pouring_sauce";
    public static string Sound_press_keyboard = "ccats/make/press_keyboard";
    public static string Sound_rolling_pin_fall = "ccats/make/rolling_pin_fall";
    public static string Sound_rolling_pin = "ccats/make/rolling_pin";
    public static string Sound_rubbing = "ccats/make/rubbing";
    public static string Sound_salt_shaker = "ccats/make/salt_shaker";
    public static string Sound_shake_bowl = "ccats/make/shake_bowl";
    public static string Sound_shake_sprinkles = "ccats/make/shake_sprinkles";
    public static string Sound_shake = "ccats/make/shake";
    public static string Sound_slide_sight = "ccats/make/slide_sight";
    public static string Sound_slushy_cup = "ccats/make/slushy_cup";
    public static string Sound_spoon_ice_cone = "ccats/make/spoon_ice_cone";
    public static string Sound_spoon_icecream = "ccats/make/spoon_icecream";
    public static string Sound_spoon = "ccats/make/spoon";
    public static string Sound_tool_slide = "ccats/make/tool_slide";
    public static string Sound_water_boiling = "ccats/make/water_boiling";
    public static string Sound_water_drop = "ccats/make/water_drop";


    /// <summary>
    /// These effects follow the same ccats/make prefix rule as the block above; the blank lines
    /// between groups make no difference to the code.
    /// </summary>
    public static string Sound_water_bubbles = "ccats/make/water_bubbles";
    public static string Sound_open_glass_cover = "ccats/make/open_glass_cover";
    public static string Sound_handeled_ice_crusher = "ccats/make/handeled_ice_crusher";
    public static string Sound_open_lid = "ccats/make/open_lid";
    public static string Sound_paper_tear = "ccats/make/paper_tear";
    public static string Sound_hit = "ccats/make/hit";
    /// <summary>
    /// Sound_loading_decoration is its own path and is not one of the numbered loading fields
    /// above.
    /// </summary>
    public static string Sound_loading_decoration = "ccats/make/loading_decoration";
    public static string Sound_butter_spray = "ccats/make/butter_spray";
    public static string Sound_fire = "ccats/make/fire";
    public static string Sound_punch = "ccats/make/punch";
    public static string Sound_pull_plasticwrap = "ccats/make/pull_plasticwrap";
    public static string Sound_fry_food = "ccats/make/fry_food";
    public static string Sound_street_crowd = "ccats/make/street_crowd";
    public static string Sound_pouring_soda = "ccats/make/pouring_soda";
    public static string Sound_coint = "ccats/make/coint";
    public static string Sound_ice_hit = "ccats/make/ice_hit";
    public static string Sound_burp = "ccats/make/burp";
    public static string Sound_claps = "ccats/make/claps";
    public static string Sound_single_click = "ccats/make/single_click";

    /// <summary>
    /// Voice line paths all sit under ccats/vo; some of them are also gathered into the random
    /// pools built by the methods at the end of the class.
    /// </summary>
    public static string Vo_home_them = "ccats/vo/home_them";
    public static string Vo_let_play = "ccats/vo/let_play";
    public static string Vo_choose_princess = "ccats/vo/choose_princess";
    public static string Vo_so_beautiful = "ccats/vo/so_beautiful";

    public static string Vo_galaxy_frappuccino = "ccats/vo/galaxy_frappuccino";
    public static string Vo_icecream_cupcake = "ccats/vo/icecream_cupcake";
    public static string Vo_icecream_sundae = "ccats/vo/icecream_sundae";
    public static string Vo_yogurt_swirl = "ccats/vo/yogurt_swirl";
    public static string Vo_icecream = "ccats/vo/icecream";
    public static string Vo_cupcakes_cute = "ccats/vo/cupcakes_cute";
    public static string Vo_sundae_lovely = "ccats/vo/sundae_lovely";

    public static string Vo_add_slushy_cup = "ccats/vo/add_slushy_cup";
    public static string Vo_dont_cut_fingers = "ccats/vo/dont_cut_fingers";
    public static string Vo_slushy_ready_soon = "ccats/vo/slushy_ready_soon";
    public static string Vo_pour_slushy_machine = "ccats/vo/pour_slushy_machine";

    public static string Vo_marshmallows_lovely = "ccats/vo/marshmallows_lovely";
    public static string Vo_yogurt_swirl_favorite_desserts = "ccats/vo/yogurt_swirl_favorite_desserts";
    public static string Vo_pile_yogurt_icecream = "ccats/vo/pile_yogurt_icecream";

    public static string Vo_see_all_cups = "ccats/vo/see_all_cups";
    public static string Vo_yogurt_swirl_available = "ccats/vo/yogurt_swirl_available";

    public static string Vo_begin_icecreams1 = "ccats/vo/begin_icecreams1";
    public static string Vo_begin_icecreams2 = "ccats/vo/begin_icecreams2";
    public static string Vo_choose_candy_syrup = "ccats/vo/choose_candy_syrup";
    public static string Vo_add_coloring = "ccats/vo/add_coloring";
    public static string Vo_galaxy_frappuccino_beautiful = "ccats/vo/galaxy_frappuccino_beautiful";
    public static string Vo_dont_forget_lid_on = "ccats/vo/dont_forget_lid_on";
    public static string Vo_choose_straw = "ccats/vo/choose_straw";
    public static string Vo_make_cake_icecream = "ccats/vo/make_cake_icecream";
    public static string Vo_dye_mixture_color = "ccats/vo/dye_mixture_color";
    public static string Vo_make_unicorn_horn = "ccats/vo/make_unicorn_horn";
    public static string Vo_icecream_maker_ready = "ccats/vo/icecream_maker_ready";
    public static string Vo_all_fancy_sprinkles = "ccats/vo/all_fancy_sprinkles";
    public static string Vo_assemble_icecream_maker = "ccats/vo/assemble_icecream_maker";
    public static string Vo_cut_fruits_first = "ccats/vo/cut_fruits_first";
    public static string Vo_icecream_soda = "ccats/vo/icecream_soda";
    public static string Vo_icecreamcake_so_yummy = "ccats/vo/icecreamcake_so_yummy";
    public static string Vo_make_icecream_maker = "ccats/vo/make_icecream_maker";

    public static string Vo_yummy_pizza_lunch = "ccats/vo/yummy_pizza_lunch";
    public static string Vo_make_pizza_shape = "ccats/vo/make_pizza_shape";
    public static string Vo_choose_shape_pizza = "ccats/vo/choose_shape_pizza";
    public static string Vo_cut_pizza_8slices = "ccats/vo/cut_pizza_8slices";

    public static string Vo_corndog_popular = "ccats/vo/corndog_popular";
    public static string Vo_make_corndog_maker = "ccats/vo/make_corndog_maker";
    public static string Vo_lovely_sticks_choose = "ccats/vo/lovely_sticks_choose";
    public static string Vo_pour_mixture_corndog_maker = "ccats/vo/pour_mixture_corndog_maker";
    public static string Vo_which_sprinkles_favorite = "ccats/vo/which_sprinkles_favorite";
    public static string Vo_dec_sidedish = "ccats/vo/dec_sidedish";
    public static string Vo_dec_sauce = "ccats/vo/dec_sauce";

    public static string Vo_sushi_burgers_popular = "ccats/vo/sushi_burgers_popular";
    public static string Vo_make_together = "ccats/vo/make_together";
    public static string Vo_make_desserts_together = "ccats/vo/make_desserts_together";
    public static string Vo_choose_meat_grill = "ccats/vo/choose_meat_grill";


    /// <summary>
    /// One declaration with a shared public static string modifier lists the rest of the voice
    /// paths, separated by commas and closed by the single semicolon after Vo_kids_laughing2; a new
    /// entry inside the list needs a trailing comma, since a semicolon would end the declaration
    /// there. Vo_choose0 to Vo_choose4 are plain fields, not an array, so a caller cannot pick one
    /// by number without its own lookup.
    /// </summary>
    public static  string
        Vo_choose0 = "ccats/vo/choose_donuts",
        Vo_choose1 = "ccats/vo/choose_candyapple",
        Vo_choose2 = "ccats/vo/choose_rockcandy",
        Vo_choose3 = "ccats/vo/choose_gummycandy",
        Vo_choose4 = "ccats/vo/choose_lollipops",

        Vo_candyapple = "ccats/vo/candyapple",
        Vo_donut = "ccats/vo/donut",
        Vo_make_food_giltter = "ccats/vo/make_food_giltter",
        Vo_rockcandies = "ccats/vo/rockcandies",

        Vo_gummycandies = "ccats/vo/gummycandies",
        Vo_lollipops = "ccats/vo/lollipops",
        Vo_lollipop2 = "ccats/vo/lollipop2",
        Vo_pour_donut_mixture = "ccats/vo/pour_donut_mixture",
        Vo_dye_donuts_mixture_colors = "ccats/vo/dye_donuts_mixture_colors",

        Vo_lovely_donut_molds = "ccats/vo/lovely_donut_molds",
        Vo_add_colored_mold = "ccats/vo/add_colored_mold",
        Vo_make_frosty = "ccats/vo/make_frosty",
        Vo_fancy_glitters = "ccats/vo/fancy_glitters",
        Vo_favorite_decorate_donut = "ccats/vo/favorite_decorate_donut",
        Vo_eat_serve = "ccats/vo/eat_serve",
        Vo_rockcandy_ready_soon = "ccats/vo/rockcandy_ready_soon",

        Vo_candy_molds_cute = "ccats/vo/candy_molds_cute",
        Vo_spoon_candies = "ccats/vo/spoon_candies",
        Vo_more_candies = "ccats/vo/more_candies",
        Vo_so_many_candies = "ccats/vo/so_many_candies",
        Vo_perfect = "ccats/vo/perfect",
        Vo_tap_enjoy_food = "ccats/vo/tap_enjoy_food",


        Vo_lollipop_molds_lovely = "ccats/vo/lollipop_molds_lovely",
        Vo_choosesparkle_lollipops = "ccats/vo/choosesparkle_lollipops",
        Vo_smells_good = "ccats/vo/smells_good",


        Vo_ah_ha = "ccats/vo/ah_ha",
        Vo_know_what_want = "ccats/vo/know_what_want",
        Vo_oh_yeah = "ccats/vo/oh_yeah",
        Vo_uh_huh = "ccats/vo/uh_huh",
        Vo_yo_ho = "ccats/vo/yo_ho",

        Vo_pour_icecream_mold = "ccats/vo/pour_icecream_mold",
        Vo_make_icy_slushy_cream = "ccats/vo/make_icy_slushy_cream",
        Vo_bake_food_30minutes = "ccats/vo/bake_food_30minutes",
        Vo_cant_wait_try = "ccats/vo/cant_wait_try",
        Vo_cant_wait_try2 = "ccats/vo/cant_wait_try2",
        choose_foods = "ccats/vo/choose_foods",

        Vo_which_food_try = "ccats/vo/which_food_try",
        Vo_choose_fancy_cups = "ccats/vo/choose_fancy_cups",

        Vo_choose_glow_straw = "ccats/vo/choose_glow_straw",

        Vo_delicious = "ccats/vo/delicious",
        Vo_dye_cake_mixture_fluorescent = "ccats/vo/dye_cake_mixture_fluorescent",
        Vo_fabulous = "ccats/vo/fabulous",
        Vo_finish_pattern = "ccats/vo/finish_pattern",

        Vo_glow_cotton_candy_cool = "ccats/vo/glow_cotton_candy_cool",
        Vo_glow_cotton_candy = "ccats/vo/glow_cotton_candy",
        Vo_glow_cupcake_happiness = "ccats/vo/glow_cupcake_happiness",
        Vo_glow_cupcake = "ccats/vo/glow_cupcake",
        Vo_Glow_dark_party = "ccats/vo/Glow_dark_party",

        Vo_glow_icecream_lovely = "ccats/vo/glow_icecream_lovely",
        Vo_glow_icecream = "ccats/vo/glow_icecream",
        Vo_glow_milkshake = "ccats/vo/glow_milkshake",

        Vo_beautiful = "ccats/vo/beautiful",
        Vo_good_job = "ccats/vo/good_job",
        Vo_good = "ccats/vo/good",
		

		Vo_great_choice = "ccats/vo/great_choice",
        Vo_great_job = "ccats/vo/great_job",
        Vo_great = "ccats/vo/great",
        Vo_hi = "ccats/vo/hi",
        Vo_hi2 = "ccats/vo/hi2",
        Vo_hello = "ccats/vo/hello",
        Vo_thankyou = "ccats/vo/thankyou",
        Vo_notbad = "ccats/vo/notbad",
        Vo_creative = "ccats/vo/creative",
        
        Vo_having_fun_party = "ccats/vo/having_fun_party",
        Vo_how_make_desserts = "ccats/vo/how_make_desserts",
        Vo_icecream_balls_collapse = "ccats/vo/icecream_balls_collapse",
        Vo_icecream_cone_ready_soon = "ccats/vo/icecream_cone_ready_soon",
        Vo_keep_stir_smooth = "ccats/vo/keep_stir_smooth",
        Vo_keep_stir = "ccats/vo/keep_stir",
        Vo_make_milkshake = "ccats/vo/make_milkshake",
        Vo_make_with_fluorescent_icrecream = "ccats/vo/make_with_fluorescent_icrecream",
        Vo_make_with_fluorescent = "ccats/vo/make_with_fluorescent",
        Vo_many_glow_things = "ccats/vo/many_glow_things",
        Vo_new_message = "ccats/vo/new_message",
        Vo_nice = "ccats/vo/nice",
        Vo_party_so_cool = "ccats/vo/party_so_cool",
        Vo_party_start_tonight = "ccats/vo/party_start_tonight",
        Vo_pour_cake_mixture_cup = "ccats/vo/pour_cake_mixture_cup",
        Vo_pour_icecream_mixture_mold = "ccats/vo/pour_icecream_mixture_mold",
        Vo_sieve_flour = "ccats/vo/sieve_flour",
        Vo_so_many_flavors = "ccats/vo/so_many_flavors",
        Vo_start_new_flavor = "ccats/vo/start_new_flavor",
        Vo_start_right_now = "ccats/vo/start_right_now",
        Vo_such_glow_decorations = "ccats/vo/such_glow_decorations",
        Vo_sweet = "ccats/vo/sweet",
        Vo_talented = "ccats/vo/talented",
        Vo_time_decorate = "ccats/vo/time_decorate",
        Vo_try_automatic_mixer = "ccats/vo/try_automatic_mixer",
        Vo_try_mini_processor = "ccats/vo/try_mini_processor",

        Vo_well_done = "ccats/vo/well_done",
        Vo_yummy = "ccats/vo/yummy",
        Vo_kids_laughing1 = "ccats/vo/kids_laughing1",
        Vo_kids_laughing2 = "ccats/vo/kids_laughing2";


    /// <summary>
    /// Returns one of twelve voice paths with equal odds of 1 in 12, mixing praise words with short
    /// reactions such as Vo_ah_ha and Vo_yo_ho; a new array is built on every call, so a field
    /// reassigned at runtime is picked up on the next call.
    /// </summary>
    public static string GreateChoice()
    {
        // The order of the entries decides which index gives which clip: index 0 gives Vo_great
        // and index 11 gives Vo_yo_ho.
        string[] soundList = new string[] { 
                Vo_great,
                Vo_great_choice,

                Vo_fabulous,
                Vo_nice,
                Vo_talented,
                Vo_good, 
        
                Vo_delicious, 
                Vo_ah_ha,
                Vo_know_what_want,
                Vo_oh_yeah,	
                Vo_uh_huh, 
                Vo_yo_ho,
        };
        // With int arguments, UnityEngine.Random.Range excludes the upper bound, so index runs
        // from 0 to 11 and covers all twelve entries. The 12 is not tied to soundList.Length:
        // adding an entry without raising it means the new clip is never picked, and removing one
        // lets index 11 fall outside the array and throw.
        int index = UnityEngine.Random.Range(0, 12);

        return soundList[index];
    }

    /// <summary>
    /// Uses the same selection as GreateChoice over a different twelve-entry pool; Vo_great,
    /// Vo_fabulous, Vo_nice, Vo_talented, Vo_good and Vo_delicious appear in both pools.
    /// </summary>
    public static string GoodJob()
    {
        // The same index gives different clips in each pool: index 6 returns Vo_yummy here, while
        // index 6 in GreateChoice returns Vo_delicious.
        string[] soundList = new string[] { 
                Vo_great,
                Vo_sweet,
                Vo_fabulous,
                Vo_nice,
                Vo_talented,
                Vo_good, 
        
                Vo_yummy,
                Vo_delicious,
                Vo_good_job,
                Vo_beautiful,
                Vo_kids_laughing1,
                Vo_kids_laughing2,
               
        };
        // The bound is exclusive, as above, so 12 matches the twelve listed entries and gives each
        // a 1 in 12 chance; keep the bound and the list length in step when editing.
        int index = UnityEngine.Random.Range(0, 12);

        return soundList[index];
    }

    /// <summary>
    /// Picks Vo_hi, Vo_hi2 or Vo_hello, each with a 1 in 3 chance.
    /// </summary>
    public static string Hi()
    {
        string[] soundList = new string[] { 
                Vo_hi,
                Vo_hi2,
                Vo_hello,
        };
        // Range(0, 3) yields 0, 1 or 2; for example, 2 selects Vo_hello.
        int index = UnityEngine.Random.Range(0, 3);

        return soundList[index];
    }

    /// <summary>
    /// Picks among Vo_thankyou, Vo_notbad and Vo_creative with equal odds, so a call returns
    /// Vo_thankyou about one time in three.
    /// </summary>
    public static string Thanks() 
    {
        string[] soundList = new string[] { 
                Vo_thankyou,
                Vo_notbad,
                Vo_creative,
        };
        // The bound 3 equals the pool length here too, and the two must change together.
        int index = UnityEngine.Random.Range(0, 3);

        return soundList[index];
    }
}
