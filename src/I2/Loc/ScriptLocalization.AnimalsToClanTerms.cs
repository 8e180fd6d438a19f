/*
 * Exposes localized text entries as read-only static string properties. Each getter passes a
 * string literal to the class's Get method and returns whatever that call yields. The literal is
 * identical to the property's own name, but it is the literal, not the C# identifier, that decides
 * which entry is requested. Nothing is stored or cached in these members, so every read makes a
 * fresh Get call. A caller that keeps a returned string holds that value, while later reads call
 * Get again. The entries are sorted in ordinal order of their keys and cover animal stories and
 * quotes, animal names, benefits, boosters, calendar, task, chest and clan texts.
 */
using UnityEngine;

namespace I2.Loc
{
	public static partial class ScriptLocalization
	{

		/// <summary>
		/// Rhino story entries in this run carry indices 5 and 6. As in the other story groups
		/// here, which begin at 0, story indices are single digits with no padding, unlike the
		/// quote keys, which use two-digit numbers from 01.
		/// </summary>
		public static string animalRhino_story_5 { get {return Get("animalRhino_story_5"); } }
		public static string animalRhino_story_6 { get {return Get("animalRhino_story_6"); } }
		/// <summary>
		/// Sheep has an alt_story series indexed 0 through 6, separate from its plain story series
		/// further down. The index exists only in the key and the property name, so code that picks
		/// a story by a runtime number must name the matching property itself, because none of
		/// these members takes an argument.
		/// </summary>
		public static string animalSheep_alt_story_0 { get {return Get("animalSheep_alt_story_0"); } }
		public static string animalSheep_alt_story_1 { get {return Get("animalSheep_alt_story_1"); } }
		public static string animalSheep_alt_story_2 { get {return Get("animalSheep_alt_story_2"); } }
		public static string animalSheep_alt_story_3 { get {return Get("animalSheep_alt_story_3"); } }
		public static string animalSheep_alt_story_4 { get {return Get("animalSheep_alt_story_4"); } }
		public static string animalSheep_alt_story_5 { get {return Get("animalSheep_alt_story_5"); } }
		public static string animalSheep_alt_story_6 { get {return Get("animalSheep_alt_story_6"); } }
		/// <summary>
		/// Sheep quotes run from 01 to 04 with zero padding. A caller mapping a loop counter onto
		/// them has to add one and pad to two digits, for example counter 0 gives quote01, not
		/// quote0.
		/// </summary>
		public static string animalSheep_quote01 { get {return Get("animalSheep_quote01"); } }
		public static string animalSheep_quote02 { get {return Get("animalSheep_quote02"); } }
		public static string animalSheep_quote03 { get {return Get("animalSheep_quote03"); } }
		public static string animalSheep_quote04 { get {return Get("animalSheep_quote04"); } }
		/// <summary>
		/// The plain Sheep story series, indices 0 through 6. It sorts after quote because 's'
		/// follows 'q'.
		/// </summary>
		public static string animalSheep_story_0 { get {return Get("animalSheep_story_0"); } }
		public static string animalSheep_story_1 { get {return Get("animalSheep_story_1"); } }
		public static string animalSheep_story_2 { get {return Get("animalSheep_story_2"); } }
		public static string animalSheep_story_3 { get {return Get("animalSheep_story_3"); } }
		public static string animalSheep_story_4 { get {return Get("animalSheep_story_4"); } }
		public static string animalSheep_story_5 { get {return Get("animalSheep_story_5"); } }
		public static string animalSheep_story_6 { get {return Get("animalSheep_story_6"); } }
		/// <summary>
		/// Tiger has a story series 0 through 6 here, with no alt_story or quote entries beside it
		/// in this run.
		/// </summary>
		public static string animalTiger_story_0 { get {return Get("animalTiger_story_0"); } }
		public static string animalTiger_story_1 { get {return Get("animalTiger_story_1"); } }
		public static string animalTiger_story_2 { get {return Get("animalTiger_story_2"); } }
		public static string animalTiger_story_3 { get {return Get("animalTiger_story_3"); } }
		public static string animalTiger_story_4 { get {return Get("animalTiger_story_4"); } }
		public static string animalTiger_story_5 { get {return Get("animalTiger_story_5"); } }
		public static string animalTiger_story_6 { get {return Get("animalTiger_story_6"); } }
		/// <summary>
		/// Walrus, like Sheep, has both an alt_story series (0 to 6) and a plain story series. Each
		/// index is its own key, so adding an index 7 means adding a new property with a new
		/// literal.
		/// </summary>
		public static string animalWalrus_alt_story_0 { get {return Get("animalWalrus_alt_story_0"); } }
		public static string animalWalrus_alt_story_1 { get {return Get("animalWalrus_alt_story_1"); } }
		public static string animalWalrus_alt_story_2 { get {return Get("animalWalrus_alt_story_2"); } }
		public static string animalWalrus_alt_story_3 { get {return Get("animalWalrus_alt_story_3"); } }
		public static string animalWalrus_alt_story_4 { get {return Get("animalWalrus_alt_story_4"); } }
		public static string animalWalrus_alt_story_5 { get {return Get("animalWalrus_alt_story_5"); } }
		public static string animalWalrus_alt_story_6 { get {return Get("animalWalrus_alt_story_6"); } }
		/// <summary>
		/// Walrus quotes 01 to 04 follow the same two-digit numbering as the Sheep quotes.
		/// </summary>
		public static string animalWalrus_quote01 { get {return Get("animalWalrus_quote01"); } }
		public static string animalWalrus_quote02 { get {return Get("animalWalrus_quote02"); } }
		public static string animalWalrus_quote03 { get {return Get("animalWalrus_quote03"); } }
		public static string animalWalrus_quote04 { get {return Get("animalWalrus_quote04"); } }
		/// <summary>
		/// The plain Walrus story series, 0 through 6, sorted after its quotes in ordinal order.
		/// </summary>
		public static string animalWalrus_story_0 { get {return Get("animalWalrus_story_0"); } }
		public static string animalWalrus_story_1 { get {return Get("animalWalrus_story_1"); } }
		public static string animalWalrus_story_2 { get {return Get("animalWalrus_story_2"); } }
		public static string animalWalrus_story_3 { get {return Get("animalWalrus_story_3"); } }
		public static string animalWalrus_story_4 { get {return Get("animalWalrus_story_4"); } }
		public static string animalWalrus_story_5 { get {return Get("animalWalrus_story_5"); } }
		public static string animalWalrus_story_6 { get {return Get("animalWalrus_story_6"); } }
		/// <summary>
		/// WaterBuffalo has only quote keys in this run. Its key joins the two words with a capital
		/// B, which differs from capebuffalo and cape_buffalo below, so keys for one group can't be
		/// derived from another group's spelling.
		/// </summary>
		public static string animalWaterBuffalo_quote01 { get {return Get("animalWaterBuffalo_quote01"); } }
		public static string animalWaterBuffalo_quote02 { get {return Get("animalWaterBuffalo_quote02"); } }
		public static string animalWaterBuffalo_quote03 { get {return Get("animalWaterBuffalo_quote03"); } }
		public static string animalWaterBuffalo_quote04 { get {return Get("animalWaterBuffalo_quote04"); } }
		/// <summary>
		/// Zebra quotes 01 to 04, then its story series 0 to 6, repeating the two numbering styles
		/// used above.
		/// </summary>
		public static string animalZebra_quote01 { get {return Get("animalZebra_quote01"); } }
		public static string animalZebra_quote02 { get {return Get("animalZebra_quote02"); } }
		public static string animalZebra_quote03 { get {return Get("animalZebra_quote03"); } }
		public static string animalZebra_quote04 { get {return Get("animalZebra_quote04"); } }
		/// <summary>
		/// Zebra story indices 0 through 6, the last of the camel-case animal keys.
		/// </summary>
		public static string animalZebra_story_0 { get {return Get("animalZebra_story_0"); } }
		public static string animalZebra_story_1 { get {return Get("animalZebra_story_1"); } }
		public static string animalZebra_story_2 { get {return Get("animalZebra_story_2"); } }
		public static string animalZebra_story_3 { get {return Get("animalZebra_story_3"); } }
		public static string animalZebra_story_4 { get {return Get("animalZebra_story_4"); } }
		public static string animalZebra_story_5 { get {return Get("animalZebra_story_5"); } }
		public static string animalZebra_story_6 { get {return Get("animalZebra_story_6"); } }
		/// <summary>
		/// The underscore-separated animal_ keys sort after every camel-case animal key because '_'
		/// (0x5F) comes after all uppercase letters in ordinal order. For example,
		/// "animalZebra_story_6" precedes "animal_booster_purchase_desc" because 'Z' (0x5A) is
		/// lower than '_'. New entries should be placed by this ordering to keep the list sorted.
		/// </summary>
		public static string animal_booster_purchase_desc { get {return Get("animal_booster_purchase_desc"); } }
		/// <summary>
		/// Most animal names come as a pair: a bare key and a key with a _pos suffix. Both are read
		/// independently through Get, and nothing here ties one to the other.
		/// </summary>
		public static string animal_camel { get {return Get("animal_camel"); } }
		public static string animal_camel_pos { get {return Get("animal_camel_pos"); } }
		public static string animal_cape_buffalo { get {return Get("animal_cape_buffalo"); } }
		public static string animal_cape_buffalo_pos { get {return Get("animal_cape_buffalo_pos"); } }
		public static string animal_cheetah { get {return Get("animal_cheetah"); } }
		public static string animal_cheetah_pos { get {return Get("animal_cheetah_pos"); } }
		/// <summary>
		/// animal_choose sits among the name pairs only because of alphabetical order. Not every
		/// animal_ key is an animal name, so code that scans these names by prefix has to allow for
		/// such entries.
		/// </summary>
		public static string animal_choose { get {return Get("animal_choose"); } }
		public static string animal_crocodile { get {return Get("animal_crocodile"); } }
		public static string animal_crocodile_pos { get {return Get("animal_crocodile_pos"); } }
		/// <summary>
		/// animal_default_notify_name falls between crocodile and elephant in ordinal order. Like
		/// the others, it is a plain lookup with no default supplied by this getter.
		/// </summary>
		public static string animal_default_notify_name { get {return Get("animal_default_notify_name"); } }
		public static string animal_elephant { get {return Get("animal_elephant"); } }
		public static string animal_elephant_pos { get {return Get("animal_elephant_pos"); } }
		/// <summary>
		/// animal_favorite sorts between the elephant pair and the fox pair.
		/// </summary>
		public static string animal_favorite { get {return Get("animal_favorite"); } }
		public static string animal_fox { get {return Get("animal_fox"); } }
		public static string animal_fox_pos { get {return Get("animal_fox_pos"); } }
		public static string animal_giraffe { get {return Get("animal_giraffe"); } }
		public static string animal_giraffe_pos { get {return Get("animal_giraffe_pos"); } }
		public static string animal_gorilla { get {return Get("animal_gorilla"); } }
		public static string animal_gorilla_pos { get {return Get("animal_gorilla_pos"); } }
		public static string animal_kangaroo { get {return Get("animal_kangaroo"); } }
		public static string animal_kangaroo_pos { get {return Get("animal_kangaroo_pos"); } }
		public static string animal_koala { get {return Get("animal_koala"); } }
		public static string animal_koala_pos { get {return Get("animal_koala_pos"); } }
		public static string animal_lion { get {return Get("animal_lion"); } }
		public static string animal_lion_pos { get {return Get("animal_lion_pos"); } }
		public static string animal_orangutan { get {return Get("animal_orangutan"); } }
		public static string animal_orangutan_pos { get {return Get("animal_orangutan_pos"); } }
		/// <summary>
		/// animal_pig has no _pos companion in this list, and animal_sheep further down has none
		/// either. Code that expects a _pos property for every name property will find none for
		/// these two.
		/// </summary>
		public static string animal_pig { get {return Get("animal_pig"); } }
		public static string animal_ram { get {return Get("animal_ram"); } }
		public static string animal_ram_pos { get {return Get("animal_ram_pos"); } }
		/// <summary>
		/// animal_rank_speech sorts between ram and rhino. Its literal is passed to Get unchanged,
		/// like every other key here.
		/// </summary>
		public static string animal_rank_speech { get {return Get("animal_rank_speech"); } }
		public static string animal_rhino { get {return Get("animal_rhino"); } }
		public static string animal_rhino_pos { get {return Get("animal_rhino_pos"); } }
		/// <summary>
		/// animal_selected sorts before animal_selecting because 'e' (from "selected") is lower
		/// than 'i' (from "selecting").
		/// </summary>
		public static string animal_selected { get {return Get("animal_selected"); } }
		public static string animal_selecting { get {return Get("animal_selecting"); } }
		public static string animal_sheep { get {return Get("animal_sheep"); } }
		public static string animal_tiger { get {return Get("animal_tiger"); } }
		public static string animal_tiger_pos { get {return Get("animal_tiger_pos"); } }
		public static string animal_unlock { get {return Get("animal_unlock"); } }
		/// <summary>
		/// animal_upgrade_ready and animal_unlock sit between tiger and walrus purely by spelling.
		/// </summary>
		public static string animal_upgrade_ready { get {return Get("animal_upgrade_ready"); } }
		public static string animal_walrus { get {return Get("animal_walrus"); } }
		public static string animal_walrus_pos { get {return Get("animal_walrus_pos"); } }
		public static string animal_zebra { get {return Get("animal_zebra"); } }
		public static string animal_zebra_pos { get {return Get("animal_zebra_pos"); } }
		/// <summary>
		/// animals_title follows animal_zebra_pos because '_' is lower than 's' in ordinal order,
		/// so the plural key comes after all animal_ keys.
		/// </summary>
		public static string animals_title { get {return Get("animals_title"); } }
		/// <summary>
		/// are_you_sure is a general confirmation key. The list order here depends only on key
		/// spelling, not on feature grouping.
		/// </summary>
		public static string are_you_sure { get {return Get("are_you_sure"); } }
		/// <summary>
		/// The beat_ path keys are separate lookups. beat_friend_path_intro and
		/// beat_friend_path_pass share a prefix, but nothing in this code links them.
		/// </summary>
		public static string beat_friend_path_intro { get {return Get("beat_friend_path_intro"); } }
		public static string beat_friend_path_pass { get {return Get("beat_friend_path_pass"); } }
		public static string beat_yourself_path { get {return Get("beat_yourself_path"); } }
		/// <summary>
		/// Benefit descriptions a, b and c match the benefit titles a, b and c below by letter.
		/// There is also a tiger-specific description with no matching title key in this run.
		/// </summary>
		public static string benefits_description_a { get {return Get("benefits_description_a"); } }
		public static string benefits_description_b { get {return Get("benefits_description_b"); } }
		public static string benefits_description_c { get {return Get("benefits_description_c"); } }
		public static string benefits_description_tiger { get {return Get("benefits_description_tiger"); } }
		/// <summary>
		/// benefits_disclaimer sorts between the descriptions and the reward keys because 'i'
		/// follows 'e'.
		/// </summary>
		public static string benefits_disclaimer { get {return Get("benefits_disclaimer"); } }
		/// <summary>
		/// The four reward keys name avatar, coins, hearts and spins. Each is a fixed lookup, so
		/// adding a reward type means adding a property.
		/// </summary>
		public static string benefits_reward_avatar { get {return Get("benefits_reward_avatar"); } }
		public static string benefits_reward_coins { get {return Get("benefits_reward_coins"); } }
		public static string benefits_reward_hearts { get {return Get("benefits_reward_hearts"); } }
		public static string benefits_reward_spins { get {return Get("benefits_reward_spins"); } }
		/// <summary>
		/// Benefit titles a to c, lettered to match the descriptions above.
		/// </summary>
		public static string benefits_title_a { get {return Get("benefits_title_a"); } }
		public static string benefits_title_b { get {return Get("benefits_title_b"); } }
		public static string benefits_title_c { get {return Get("benefits_title_c"); } }
		/// <summary>
		/// The booster keys follow. Each identifier is repeated exactly in its literal, so renaming
		/// a property while leaving its literal unchanged still requests the old entry, and editing
		/// only the literal changes the entry without renaming the property.
		/// </summary>
		public static string booster_bamboobreaker { get {return Get("booster_bamboobreaker"); } }
		public static string booster_bombbreaker { get {return Get("booster_bombbreaker"); } }
		public static string booster_butterfly { get {return Get("booster_butterfly"); } }
		public static string booster_cagebreaker { get {return Get("booster_cagebreaker"); } }
		public static string booster_claybreaker { get {return Get("booster_claybreaker"); } }
		public static string booster_cloudbreaker { get {return Get("booster_cloudbreaker"); } }
		public static string booster_coconutbreaker { get {return Get("booster_coconutbreaker"); } }
		public static string booster_covercannon { get {return Get("booster_covercannon"); } }
		public static string booster_crossbreaker { get {return Get("booster_crossbreaker"); } }
		public static string booster_eggbreaker { get {return Get("booster_eggbreaker"); } }
		public static string booster_freezehare { get {return Get("booster_freezehare"); } }
		public static string booster_frogbreaker { get {return Get("booster_frogbreaker"); } }
		public static string booster_lineblast { get {return Get("booster_lineblast"); } }
		public static string booster_mysterpiece { get {return Get("booster_mysterpiece"); } }
		/// <summary>
		/// plus1move and plus2move carry their numbers in the key itself. No property takes a
		/// count, so another amount would need its own key and property.
		/// </summary>
		public static string booster_plus1move { get {return Get("booster_plus1move"); } }
		public static string booster_plus2move { get {return Get("booster_plus2move"); } }
		public static string booster_rainbow { get {return Get("booster_rainbow"); } }
		public static string booster_stonebreaker { get {return Get("booster_stonebreaker"); } }
		public static string booster_stunhare { get {return Get("booster_stunhare"); } }
		public static string booster_tortoisetoken { get {return Get("booster_tortoisetoken"); } }
		public static string booster_vine { get {return Get("booster_vine"); } }
		/// <summary>
		/// The bare "boosters" key sorts after every booster_ entry because '_' is lower than 's'.
		/// </summary>
		public static string boosters { get {return Get("boosters"); } }
		/// <summary>
		/// button_okay, buy_item_button and buy_item_title follow in ordinal order. The two
		/// buy_item keys differ only in their last segment.
		/// </summary>
		public static string button_okay { get {return Get("button_okay"); } }
		public static string buy_item_button { get {return Get("buy_item_button"); } }
		public static string buy_item_title { get {return Get("buy_item_title"); } }
		/// <summary>
		/// Calendar days are numbered 1 through 7, starting at 1. This differs from the story
		/// series, which start at 0, so an index taken from a story loop is off by one here.
		/// </summary>
		public static string calendar_day_1 { get {return Get("calendar_day_1"); } }
		public static string calendar_day_2 { get {return Get("calendar_day_2"); } }
		public static string calendar_day_3 { get {return Get("calendar_day_3"); } }
		public static string calendar_day_4 { get {return Get("calendar_day_4"); } }
		public static string calendar_day_5 { get {return Get("calendar_day_5"); } }
		public static string calendar_day_6 { get {return Get("calendar_day_6"); } }
		public static string calendar_day_7 { get {return Get("calendar_day_7"); } }
		/// <summary>
		/// calendar_desc, calendar_next_reward and calendar_title follow the day keys because
		/// letters sort after the '_' plus digit sequence of the day keys, and 'd' is lower than
		/// 'n' and 't'.
		/// </summary>
		public static string calendar_desc { get {return Get("calendar_desc"); } }
		public static string calendar_next_reward { get {return Get("calendar_next_reward"); } }
		public static string calendar_title { get {return Get("calendar_title"); } }
		/// <summary>
		/// Camel task entries use two-digit numbers 01 through 05, the same zero-padded style as
		/// the quote keys, not the single digits of the story keys.
		/// </summary>
		public static string camel_taskUI_01 { get {return Get("camel_taskUI_01"); } }
		public static string camel_taskUI_02 { get {return Get("camel_taskUI_02"); } }
		public static string camel_taskUI_03 { get {return Get("camel_taskUI_03"); } }
		public static string camel_taskUI_04 { get {return Get("camel_taskUI_04"); } }
		public static string camel_taskUI_05 { get {return Get("camel_taskUI_05"); } }
		/// <summary>
		/// cancel sorts between camel_taskUI and capebuffalo_taskUI in ordinal order ("cam" &lt;
		/// "can" &lt; "cap"), which is why it interrupts the task groups.
		/// </summary>
		public static string cancel { get {return Get("cancel"); } }
		/// <summary>
		/// capebuffalo task keys write the animal as one word, while the name key above is
		/// animal_cape_buffalo. The two spellings are distinct literals and are not
		/// interchangeable.
		/// </summary>
		public static string capebuffalo_taskUI_01 { get {return Get("capebuffalo_taskUI_01"); } }
		public static string capebuffalo_taskUI_02 { get {return Get("capebuffalo_taskUI_02"); } }
		public static string capebuffalo_taskUI_03 { get {return Get("capebuffalo_taskUI_03"); } }
		public static string capebuffalo_taskUI_04 { get {return Get("capebuffalo_taskUI_04"); } }
		public static string capebuffalo_taskUI_05 { get {return Get("capebuffalo_taskUI_05"); } }
		/// <summary>
		/// Card keys cover animal tokens, chest remaining, chest warning and the overview title,
		/// each a single fixed lookup.
		/// </summary>
		public static string card_animal_tokens { get {return Get("card_animal_tokens"); } }
		public static string card_chest_remaining { get {return Get("card_chest_remaining"); } }
		public static string card_chest_warning { get {return Get("card_chest_warning"); } }
		public static string card_overview_title { get {return Get("card_overview_title"); } }
		/// <summary>
		/// challenge_event_rank_down precedes rank_up because 'd' is lower than 'u'.
		/// challenge_last_place follows since "last" sorts after "event".
		/// </summary>
		public static string challenge_event_rank_down { get {return Get("challenge_event_rank_down"); } }
		public static string challenge_event_rank_up { get {return Get("challenge_event_rank_up"); } }
		public static string challenge_last_place { get {return Get("challenge_last_place"); } }
		/// <summary>
		/// change_name and check_time sort between the challenge keys and the cheetah tasks by
		/// spelling alone.
		/// </summary>
		public static string change_name { get {return Get("change_name"); } }
		public static string check_time { get {return Get("check_time"); } }
		/// <summary>
		/// Cheetah task entries 01 through 05 follow the same pattern as the camel and capebuffalo
		/// task keys.
		/// </summary>
		public static string cheetah_taskUI_01 { get {return Get("cheetah_taskUI_01"); } }
		public static string cheetah_taskUI_02 { get {return Get("cheetah_taskUI_02"); } }
		public static string cheetah_taskUI_03 { get {return Get("cheetah_taskUI_03"); } }
		public static string cheetah_taskUI_04 { get {return Get("cheetah_taskUI_04"); } }
		public static string cheetah_taskUI_05 { get {return Get("cheetah_taskUI_05"); } }
		/// <summary>
		/// The chest keys cover hat text, locked info, shop description and title, and two tutorial
		/// texts. They are ordered by their second segment.
		/// </summary>
		public static string chest_hat_text { get {return Get("chest_hat_text"); } }
		public static string chest_locked_info { get {return Get("chest_locked_info"); } }
		public static string chest_shop_description { get {return Get("chest_shop_description"); } }
		public static string chest_shop_title { get {return Get("chest_shop_title"); } }
		public static string chest_tutorial_missed { get {return Get("chest_tutorial_missed"); } }
		public static string chest_tutorial_text { get {return Get("chest_tutorial_text"); } }
		/// <summary>
		/// choose_button and choose_park_title precede the clan group.
		/// </summary>
		public static string choose_button { get {return Get("choose_button"); } }
		public static string choose_park_title { get {return Get("choose_park_title"); } }
		/// <summary>
		/// The clan keys begin here. Some of them mention a "pack" (clan_join_a_pack,
		/// clan_create_pack_name, clan_pack), but each is still its own literal looked up through
		/// Get.
		/// </summary>
		public static string clan_browse { get {return Get("clan_browse"); } }
		public static string clan_challenge_time { get {return Get("clan_challenge_time"); } }
		public static string clan_change_role { get {return Get("clan_change_role"); } }
		public static string clan_change_role_desc { get {return Get("clan_change_role_desc"); } }
		public static string clan_chat { get {return Get("clan_chat"); } }
		public static string clan_create { get {return Get("clan_create"); } }
		/// <summary>
		/// The clan_create_ entries are separate keys for each part of the creation screen named in
		/// their suffixes. Their order follows the suffix spelling, not any screen layout.
		/// </summary>
		public static string clan_create_badge { get {return Get("clan_create_badge"); } }
		public static string clan_create_location { get {return Get("clan_create_location"); } }
		public static string clan_create_location_int { get {return Get("clan_create_location_int"); } }
		public static string clan_create_motto { get {return Get("clan_create_motto"); } }
		public static string clan_create_pack_name { get {return Get("clan_create_pack_name"); } }
		public static string clan_create_private { get {return Get("clan_create_private"); } }
		public static string clan_create_public { get {return Get("clan_create_public"); } }
		public static string clan_create_title { get {return Get("clan_create_title"); } }
		public static string clan_create_type { get {return Get("clan_create_type"); } }
		/// <summary>
		/// clan_created comes after clan_create_type because '_' is lower than 'd' in ordinal
		/// order.
		/// </summary>
		public static string clan_created { get {return Get("clan_created"); } }
		public static string clan_current_level { get {return Get("clan_current_level"); } }
		public static string clan_got_item { get {return Get("clan_got_item"); } }
		public static string clan_great_prizes { get {return Get("clan_great_prizes"); } }
		public static string clan_help_friend { get {return Get("clan_help_friend"); } }
		/// <summary>
		/// Incentive descriptions are numbered 1 to 4 with no separator and no padding, a third
		/// numbering style beside story_0 and quote01.
		/// </summary>
		public static string clan_incentive_desc1 { get {return Get("clan_incentive_desc1"); } }
		public static string clan_incentive_desc2 { get {return Get("clan_incentive_desc2"); } }
		public static string clan_incentive_desc3 { get {return Get("clan_incentive_desc3"); } }
		public static string clan_incentive_desc4 { get {return Get("clan_incentive_desc4"); } }
		public static string clan_incentive_title { get {return Get("clan_incentive_title"); } }
		/// <summary>
		/// clan_info_members, join, joined, kick, last_online and leave follow in ordinal order.
		/// clan_join_a_pack precedes clan_joined since '_' is lower than 'e'.
		/// </summary>
		public static string clan_info_members { get {return Get("clan_info_members"); } }
		public static string clan_join_a_pack { get {return Get("clan_join_a_pack"); } }
		public static string clan_joined { get {return Get("clan_joined"); } }
		public static string clan_kick { get {return Get("clan_kick"); } }
		public static string clan_last_online { get {return Get("clan_last_online"); } }
		public static string clan_leave { get {return Get("clan_leave"); } }
		public static string clan_leave_desc { get {return Get("clan_leave_desc"); } }
		/// <summary>
		/// The clan message keys cover an achievement message and an input placeholder.
		/// </summary>
		public static string clan_message_achievement { get {return Get("clan_message_achievement"); } }
		public static string clan_message_placeholder { get {return Get("clan_message_placeholder"); } }
		public static string clan_pack { get {return Get("clan_pack"); } }
		public static string clan_pack_challenge { get {return Get("clan_pack_challenge"); } }
		public static string clan_participate { get {return Get("clan_participate"); } }
		/// <summary>
		/// The permission keys cover protected and public. These differ from clan_create_private
		/// and clan_create_public above, which are separate literals.
		/// </summary>
		public static string clan_permission_protected { get {return Get("clan_permission_protected"); } }
		public static string clan_permission_public { get {return Get("clan_permission_public"); } }
		/// <summary>
		/// The clan_player_ keys form the longest clan subgroup. Each one is a fixed lookup with no
		/// parameters, so any player name or other value a caller wants in the text is not inserted
		/// by these getters.
		/// </summary>
		public static string clan_player_accepted { get {return Get("clan_player_accepted"); } }
		public static string clan_player_average { get {return Get("clan_player_average"); } }
		public static string clan_player_boast { get {return Get("clan_player_boast"); } }
		public static string clan_player_invite_request { get {return Get("clan_player_invite_request"); } }
		public static string clan_player_invite_sent { get {return Get("clan_player_invite_sent"); } }
		public static string clan_player_join_request { get {return Get("clan_player_join_request"); } }
		public static string clan_player_joined { get {return Get("clan_player_joined"); } }
		public static string clan_player_kicked { get {return Get("clan_player_kicked"); } }
		public static string clan_player_left { get {return Get("clan_player_left"); } }
		/// <summary>
		/// rank_demoted precedes rank_promoted because 'd' is lower than 'p'. role_changed follows
		/// rejected in the same ordinal sequence.
		/// </summary>
		public static string clan_player_rank_demoted { get {return Get("clan_player_rank_demoted"); } }
		public static string clan_player_rank_promoted { get {return Get("clan_player_rank_promoted"); } }
		public static string clan_player_rejected { get {return Get("clan_player_rejected"); } }
		public static string clan_player_role_changed { get {return Get("clan_player_role_changed"); } }
		/// <summary>
		/// The prize keys cover the bare prize plus animal, lives, moves, powerup and powerup_pack.
		/// powerup_pack follows powerup because the longer key extends the shorter one.
		/// </summary>
		public static string clan_prize { get {return Get("clan_prize"); } }
		public static string clan_prize_animal { get {return Get("clan_prize_animal"); } }
		public static string clan_prize_lives { get {return Get("clan_prize_lives"); } }
		public static string clan_prize_moves { get {return Get("clan_prize_moves"); } }
		public static string clan_prize_powerup { get {return Get("clan_prize_powerup"); } }
		public static string clan_prize_powerup_pack { get {return Get("clan_prize_powerup_pack"); } }
		/// <summary>
		/// clan_rank and clan_rank_admin close the list. The shorter key sorts first because it is
		/// a prefix of the longer one.
		/// </summary>
		public static string clan_rank { get {return Get("clan_rank"); } }
		public static string clan_rank_admin { get {return Get("clan_rank_admin"); } }
	}

}
