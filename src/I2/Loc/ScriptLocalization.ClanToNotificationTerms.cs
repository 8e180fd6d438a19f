/*
 * Exposes localized UI text as static read-only string properties of ScriptLocalization. Each
 * property covers one term, from clan ranks and regions through notification opt-in prompts. Every
 * getter makes the same call, Get with its key and the fixed arguments true, 0, true, false, null,
 * null, so terms differ only by key. Nothing is cached. Each read runs Get again, so callers that
 * want text to follow whatever Get currently returns should read the property again rather than
 * keep an earlier result. No getter depends on another, so they can be read in any order.
 */
using I2.Loc;

namespace I2.Loc
{
	public static partial class ScriptLocalization
	{
		/// <summary>
		/// The string literal, not the property name, picks the term, so renaming the property
		/// leaves the lookup unchanged. Editing the literal silently points the property at a
		/// different term.
		/// </summary>
		public static string clan_rank_leader { get { return Get ("clan_rank_leader", true, 0, true, false, null, null); } }
		public static string clan_rank_master { get { return Get ("clan_rank_master", true, 0, true, false, null, null); } }
		public static string clan_rank_member { get { return Get ("clan_rank_member", true, 0, true, false, null, null); } }
		public static string clan_rank_recruit { get { return Get ("clan_rank_recruit", true, 0, true, false, null, null); } }
		/// <summary>
		/// Properties are ordered by key text, which keeps a new key's place predictable. A term
		/// added here needs a literal that matches its stored key character for character.
		/// </summary>
		public static string clan_recommend { get { return Get ("clan_recommend", true, 0, true, false, null, null); } }
		public static string clan_refill { get { return Get ("clan_refill", true, 0, true, false, null, null); } }
		/// <summary>
		/// Seven region properties, one per key. Code that turns a region into display text must
		/// use exactly one of these accessors or call Get with the same key.
		/// </summary>
		public static string clan_region_africa { get { return Get ("clan_region_africa", true, 0, true, false, null, null); } }
		public static string clan_region_asia { get { return Get ("clan_region_asia", true, 0, true, false, null, null); } }
		public static string clan_region_europe { get { return Get ("clan_region_europe", true, 0, true, false, null, null); } }
		public static string clan_region_intl { get { return Get ("clan_region_intl", true, 0, true, false, null, null); } }
		public static string clan_region_north_america { get { return Get ("clan_region_north_america", true, 0, true, false, null, null); } }
		public static string clan_region_oceania { get { return Get ("clan_region_oceania", true, 0, true, false, null, null); } }
		public static string clan_region_south_america { get { return Get ("clan_region_south_america", true, 0, true, false, null, null); } }
		/// <summary>
		/// The clan_request family shares a prefix but has separate keys. Each returns its own
		/// string, with no composition or shared formatting between them.
		/// </summary>
		public static string clan_request { get { return Get ("clan_request", true, 0, true, false, null, null); } }
		public static string clan_request_fulfilled { get { return Get ("clan_request_fulfilled", true, 0, true, false, null, null); } }
		public static string clan_request_help { get { return Get ("clan_request_help", true, 0, true, false, null, null); } }
		public static string clan_request_join { get { return Get ("clan_request_join", true, 0, true, false, null, null); } }
		public static string clan_request_timer { get { return Get ("clan_request_timer", true, 0, true, false, null, null); } }
		public static string clan_requested_item { get { return Get ("clan_requested_item", true, 0, true, false, null, null); } }
		public static string clan_search { get { return Get ("clan_search", true, 0, true, false, null, null); } }
		public static string clan_top_contributors { get { return Get ("clan_top_contributors", true, 0, true, false, null, null); } }
		public static string clan_unavailable { get { return Get ("clan_unavailable", true, 0, true, false, null, null); } }
		public static string clan_update_confirm { get { return Get ("clan_update_confirm", true, 0, true, false, null, null); } }
		/// <summary>
		/// The clan_warning_* getters go through the same Get call as ordinary labels. Nothing
		/// marks them as warnings apart from the key text.
		/// </summary>
		public static string clan_warning_another { get { return Get ("clan_warning_another", true, 0, true, false, null, null); } }
		public static string clan_warning_connection { get { return Get ("clan_warning_connection", true, 0, true, false, null, null); } }
		public static string clan_warning_create { get { return Get ("clan_warning_create", true, 0, true, false, null, null); } }
		public static string clan_warning_gold { get { return Get ("clan_warning_gold", true, 0, true, false, null, null); } }
		public static string clan_warning_leader_leaving { get { return Get ("clan_warning_leader_leaving", true, 0, true, false, null, null); } }
		public static string clan_warning_words { get { return Get ("clan_warning_words", true, 0, true, false, null, null); } }
		public static string clan_weekly_challenge { get { return Get ("clan_weekly_challenge", true, 0, true, false, null, null); } }
		/// <summary>
		/// The order changes from clan_* keys to short general keys here only because of
		/// alphabetical ordering. The class has no separate grouping or sections.
		/// </summary>
		public static string coins { get { return Get ("coins", true, 0, true, false, null, null); } }
		public static string collect { get { return Get ("collect", true, 0, true, false, null, null); } }
		public static string collection_label { get { return Get ("collection_label", true, 0, true, false, null, null); } }
		public static string collection_quit_warning { get { return Get ("collection_quit_warning", true, 0, true, false, null, null); } }
		public static string common { get { return Get ("common", true, 0, true, false, null, null); } }
		public static string complete_parks { get { return Get ("complete_parks", true, 0, true, false, null, null); } }
		public static string complete_parks_desc { get { return Get ("complete_parks_desc", true, 0, true, false, null, null); } }
		public static string complete_previous_park { get { return Get ("complete_previous_park", true, 0, true, false, null, null); } }
		public static string confirm { get { return Get ("confirm", true, 0, true, false, null, null); } }
		public static string congratulations { get { return Get ("congratulations", true, 0, true, false, null, null); } }
		public static string connect_from_mail { get { return Get ("connect_from_mail", true, 0, true, false, null, null); } }
		public static string content_event { get { return Get ("content_event", true, 0, true, false, null, null); } }
		public static string content_event_warning { get { return Get ("content_event_warning", true, 0, true, false, null, null); } }
		/// <summary>
		/// The crocodile keys run _01 to _05, and the elephant, fox, giraffe, kangaroo, koala and
		/// mountaingoat sets use the same five suffixes. A caller choosing one by a computed index
		/// must build or map to one of these exact keys, since no property here accepts an index.
		/// </summary>
		public static string crocodile_taskUI_01 { get { return Get ("crocodile_taskUI_01", true, 0, true, false, null, null); } }
		public static string crocodile_taskUI_02 { get { return Get ("crocodile_taskUI_02", true, 0, true, false, null, null); } }
		public static string crocodile_taskUI_03 { get { return Get ("crocodile_taskUI_03", true, 0, true, false, null, null); } }
		public static string crocodile_taskUI_04 { get { return Get ("crocodile_taskUI_04", true, 0, true, false, null, null); } }
		public static string crocodile_taskUI_05 { get { return Get ("crocodile_taskUI_05", true, 0, true, false, null, null); } }
		/// <summary>
		/// The same single Get call backs both short button labels such as decline and longer
		/// messages. Length and content depend only on what Get returns for the key.
		/// </summary>
		public static string decline { get { return Get ("decline", true, 0, true, false, null, null); } }
		public static string download_error { get { return Get ("download_error", true, 0, true, false, null, null); } }
		public static string download_error_title { get { return Get ("download_error_title", true, 0, true, false, null, null); } }
		public static string download_error_web { get { return Get ("download_error_web", true, 0, true, false, null, null); } }
		public static string duplicate_item_desc { get { return Get ("duplicate_item_desc", true, 0, true, false, null, null); } }
		public static string duplicate_item_title { get { return Get ("duplicate_item_title", true, 0, true, false, null, null); } }
		/// <summary>
		/// The elephant task keys repeat the five-suffix pattern used for crocodile.
		/// </summary>
		public static string elephant_taskUI_01 { get { return Get ("elephant_taskUI_01", true, 0, true, false, null, null); } }
		public static string elephant_taskUI_02 { get { return Get ("elephant_taskUI_02", true, 0, true, false, null, null); } }
		public static string elephant_taskUI_03 { get { return Get ("elephant_taskUI_03", true, 0, true, false, null, null); } }
		public static string elephant_taskUI_04 { get { return Get ("elephant_taskUI_04", true, 0, true, false, null, null); } }
		public static string elephant_taskUI_05 { get { return Get ("elephant_taskUI_05", true, 0, true, false, null, null); } }
		/// <summary>
		/// A property with a _desc key and one with a _title or bare key are independent lookups.
		/// Showing a matching pair means reading both.
		/// </summary>
		public static string end_of_content_desc { get { return Get ("end_of_content_desc", true, 0, true, false, null, null); } }
		public static string epic { get { return Get ("epic", true, 0, true, false, null, null); } }
		public static string event_collection_desc { get { return Get ("event_collection_desc", true, 0, true, false, null, null); } }
		public static string event_collection_desc_short { get { return Get ("event_collection_desc_short", true, 0, true, false, null, null); } }
		public static string event_collection_title { get { return Get ("event_collection_title", true, 0, true, false, null, null); } }
		public static string event_coming_soon { get { return Get ("event_coming_soon", true, 0, true, false, null, null); } }
		public static string event_coming_soon_desc { get { return Get ("event_coming_soon_desc", true, 0, true, false, null, null); } }
		public static string event_content_desc { get { return Get ("event_content_desc", true, 0, true, false, null, null); } }
		public static string event_content_title { get { return Get ("event_content_title", true, 0, true, false, null, null); } }
		/// <summary>
		/// Each event_* title and description is fetched with its own call. Reading a title does
		/// not load the matching description.
		/// </summary>
		public static string event_happyhour_desc { get { return Get ("event_happyhour_desc", true, 0, true, false, null, null); } }
		public static string event_happyhour_title { get { return Get ("event_happyhour_title", true, 0, true, false, null, null); } }
		public static string event_progression_collect { get { return Get ("event_progression_collect", true, 0, true, false, null, null); } }
		public static string event_progression_desc { get { return Get ("event_progression_desc", true, 0, true, false, null, null); } }
		public static string event_progression_level { get { return Get ("event_progression_level", true, 0, true, false, null, null); } }
		public static string event_progression_title { get { return Get ("event_progression_title", true, 0, true, false, null, null); } }
		public static string event_team_collection_desc { get { return Get ("event_team_collection_desc", true, 0, true, false, null, null); } }
		public static string event_team_collection_title { get { return Get ("event_team_collection_title", true, 0, true, false, null, null); } }
		/// <summary>
		/// The fb_*_title keys are plain strings here. Any sending or request logic that uses them
		/// lies outside these getters.
		/// </summary>
		public static string fb_invite_title { get { return Get ("fb_invite_title", true, 0, true, false, null, null); } }
		public static string fb_request_gift_title { get { return Get ("fb_request_gift_title", true, 0, true, false, null, null); } }
		public static string fb_send_gift_title { get { return Get ("fb_send_gift_title", true, 0, true, false, null, null); } }
		/// <summary>
		/// The font_* properties return strings through the same Get call as visible text. Whatever
		/// a caller does with them, the lookup is no different.
		/// </summary>
		public static string font_fourth { get { return Get ("font_fourth", true, 0, true, false, null, null); } }
		public static string font_main { get { return Get ("font_main", true, 0, true, false, null, null); } }
		public static string font_third { get { return Get ("font_third", true, 0, true, false, null, null); } }
		/// <summary>
		/// The three forced_update keys are separate terms for a button, a description and a title,
		/// read one at a time.
		/// </summary>
		public static string forced_update_button { get { return Get ("forced_update_button", true, 0, true, false, null, null); } }
		public static string forced_update_desc { get { return Get ("forced_update_desc", true, 0, true, false, null, null); } }
		public static string forced_update_title { get { return Get ("forced_update_title", true, 0, true, false, null, null); } }
		/// <summary>
		/// The fox task keys follow the same _01 to _05 pattern.
		/// </summary>
		public static string fox_taskUI_01 { get { return Get ("fox_taskUI_01", true, 0, true, false, null, null); } }
		public static string fox_taskUI_02 { get { return Get ("fox_taskUI_02", true, 0, true, false, null, null); } }
		public static string fox_taskUI_03 { get { return Get ("fox_taskUI_03", true, 0, true, false, null, null); } }
		public static string fox_taskUI_04 { get { return Get ("fox_taskUI_04", true, 0, true, false, null, null); } }
		public static string fox_taskUI_05 { get { return Get ("fox_taskUI_05", true, 0, true, false, null, null); } }
		/// <summary>
		/// The friend_permission keys form a button, description and title trio, following the same
		/// split into separate lookups as forced_update.
		/// </summary>
		public static string friend_leaderboards { get { return Get ("friend_leaderboards", true, 0, true, false, null, null); } }
		public static string friend_permission_btn { get { return Get ("friend_permission_btn", true, 0, true, false, null, null); } }
		public static string friend_permission_desc { get { return Get ("friend_permission_desc", true, 0, true, false, null, null); } }
		public static string friend_permission_title { get { return Get ("friend_permission_title", true, 0, true, false, null, null); } }
		/// <summary>
		/// Most ftue_* properties share one prefix and differ only by suffix.
		/// </summary>
		public static string ftue_change_animal { get { return Get ("ftue_change_animal", true, 0, true, false, null, null); } }
		/// <summary>
		/// The ftue_intro keys are ordered as text, not as numbers. For example, ftue_intro_1 is
		/// followed by ftue_intro_10 through ftue_intro_17 before ftue_intro_2, because '1' sorts
		/// before '2' as a character. Code that steps through the intro must keep its own numeric
		/// order rather than follow this one.
		/// </summary>
		public static string ftue_intro_1 { get { return Get ("ftue_intro_1", true, 0, true, false, null, null); } }
		public static string ftue_intro_10 { get { return Get ("ftue_intro_10", true, 0, true, false, null, null); } }
		public static string ftue_intro_11 { get { return Get ("ftue_intro_11", true, 0, true, false, null, null); } }
		public static string ftue_intro_12 { get { return Get ("ftue_intro_12", true, 0, true, false, null, null); } }
		public static string ftue_intro_13 { get { return Get ("ftue_intro_13", true, 0, true, false, null, null); } }
		public static string ftue_intro_14 { get { return Get ("ftue_intro_14", true, 0, true, false, null, null); } }
		public static string ftue_intro_15 { get { return Get ("ftue_intro_15", true, 0, true, false, null, null); } }
		public static string ftue_intro_16 { get { return Get ("ftue_intro_16", true, 0, true, false, null, null); } }
		public static string ftue_intro_17 { get { return Get ("ftue_intro_17", true, 0, true, false, null, null); } }
		/// <summary>
		/// A C# identifier cannot contain a hyphen, so the property name uses an underscore while
		/// the key passed to Get keeps ftue_intro_17-2. Replacing the hyphen in the literal would
		/// look up a different term.
		/// </summary>
		public static string ftue_intro_17_2 { get { return Get ("ftue_intro_17-2", true, 0, true, false, null, null); } }
		public static string ftue_intro_2 { get { return Get ("ftue_intro_2", true, 0, true, false, null, null); } }
		public static string ftue_intro_3 { get { return Get ("ftue_intro_3", true, 0, true, false, null, null); } }
		/// <summary>
		/// Same name-to-key mapping as ftue_intro_17_2. The property ftue_intro_3_2 reads the term
		/// ftue_intro_3-2.
		/// </summary>
		public static string ftue_intro_3_2 { get { return Get ("ftue_intro_3-2", true, 0, true, false, null, null); } }
		public static string ftue_intro_4 { get { return Get ("ftue_intro_4", true, 0, true, false, null, null); } }
		public static string ftue_intro_5 { get { return Get ("ftue_intro_5", true, 0, true, false, null, null); } }
		public static string ftue_intro_6 { get { return Get ("ftue_intro_6", true, 0, true, false, null, null); } }
		/// <summary>
		/// Here the suffix letter is part of the key itself, with no separator to convert, so the
		/// name and the literal are identical.
		/// </summary>
		public static string ftue_intro_6b { get { return Get ("ftue_intro_6b", true, 0, true, false, null, null); } }
		public static string ftue_intro_7 { get { return Get ("ftue_intro_7", true, 0, true, false, null, null); } }
		public static string ftue_intro_8 { get { return Get ("ftue_intro_8", true, 0, true, false, null, null); } }
		public static string ftue_intro_9 { get { return Get ("ftue_intro_9", true, 0, true, false, null, null); } }
		public static string ftue_play_button { get { return Get ("ftue_play_button", true, 0, true, false, null, null); } }
		public static string ftue_rank_up { get { return Get ("ftue_rank_up", true, 0, true, false, null, null); } }
		/// <summary>
		/// The three gacha_loop keys and the three game_loop keys are numbered 1 to 3 with no zero
		/// padding, unlike the two-digit taskUI suffixes.
		/// </summary>
		public static string gacha_loop_1 { get { return Get ("gacha_loop_1", true, 0, true, false, null, null); } }
		public static string gacha_loop_2 { get { return Get ("gacha_loop_2", true, 0, true, false, null, null); } }
		public static string gacha_loop_3 { get { return Get ("gacha_loop_3", true, 0, true, false, null, null); } }
		public static string game_friends_only { get { return Get ("game_friends_only", true, 0, true, false, null, null); } }
		public static string game_loop_1 { get { return Get ("game_loop_1", true, 0, true, false, null, null); } }
		public static string game_loop_2 { get { return Get ("game_loop_2", true, 0, true, false, null, null); } }
		public static string game_loop_3 { get { return Get ("game_loop_3", true, 0, true, false, null, null); } }
		public static string game_title { get { return Get ("game_title", true, 0, true, false, null, null); } }
		/// <summary>
		/// Each gametype_* key names one game type. Mapping a game type value to its label is up to
		/// the caller, since these getters take no argument.
		/// </summary>
		public static string gametype_hippo { get { return Get ("gametype_hippo", true, 0, true, false, null, null); } }
		public static string gametype_panda { get { return Get ("gametype_panda", true, 0, true, false, null, null); } }
		public static string gametype_parakeet { get { return Get ("gametype_parakeet", true, 0, true, false, null, null); } }
		public static string gametype_path { get { return Get ("gametype_path", true, 0, true, false, null, null); } }
		public static string gametype_penguin { get { return Get ("gametype_penguin", true, 0, true, false, null, null); } }
		public static string gametype_race { get { return Get ("gametype_race", true, 0, true, false, null, null); } }
		public static string giraffe_streak_select { get { return Get ("giraffe_streak_select", true, 0, true, false, null, null); } }
		/// <summary>
		/// The giraffe task keys follow the same _01 to _05 pattern. giraffe_streak_select, just
		/// above, sits outside that numbered set.
		/// </summary>
		public static string giraffe_taskUI_01 { get { return Get ("giraffe_taskUI_01", true, 0, true, false, null, null); } }
		public static string giraffe_taskUI_02 { get { return Get ("giraffe_taskUI_02", true, 0, true, false, null, null); } }
		public static string giraffe_taskUI_03 { get { return Get ("giraffe_taskUI_03", true, 0, true, false, null, null); } }
		public static string giraffe_taskUI_04 { get { return Get ("giraffe_taskUI_04", true, 0, true, false, null, null); } }
		public static string giraffe_taskUI_05 { get { return Get ("giraffe_taskUI_05", true, 0, true, false, null, null); } }
		public static string give_feedback { get { return Get ("give_feedback", true, 0, true, false, null, null); } }
		/// <summary>
		/// The gpgs_* keys come in _desc and _title pairs, and the numbers in the keys are part of
		/// the key text only. Nothing in these getters reads or checks them as values.
		/// </summary>
		public static string gpgs_bomb_breakers_300_desc { get { return Get ("gpgs_bomb_breakers_300_desc", true, 0, true, false, null, null); } }
		public static string gpgs_bomb_breakers_300_title { get { return Get ("gpgs_bomb_breakers_300_title", true, 0, true, false, null, null); } }
		public static string gpgs_butterflies_300_desc { get { return Get ("gpgs_butterflies_300_desc", true, 0, true, false, null, null); } }
		public static string gpgs_butterflies_300_title { get { return Get ("gpgs_butterflies_300_title", true, 0, true, false, null, null); } }
		public static string gpgs_cross_breakers_200_desc { get { return Get ("gpgs_cross_breakers_200_desc", true, 0, true, false, null, null); } }
		public static string gpgs_cross_breakers_200_title { get { return Get ("gpgs_cross_breakers_200_title", true, 0, true, false, null, null); } }
		public static string gpgs_gentle_glade_complete_desc { get { return Get ("gpgs_gentle_glade_complete_desc", true, 0, true, false, null, null); } }
		public static string gpgs_gentle_glade_complete_title { get { return Get ("gpgs_gentle_glade_complete_title", true, 0, true, false, null, null); } }
		/// <summary>
		/// These two property names match their key literals exactly. The lookup depends only on
		/// the literal, so correcting the spelling in either name alone would not change which term
		/// is read.
		/// </summary>
		public static string gpgs_hidden_glade_comlete_desc { get { return Get ("gpgs_hidden_glade_comlete_desc", true, 0, true, false, null, null); } }
		public static string gpgs_hidden_glade_comlete_title { get { return Get ("gpgs_hidden_glade_comlete_title", true, 0, true, false, null, null); } }
		public static string gpgs_hidden_glade_desc { get { return Get ("gpgs_hidden_glade_desc", true, 0, true, false, null, null); } }
		public static string gpgs_hidden_glade_title { get { return Get ("gpgs_hidden_glade_title", true, 0, true, false, null, null); } }
		public static string gpgs_max_animal_park_desc { get { return Get ("gpgs_max_animal_park_desc", true, 0, true, false, null, null); } }
		public static string gpgs_max_animal_park_title { get { return Get ("gpgs_max_animal_park_title", true, 0, true, false, null, null); } }
		public static string gpgs_max_rank_animal_desc { get { return Get ("gpgs_max_rank_animal_desc", true, 0, true, false, null, null); } }
		public static string gpgs_max_rank_animal_title { get { return Get ("gpgs_max_rank_animal_title", true, 0, true, false, null, null); } }
		public static string gpgs_mid_rank_animal_desc { get { return Get ("gpgs_mid_rank_animal_desc", true, 0, true, false, null, null); } }
		public static string gpgs_mid_rank_animal_title { get { return Get ("gpgs_mid_rank_animal_title", true, 0, true, false, null, null); } }
		public static string gpgs_sunny_banks_complete_desc { get { return Get ("gpgs_sunny_banks_complete_desc", true, 0, true, false, null, null); } }
		public static string gpgs_sunny_banks_complete_title { get { return Get ("gpgs_sunny_banks_complete_title", true, 0, true, false, null, null); } }
		/// <summary>
		/// The hat-related keys use three different prefixes (hat_, hats_ and new_hat_). Each is a
		/// separate term despite the similar wording.
		/// </summary>
		public static string hat_gacha_text_bubble { get { return Get ("hat_gacha_text_bubble", true, 0, true, false, null, null); } }
		public static string hat_ui_title { get { return Get ("hat_ui_title", true, 0, true, false, null, null); } }
		public static string hats_title { get { return Get ("hats_title", true, 0, true, false, null, null); } }
		public static string high_chest { get { return Get ("high_chest", true, 0, true, false, null, null); } }
		/// <summary>
		/// hour and hours are separate terms. Choosing between them by count, for example hour for
		/// 1 and hours for 2, is left to the caller, since no getter here takes a number.
		/// </summary>
		public static string hour { get { return Get ("hour", true, 0, true, false, null, null); } }
		public static string hours { get { return Get ("hours", true, 0, true, false, null, null); } }
		public static string how_to_play { get { return Get ("how_to_play", true, 0, true, false, null, null); } }
		public static string in_game_goals { get { return Get ("in_game_goals", true, 0, true, false, null, null); } }
		public static string in_game_moves { get { return Get ("in_game_moves", true, 0, true, false, null, null); } }
		public static string in_game_score { get { return Get ("in_game_score", true, 0, true, false, null, null); } }
		/// <summary>
		/// The inbox keys pair a singular with a plural, such as inbox_coin/inbox_coins,
		/// inbox_gem/inbox_gems and inbox_life/inbox_lives. A caller showing a quantity picks one
		/// accessor, for example inbox_gem for 1 and inbox_gems for 5. No plural selection happens
		/// here.
		/// </summary>
		public static string inbox_accepted { get { return Get ("inbox_accepted", true, 0, true, false, null, null); } }
		public static string inbox_clan_invite { get { return Get ("inbox_clan_invite", true, 0, true, false, null, null); } }
		public static string inbox_clan_switch_failure { get { return Get ("inbox_clan_switch_failure", true, 0, true, false, null, null); } }
		public static string inbox_clan_switch_warning { get { return Get ("inbox_clan_switch_warning", true, 0, true, false, null, null); } }
		public static string inbox_coin { get { return Get ("inbox_coin", true, 0, true, false, null, null); } }
		public static string inbox_coins { get { return Get ("inbox_coins", true, 0, true, false, null, null); } }
		public static string inbox_declined { get { return Get ("inbox_declined", true, 0, true, false, null, null); } }
		public static string inbox_gem { get { return Get ("inbox_gem", true, 0, true, false, null, null); } }
		public static string inbox_gems { get { return Get ("inbox_gems", true, 0, true, false, null, null); } }
		/// <summary>
		/// The *_message keys return whatever Get yields for them. Any filling-in of names or
		/// amounts would need to happen in the caller.
		/// </summary>
		public static string inbox_invite_message { get { return Get ("inbox_invite_message", true, 0, true, false, null, null); } }
		public static string inbox_life { get { return Get ("inbox_life", true, 0, true, false, null, null); } }
		public static string inbox_lives { get { return Get ("inbox_lives", true, 0, true, false, null, null); } }
		public static string inbox_premium_spin { get { return Get ("inbox_premium_spin", true, 0, true, false, null, null); } }
		public static string inbox_premium_spins { get { return Get ("inbox_premium_spins", true, 0, true, false, null, null); } }
		public static string inbox_redeemed_gift { get { return Get ("inbox_redeemed_gift", true, 0, true, false, null, null); } }
		public static string inbox_request_gift_message { get { return Get ("inbox_request_gift_message", true, 0, true, false, null, null); } }
		public static string inbox_send_gift_message { get { return Get ("inbox_send_gift_message", true, 0, true, false, null, null); } }
		public static string inbox_sent_gift { get { return Get ("inbox_sent_gift", true, 0, true, false, null, null); } }
		public static string inbox_spin { get { return Get ("inbox_spin", true, 0, true, false, null, null); } }
		public static string inbox_spins { get { return Get ("inbox_spins", true, 0, true, false, null, null); } }
		/// <summary>
		/// Some keys, such as items_left and items_left_new, differ only by a suffix. Each maps to
		/// its own term, so switching which one a screen uses changes its text without touching the
		/// other.
		/// </summary>
		public static string insufficient_leaves_play { get { return Get ("insufficient_leaves_play", true, 0, true, false, null, null); } }
		public static string items_left { get { return Get ("items_left", true, 0, true, false, null, null); } }
		public static string items_left_new { get { return Get ("items_left_new", true, 0, true, false, null, null); } }
		public static string journal_title { get { return Get ("journal_title", true, 0, true, false, null, null); } }
		/// <summary>
		/// The kangaroo task keys follow the same _01 to _05 pattern.
		/// </summary>
		public static string kangaroo_taskUI_01 { get { return Get ("kangaroo_taskUI_01", true, 0, true, false, null, null); } }
		public static string kangaroo_taskUI_02 { get { return Get ("kangaroo_taskUI_02", true, 0, true, false, null, null); } }
		public static string kangaroo_taskUI_03 { get { return Get ("kangaroo_taskUI_03", true, 0, true, false, null, null); } }
		public static string kangaroo_taskUI_04 { get { return Get ("kangaroo_taskUI_04", true, 0, true, false, null, null); } }
		public static string kangaroo_taskUI_05 { get { return Get ("kangaroo_taskUI_05", true, 0, true, false, null, null); } }
		public static string kick { get { return Get ("kick", true, 0, true, false, null, null); } }
		public static string kick_desc { get { return Get ("kick_desc", true, 0, true, false, null, null); } }
		/// <summary>
		/// The koala task keys follow the same _01 to _05 pattern.
		/// </summary>
		public static string koala_taskUI_01 { get { return Get ("koala_taskUI_01", true, 0, true, false, null, null); } }
		public static string koala_taskUI_02 { get { return Get ("koala_taskUI_02", true, 0, true, false, null, null); } }
		public static string koala_taskUI_03 { get { return Get ("koala_taskUI_03", true, 0, true, false, null, null); } }
		public static string koala_taskUI_04 { get { return Get ("koala_taskUI_04", true, 0, true, false, null, null); } }
		public static string koala_taskUI_05 { get { return Get ("koala_taskUI_05", true, 0, true, false, null, null); } }
		/// <summary>
		/// The language property is looked up like every other term. Its text comes from Get and is
		/// not computed from any language setting in this class.
		/// </summary>
		public static string language { get { return Get ("language", true, 0, true, false, null, null); } }
		public static string leaderboard { get { return Get ("leaderboard", true, 0, true, false, null, null); } }
		public static string leaderboard_reward_desc { get { return Get ("leaderboard_reward_desc", true, 0, true, false, null, null); } }
		public static string legendary { get { return Get ("legendary", true, 0, true, false, null, null); } }
		public static string level { get { return Get ("level", true, 0, true, false, null, null); } }
		public static string level_complete { get { return Get ("level_complete", true, 0, true, false, null, null); } }
		public static string level_req_soft { get { return Get ("level_req_soft", true, 0, true, false, null, null); } }
		/// <summary>
		/// The key text includes the v0 suffix, and the property name mirrors it, so any other
		/// variant would need its own property.
		/// </summary>
		public static string level_title_v0 { get { return Get ("level_title_v0", true, 0, true, false, null, null); } }
		public static string level_up_tutorial_text { get { return Get ("level_up_tutorial_text", true, 0, true, false, null, null); } }
		public static string level_up_tutorial_text_pwrup { get { return Get ("level_up_tutorial_text_pwrup", true, 0, true, false, null, null); } }
		public static string life_desc_weibo { get { return Get ("life_desc_weibo", true, 0, true, false, null, null); } }
		public static string limited_time { get { return Get ("limited_time", true, 0, true, false, null, null); } }
		/// <summary>
		/// The lives_* keys are independent lookups covering prompts, descriptions, titles and an
		/// error message.
		/// </summary>
		public static string lives_ask_friends { get { return Get ("lives_ask_friends", true, 0, true, false, null, null); } }
		public static string lives_desc { get { return Get ("lives_desc", true, 0, true, false, null, null); } }
		public static string lives_full { get { return Get ("lives_full", true, 0, true, false, null, null); } }
		public static string lives_get_lives { get { return Get ("lives_get_lives", true, 0, true, false, null, null); } }
		public static string lives_selection_error { get { return Get ("lives_selection_error", true, 0, true, false, null, null); } }
		public static string lives_title { get { return Get ("lives_title", true, 0, true, false, null, null); } }
		public static string loading { get { return Get ("loading", true, 0, true, false, null, null); } }
		/// <summary>
		/// The three locked_*_info keys are distinct terms for crown, hat and the general case.
		/// Choosing between them is done by whichever caller reads them.
		/// </summary>
		public static string locked_crown_info { get { return Get ("locked_crown_info", true, 0, true, false, null, null); } }
		public static string locked_hat_info { get { return Get ("locked_hat_info", true, 0, true, false, null, null); } }
		public static string locked_info { get { return Get ("locked_info", true, 0, true, false, null, null); } }
		public static string lost_almost_trophy { get { return Get ("lost_almost_trophy", true, 0, true, false, null, null); } }
		public static string low_chest { get { return Get ("low_chest", true, 0, true, false, null, null); } }
		public static string lucky_chest_info { get { return Get ("lucky_chest_info", true, 0, true, false, null, null); } }
		public static string mid_chest { get { return Get ("mid_chest", true, 0, true, false, null, null); } }
		/// <summary>
		/// The mountaingoat task keys below repeat the five-suffix pattern of the other animal
		/// sets.
		/// </summary>
		public static string minutes { get { return Get ("minutes", true, 0, true, false, null, null); } }
		public static string more_deals { get { return Get ("more_deals", true, 0, true, false, null, null); } }
		public static string mountaingoat_taskUI_01 { get { return Get ("mountaingoat_taskUI_01", true, 0, true, false, null, null); } }
		public static string mountaingoat_taskUI_02 { get { return Get ("mountaingoat_taskUI_02", true, 0, true, false, null, null); } }
		public static string mountaingoat_taskUI_03 { get { return Get ("mountaingoat_taskUI_03", true, 0, true, false, null, null); } }
		public static string mountaingoat_taskUI_04 { get { return Get ("mountaingoat_taskUI_04", true, 0, true, false, null, null); } }
		public static string mountaingoat_taskUI_05 { get { return Get ("mountaingoat_taskUI_05", true, 0, true, false, null, null); } }
		/// <summary>
		/// The multiMenu keys contain an uppercase M. The literal passed to Get matches that case
		/// exactly, so the casing must be preserved if the key is ever retyped.
		/// </summary>
		public static string multiMenu_animals { get { return Get ("multiMenu_animals", true, 0, true, false, null, null); } }
		public static string multiMenu_parks { get { return Get ("multiMenu_parks", true, 0, true, false, null, null); } }
		public static string multiMenu_tasks { get { return Get ("multiMenu_tasks", true, 0, true, false, null, null); } }
		public static string new_chest_animal { get { return Get ("new_chest_animal", true, 0, true, false, null, null); } }
		public static string new_hat_title { get { return Get ("new_hat_title", true, 0, true, false, null, null); } }
		public static string new_items { get { return Get ("new_items", true, 0, true, false, null, null); } }
		/// <summary>
		/// Like other getters, new_life_in returns a fixed term with no time value inserted. Any
		/// countdown shown next to it is added by the caller.
		/// </summary>
		public static string new_life_in { get { return Get ("new_life_in", true, 0, true, false, null, null); } }
		public static string new_task_title { get { return Get ("new_task_title", true, 0, true, false, null, null); } }
		/// <summary>
		/// Short generic words such as next, no and not_now share one term each. Every screen
		/// reading the same property receives the same text.
		/// </summary>
		public static string next { get { return Get ("next", true, 0, true, false, null, null); } }
		public static string nice_job { get { return Get ("nice_job", true, 0, true, false, null, null); } }
		public static string no { get { return Get ("no", true, 0, true, false, null, null); } }
		public static string no_messages { get { return Get ("no_messages", true, 0, true, false, null, null); } }
		public static string not_now { get { return Get ("not_now", true, 0, true, false, null, null); } }
		/// <summary>
		/// The five notification_opt_in keys split prompts by topic: chests, events, general, lives
		/// and settings. A caller chooses one property per prompt, since nothing here selects by
		/// topic.
		/// </summary>
		public static string notification_opt_in_chests { get { return Get ("notification_opt_in_chests", true, 0, true, false, null, null); } }
		public static string notification_opt_in_events { get { return Get ("notification_opt_in_events", true, 0, true, false, null, null); } }
		public static string notification_opt_in_general { get { return Get ("notification_opt_in_general", true, 0, true, false, null, null); } }
		public static string notification_opt_in_lives { get { return Get ("notification_opt_in_lives", true, 0, true, false, null, null); } }
		public static string notification_opt_in_settings { get { return Get ("notification_opt_in_settings", true, 0, true, false, null, null); } }
	}
}
