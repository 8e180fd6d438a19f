/*
 * Gives each localization term key a read-only static string property on ScriptLocalization, so
 * callers write ScriptLocalization.notify_4hr_title_koala instead of passing the key text
 * themselves. Every getter does the same single step: it calls the class's Get with a string
 * literal that matches the property name character for character, and returns that call's result
 * unchanged. The properties hold no fields and share no state with one another, so any lookup,
 * fallback or caching is Get's work. Entries run in ordinal order of their keys, which is why
 * numeric parts sort as text rather than as numbers.
 */
using UnityEngine;

//======================================
// Store the Language Source Terms here
//======================================
namespace I2.Loc
{
    public static partial class ScriptLocalization
    {
        /// <summary>
        /// A computed property with no backing field, so each read runs Get again. A caller that
        /// saves the returned string in a field keeps that exact string, while the next read of the
        /// property asks Get afresh. The same holds for every property below, so reading one inside
        /// a loop repeats the Get call on every pass.
        /// </summary>
        static public string notification_opt_in_title { get { return Get ("notification_opt_in_title"); } }
        /// <summary>
        /// The notify_12hr_body block is one unsuffixed base key followed by fifteen keys that each
        /// add a suffix, camel through zebra in alphabetical order. The same fifteen suffixes in
        /// the same order recur in twelve blocks: body and title for each of the five numbered
        /// prefixes, plus body and title for notify_life_refill. A new suffix therefore needs a
        /// line in all twelve blocks to keep them parallel.
        /// </summary>
        static public string notify_12hr_body { get { return Get ("notify_12hr_body"); } }
        /// <summary>
        /// The key literal and the property name are separate tokens that happen to match. Renaming
        /// the property leaves the key as "notify_12hr_body_camel", and a typo inside the quotes
        /// still compiles. A mismatch with the language source is therefore not caught at build
        /// time; it only shows in whatever Get returns for the key it is given.
        /// </summary>
        static public string notify_12hr_body_camel { get { return Get ("notify_12hr_body_camel"); } }
        static public string notify_12hr_body_capebuffalo { get { return Get ("notify_12hr_body_capebuffalo"); } }
        static public string notify_12hr_body_cheetah { get { return Get ("notify_12hr_body_cheetah"); } }
        static public string notify_12hr_body_crocodile { get { return Get ("notify_12hr_body_crocodile"); } }
        static public string notify_12hr_body_elephant { get { return Get ("notify_12hr_body_elephant"); } }
        static public string notify_12hr_body_fox { get { return Get ("notify_12hr_body_fox"); } }
        static public string notify_12hr_body_giraffe { get { return Get ("notify_12hr_body_giraffe"); } }
        static public string notify_12hr_body_kangaroo { get { return Get ("notify_12hr_body_kangaroo"); } }
        static public string notify_12hr_body_koala { get { return Get ("notify_12hr_body_koala"); } }
        static public string notify_12hr_body_lion { get { return Get ("notify_12hr_body_lion"); } }
        static public string notify_12hr_body_orangutan { get { return Get ("notify_12hr_body_orangutan"); } }
        static public string notify_12hr_body_ram { get { return Get ("notify_12hr_body_ram"); } }
        static public string notify_12hr_body_rhino { get { return Get ("notify_12hr_body_rhino"); } }
        static public string notify_12hr_body_walrus { get { return Get ("notify_12hr_body_walrus"); } }
        static public string notify_12hr_body_zebra { get { return Get ("notify_12hr_body_zebra"); } }
        /// <summary>
        /// For each prefix, title keys follow body keys because "body" sorts before "title". The
        /// title block repeats the base-plus-fifteen layout, so every suffix has exactly one body
        /// property and one title property under the same prefix. For example,
        /// notify_12hr_body_lion pairs with notify_12hr_title_lion.
        /// </summary>
        static public string notify_12hr_title { get { return Get ("notify_12hr_title"); } }
        /// <summary>
        /// Worked example: reading notify_12hr_title_camel evaluates Get("notify_12hr_title_camel")
        /// and hands back its return value. No string is built from parts here. These properties
        /// cannot choose a suffix at run time; the caller chooses one by deciding which property to
        /// read.
        /// </summary>
        static public string notify_12hr_title_camel { get { return Get ("notify_12hr_title_camel"); } }
        static public string notify_12hr_title_capebuffalo { get { return Get ("notify_12hr_title_capebuffalo"); } }
        static public string notify_12hr_title_cheetah { get { return Get ("notify_12hr_title_cheetah"); } }
        static public string notify_12hr_title_crocodile { get { return Get ("notify_12hr_title_crocodile"); } }
        static public string notify_12hr_title_elephant { get { return Get ("notify_12hr_title_elephant"); } }
        static public string notify_12hr_title_fox { get { return Get ("notify_12hr_title_fox"); } }
        static public string notify_12hr_title_giraffe { get { return Get ("notify_12hr_title_giraffe"); } }
        static public string notify_12hr_title_kangaroo { get { return Get ("notify_12hr_title_kangaroo"); } }
        static public string notify_12hr_title_koala { get { return Get ("notify_12hr_title_koala"); } }
        static public string notify_12hr_title_lion { get { return Get ("notify_12hr_title_lion"); } }
        static public string notify_12hr_title_orangutan { get { return Get ("notify_12hr_title_orangutan"); } }
        static public string notify_12hr_title_ram { get { return Get ("notify_12hr_title_ram"); } }
        static public string notify_12hr_title_rhino { get { return Get ("notify_12hr_title_rhino"); } }
        static public string notify_12hr_title_walrus { get { return Get ("notify_12hr_title_walrus"); } }
        static public string notify_12hr_title_zebra { get { return Get ("notify_12hr_title_zebra"); } }
        /// <summary>
        /// "notify_168hr" sits between "notify_12hr" and "notify_20hr" because keys compare
        /// character by character. Against "notify_12hr", the first difference after "notify_1" is
        /// '6' versus '2', so 12hr comes first. Against "notify_20hr", the first difference is '1'
        /// versus '2', so 168hr comes first. The resulting order of the numbered prefixes is 12,
        /// 168, 20, 4, 72.
        /// </summary>
        static public string notify_168hr_body { get { return Get ("notify_168hr_body"); } }
        static public string notify_168hr_body_camel { get { return Get ("notify_168hr_body_camel"); } }
        static public string notify_168hr_body_capebuffalo { get { return Get ("notify_168hr_body_capebuffalo"); } }
        static public string notify_168hr_body_cheetah { get { return Get ("notify_168hr_body_cheetah"); } }
        static public string notify_168hr_body_crocodile { get { return Get ("notify_168hr_body_crocodile"); } }
        static public string notify_168hr_body_elephant { get { return Get ("notify_168hr_body_elephant"); } }
        static public string notify_168hr_body_fox { get { return Get ("notify_168hr_body_fox"); } }
        static public string notify_168hr_body_giraffe { get { return Get ("notify_168hr_body_giraffe"); } }
        static public string notify_168hr_body_kangaroo { get { return Get ("notify_168hr_body_kangaroo"); } }
        static public string notify_168hr_body_koala { get { return Get ("notify_168hr_body_koala"); } }
        static public string notify_168hr_body_lion { get { return Get ("notify_168hr_body_lion"); } }
        static public string notify_168hr_body_orangutan { get { return Get ("notify_168hr_body_orangutan"); } }
        static public string notify_168hr_body_ram { get { return Get ("notify_168hr_body_ram"); } }
        static public string notify_168hr_body_rhino { get { return Get ("notify_168hr_body_rhino"); } }
        static public string notify_168hr_body_walrus { get { return Get ("notify_168hr_body_walrus"); } }
        static public string notify_168hr_body_zebra { get { return Get ("notify_168hr_body_zebra"); } }
        /// <summary>
        /// The unsuffixed title is its own key. Reading notify_168hr_title never consults
        /// notify_168hr_title_zebra or any other suffixed key, and reading a suffixed property
        /// never falls back to the base key inside these getters. Any such fallback would have to
        /// come from Get or from the caller.
        /// </summary>
        static public string notify_168hr_title { get { return Get ("notify_168hr_title"); } }
        static public string notify_168hr_title_camel { get { return Get ("notify_168hr_title_camel"); } }
        static public string notify_168hr_title_capebuffalo { get { return Get ("notify_168hr_title_capebuffalo"); } }
        static public string notify_168hr_title_cheetah { get { return Get ("notify_168hr_title_cheetah"); } }
        static public string notify_168hr_title_crocodile { get { return Get ("notify_168hr_title_crocodile"); } }
        static public string notify_168hr_title_elephant { get { return Get ("notify_168hr_title_elephant"); } }
        static public string notify_168hr_title_fox { get { return Get ("notify_168hr_title_fox"); } }
        static public string notify_168hr_title_giraffe { get { return Get ("notify_168hr_title_giraffe"); } }
        static public string notify_168hr_title_kangaroo { get { return Get ("notify_168hr_title_kangaroo"); } }
        static public string notify_168hr_title_koala { get { return Get ("notify_168hr_title_koala"); } }
        static public string notify_168hr_title_lion { get { return Get ("notify_168hr_title_lion"); } }
        static public string notify_168hr_title_orangutan { get { return Get ("notify_168hr_title_orangutan"); } }
        static public string notify_168hr_title_ram { get { return Get ("notify_168hr_title_ram"); } }
        static public string notify_168hr_title_rhino { get { return Get ("notify_168hr_title_rhino"); } }
        static public string notify_168hr_title_walrus { get { return Get ("notify_168hr_title_walrus"); } }
        static public string notify_168hr_title_zebra { get { return Get ("notify_168hr_title_zebra"); } }
        /// <summary>
        /// Each numbered prefix contributes 32 properties: 16 body and 16 title. Five numbered
        /// prefixes plus notify_life_refill give 192 properties laid out this way. The two
        /// chest-ready keys break the run between notify_72hr and notify_life_refill.
        /// </summary>
        static public string notify_20hr_body { get { return Get ("notify_20hr_body"); } }
        static public string notify_20hr_body_camel { get { return Get ("notify_20hr_body_camel"); } }
        static public string notify_20hr_body_capebuffalo { get { return Get ("notify_20hr_body_capebuffalo"); } }
        static public string notify_20hr_body_cheetah { get { return Get ("notify_20hr_body_cheetah"); } }
        static public string notify_20hr_body_crocodile { get { return Get ("notify_20hr_body_crocodile"); } }
        static public string notify_20hr_body_elephant { get { return Get ("notify_20hr_body_elephant"); } }
        static public string notify_20hr_body_fox { get { return Get ("notify_20hr_body_fox"); } }
        static public string notify_20hr_body_giraffe { get { return Get ("notify_20hr_body_giraffe"); } }
        static public string notify_20hr_body_kangaroo { get { return Get ("notify_20hr_body_kangaroo"); } }
        static public string notify_20hr_body_koala { get { return Get ("notify_20hr_body_koala"); } }
        static public string notify_20hr_body_lion { get { return Get ("notify_20hr_body_lion"); } }
        static public string notify_20hr_body_orangutan { get { return Get ("notify_20hr_body_orangutan"); } }
        static public string notify_20hr_body_ram { get { return Get ("notify_20hr_body_ram"); } }
        static public string notify_20hr_body_rhino { get { return Get ("notify_20hr_body_rhino"); } }
        static public string notify_20hr_body_walrus { get { return Get ("notify_20hr_body_walrus"); } }
        static public string notify_20hr_body_zebra { get { return Get ("notify_20hr_body_zebra"); } }
        /// <summary>
        /// The 20hr title block follows the same pattern as every other title block: base key
        /// first, then the fifteen suffixed keys in the shared order. Keeping that order makes it
        /// easy to check a block against its neighbour line by line.
        /// </summary>
        static public string notify_20hr_title { get { return Get ("notify_20hr_title"); } }
        static public string notify_20hr_title_camel { get { return Get ("notify_20hr_title_camel"); } }
        static public string notify_20hr_title_capebuffalo { get { return Get ("notify_20hr_title_capebuffalo"); } }
        static public string notify_20hr_title_cheetah { get { return Get ("notify_20hr_title_cheetah"); } }
        static public string notify_20hr_title_crocodile { get { return Get ("notify_20hr_title_crocodile"); } }
        static public string notify_20hr_title_elephant { get { return Get ("notify_20hr_title_elephant"); } }
        static public string notify_20hr_title_fox { get { return Get ("notify_20hr_title_fox"); } }
        static public string notify_20hr_title_giraffe { get { return Get ("notify_20hr_title_giraffe"); } }
        static public string notify_20hr_title_kangaroo { get { return Get ("notify_20hr_title_kangaroo"); } }
        static public string notify_20hr_title_koala { get { return Get ("notify_20hr_title_koala"); } }
        static public string notify_20hr_title_lion { get { return Get ("notify_20hr_title_lion"); } }
        static public string notify_20hr_title_orangutan { get { return Get ("notify_20hr_title_orangutan"); } }
        static public string notify_20hr_title_ram { get { return Get ("notify_20hr_title_ram"); } }
        static public string notify_20hr_title_rhino { get { return Get ("notify_20hr_title_rhino"); } }
        static public string notify_20hr_title_walrus { get { return Get ("notify_20hr_title_walrus"); } }
        static public string notify_20hr_title_zebra { get { return Get ("notify_20hr_title_zebra"); } }
        /// <summary>
        /// "notify_4hr" comes after "notify_20hr" even though 4 is smaller, because '4' sorts after
        /// '2' as a character. By the same rule, a key such as "notify_8hr_body" would go after the
        /// whole notify_72hr group, since '8' follows '7'. It would still come before
        /// notify_chest_ready_body, because the digit '8' sorts below the letter 'c'.
        /// </summary>
        static public string notify_4hr_body { get { return Get ("notify_4hr_body"); } }
        static public string notify_4hr_body_camel { get { return Get ("notify_4hr_body_camel"); } }
        static public string notify_4hr_body_capebuffalo { get { return Get ("notify_4hr_body_capebuffalo"); } }
        static public string notify_4hr_body_cheetah { get { return Get ("notify_4hr_body_cheetah"); } }
        static public string notify_4hr_body_crocodile { get { return Get ("notify_4hr_body_crocodile"); } }
        static public string notify_4hr_body_elephant { get { return Get ("notify_4hr_body_elephant"); } }
        static public string notify_4hr_body_fox { get { return Get ("notify_4hr_body_fox"); } }
        static public string notify_4hr_body_giraffe { get { return Get ("notify_4hr_body_giraffe"); } }
        static public string notify_4hr_body_kangaroo { get { return Get ("notify_4hr_body_kangaroo"); } }
        static public string notify_4hr_body_koala { get { return Get ("notify_4hr_body_koala"); } }
        static public string notify_4hr_body_lion { get { return Get ("notify_4hr_body_lion"); } }
        static public string notify_4hr_body_orangutan { get { return Get ("notify_4hr_body_orangutan"); } }
        static public string notify_4hr_body_ram { get { return Get ("notify_4hr_body_ram"); } }
        static public string notify_4hr_body_rhino { get { return Get ("notify_4hr_body_rhino"); } }
        static public string notify_4hr_body_walrus { get { return Get ("notify_4hr_body_walrus"); } }
        static public string notify_4hr_body_zebra { get { return Get ("notify_4hr_body_zebra"); } }
        /// <summary>
        /// As in every block, the title properties here mirror the body properties one for one.
        /// Removing a suffix from only the body or only the title block leaves a body property
        /// without its title, or a title without its body, under this prefix.
        /// </summary>
        static public string notify_4hr_title { get { return Get ("notify_4hr_title"); } }
        static public string notify_4hr_title_camel { get { return Get ("notify_4hr_title_camel"); } }
        static public string notify_4hr_title_capebuffalo { get { return Get ("notify_4hr_title_capebuffalo"); } }
        static public string notify_4hr_title_cheetah { get { return Get ("notify_4hr_title_cheetah"); } }
        static public string notify_4hr_title_crocodile { get { return Get ("notify_4hr_title_crocodile"); } }
        static public string notify_4hr_title_elephant { get { return Get ("notify_4hr_title_elephant"); } }
        static public string notify_4hr_title_fox { get { return Get ("notify_4hr_title_fox"); } }
        static public string notify_4hr_title_giraffe { get { return Get ("notify_4hr_title_giraffe"); } }
        static public string notify_4hr_title_kangaroo { get { return Get ("notify_4hr_title_kangaroo"); } }
        static public string notify_4hr_title_koala { get { return Get ("notify_4hr_title_koala"); } }
        static public string notify_4hr_title_lion { get { return Get ("notify_4hr_title_lion"); } }
        static public string notify_4hr_title_orangutan { get { return Get ("notify_4hr_title_orangutan"); } }
        static public string notify_4hr_title_ram { get { return Get ("notify_4hr_title_ram"); } }
        static public string notify_4hr_title_rhino { get { return Get ("notify_4hr_title_rhino"); } }
        static public string notify_4hr_title_walrus { get { return Get ("notify_4hr_title_walrus"); } }
        static public string notify_4hr_title_zebra { get { return Get ("notify_4hr_title_zebra"); } }
        /// <summary>
        /// The notify_72hr group is the last numbered prefix in ordinal order, since '7' is the
        /// highest leading digit among 1, 2, 4 and 7. The group follows the same base-plus-fifteen
        /// layout for both body and title.
        /// </summary>
        static public string notify_72hr_body { get { return Get ("notify_72hr_body"); } }
        static public string notify_72hr_body_camel { get { return Get ("notify_72hr_body_camel"); } }
        static public string notify_72hr_body_capebuffalo { get { return Get ("notify_72hr_body_capebuffalo"); } }
        static public string notify_72hr_body_cheetah { get { return Get ("notify_72hr_body_cheetah"); } }
        static public string notify_72hr_body_crocodile { get { return Get ("notify_72hr_body_crocodile"); } }
        static public string notify_72hr_body_elephant { get { return Get ("notify_72hr_body_elephant"); } }
        static public string notify_72hr_body_fox { get { return Get ("notify_72hr_body_fox"); } }
        static public string notify_72hr_body_giraffe { get { return Get ("notify_72hr_body_giraffe"); } }
        static public string notify_72hr_body_kangaroo { get { return Get ("notify_72hr_body_kangaroo"); } }
        static public string notify_72hr_body_koala { get { return Get ("notify_72hr_body_koala"); } }
        static public string notify_72hr_body_lion { get { return Get ("notify_72hr_body_lion"); } }
        static public string notify_72hr_body_orangutan { get { return Get ("notify_72hr_body_orangutan"); } }
        static public string notify_72hr_body_ram { get { return Get ("notify_72hr_body_ram"); } }
        static public string notify_72hr_body_rhino { get { return Get ("notify_72hr_body_rhino"); } }
        static public string notify_72hr_body_walrus { get { return Get ("notify_72hr_body_walrus"); } }
        static public string notify_72hr_body_zebra { get { return Get ("notify_72hr_body_zebra"); } }
        /// <summary>
        /// The final numbered title block keeps the same fifteen suffixes as the body block just
        /// above it. A reader can match each title here to the body line sixteen entries earlier.
        /// </summary>
        static public string notify_72hr_title { get { return Get ("notify_72hr_title"); } }
        static public string notify_72hr_title_camel { get { return Get ("notify_72hr_title_camel"); } }
        static public string notify_72hr_title_capebuffalo { get { return Get ("notify_72hr_title_capebuffalo"); } }
        static public string notify_72hr_title_cheetah { get { return Get ("notify_72hr_title_cheetah"); } }
        static public string notify_72hr_title_crocodile { get { return Get ("notify_72hr_title_crocodile"); } }
        static public string notify_72hr_title_elephant { get { return Get ("notify_72hr_title_elephant"); } }
        static public string notify_72hr_title_fox { get { return Get ("notify_72hr_title_fox"); } }
        static public string notify_72hr_title_giraffe { get { return Get ("notify_72hr_title_giraffe"); } }
        static public string notify_72hr_title_kangaroo { get { return Get ("notify_72hr_title_kangaroo"); } }
        static public string notify_72hr_title_koala { get { return Get ("notify_72hr_title_koala"); } }
        static public string notify_72hr_title_lion { get { return Get ("notify_72hr_title_lion"); } }
        static public string notify_72hr_title_orangutan { get { return Get ("notify_72hr_title_orangutan"); } }
        static public string notify_72hr_title_ram { get { return Get ("notify_72hr_title_ram"); } }
        static public string notify_72hr_title_rhino { get { return Get ("notify_72hr_title_rhino"); } }
        static public string notify_72hr_title_walrus { get { return Get ("notify_72hr_title_walrus"); } }
        static public string notify_72hr_title_zebra { get { return Get ("notify_72hr_title_zebra"); } }
        /// <summary>
        /// The chest-ready pair has only an unsuffixed body and an unsuffixed title, with none of
        /// the fifteen variants. Code that picks a suffixed variant for other notifications has no
        /// chest-ready property to pick and must read these two directly.
        /// </summary>
        static public string notify_chest_ready_body { get { return Get ("notify_chest_ready_body"); } }
        static public string notify_chest_ready_title { get { return Get ("notify_chest_ready_title"); } }
        /// <summary>
        /// notify_life_refill repeats the numbered blocks' layout exactly: a base key plus fifteen
        /// suffixed keys for body, then the same for title. It sorts after notify_chest_ready
        /// because 'l' follows 'c'.
        /// </summary>
        static public string notify_life_refill_body { get { return Get ("notify_life_refill_body"); } }
        /// <summary>
        /// Like every suffixed property, this one passes its full key, suffix included, to Get.
        /// Reading notify_life_refill_body_camel therefore evaluates
        /// Get("notify_life_refill_body_camel").
        /// </summary>
        static public string notify_life_refill_body_camel { get { return Get ("notify_life_refill_body_camel"); } }
        static public string notify_life_refill_body_capebuffalo { get { return Get ("notify_life_refill_body_capebuffalo"); } }
        static public string notify_life_refill_body_cheetah { get { return Get ("notify_life_refill_body_cheetah"); } }
        static public string notify_life_refill_body_crocodile { get { return Get ("notify_life_refill_body_crocodile"); } }
        static public string notify_life_refill_body_elephant { get { return Get ("notify_life_refill_body_elephant"); } }
        static public string notify_life_refill_body_fox { get { return Get ("notify_life_refill_body_fox"); } }
        static public string notify_life_refill_body_giraffe { get { return Get ("notify_life_refill_body_giraffe"); } }
        static public string notify_life_refill_body_kangaroo { get { return Get ("notify_life_refill_body_kangaroo"); } }
        static public string notify_life_refill_body_koala { get { return Get ("notify_life_refill_body_koala"); } }
        static public string notify_life_refill_body_lion { get { return Get ("notify_life_refill_body_lion"); } }
        static public string notify_life_refill_body_orangutan { get { return Get ("notify_life_refill_body_orangutan"); } }
        static public string notify_life_refill_body_ram { get { return Get ("notify_life_refill_body_ram"); } }
        static public string notify_life_refill_body_rhino { get { return Get ("notify_life_refill_body_rhino"); } }
        static public string notify_life_refill_body_walrus { get { return Get ("notify_life_refill_body_walrus"); } }
        static public string notify_life_refill_body_zebra { get { return Get ("notify_life_refill_body_zebra"); } }
        /// <summary>
        /// The life-refill title block closes the twelve parallel blocks. From here on, keys no
        /// longer follow the base-plus-fifteen pattern.
        /// </summary>
        static public string notify_life_refill_title { get { return Get ("notify_life_refill_title"); } }
        static public string notify_life_refill_title_camel { get { return Get ("notify_life_refill_title_camel"); } }
        static public string notify_life_refill_title_capebuffalo { get { return Get ("notify_life_refill_title_capebuffalo"); } }
        static public string notify_life_refill_title_cheetah { get { return Get ("notify_life_refill_title_cheetah"); } }
        static public string notify_life_refill_title_crocodile { get { return Get ("notify_life_refill_title_crocodile"); } }
        static public string notify_life_refill_title_elephant { get { return Get ("notify_life_refill_title_elephant"); } }
        static public string notify_life_refill_title_fox { get { return Get ("notify_life_refill_title_fox"); } }
        static public string notify_life_refill_title_giraffe { get { return Get ("notify_life_refill_title_giraffe"); } }
        static public string notify_life_refill_title_kangaroo { get { return Get ("notify_life_refill_title_kangaroo"); } }
        static public string notify_life_refill_title_koala { get { return Get ("notify_life_refill_title_koala"); } }
        static public string notify_life_refill_title_lion { get { return Get ("notify_life_refill_title_lion"); } }
        static public string notify_life_refill_title_orangutan { get { return Get ("notify_life_refill_title_orangutan"); } }
        static public string notify_life_refill_title_ram { get { return Get ("notify_life_refill_title_ram"); } }
        static public string notify_life_refill_title_rhino { get { return Get ("notify_life_refill_title_rhino"); } }
        static public string notify_life_refill_title_walrus { get { return Get ("notify_life_refill_title_walrus"); } }
        static public string notify_life_refill_title_zebra { get { return Get ("notify_life_refill_title_zebra"); } }
        /// <summary>
        /// A standalone key without the notify_ prefix. It sorts after every notify_ key because
        /// 'o' follows 'n' at the second character, and before orangutan_ because "op" precedes
        /// "or".
        /// </summary>
        static public string open_chest { get { return Get ("open_chest"); } }
        /// <summary>
        /// A run of five keys whose two-digit, zero-padded numbers run from _01 to _05. Because of
        /// the padding, text order matches numeric order here, unlike the notify_ prefixes. A sixth
        /// key would be _06 and would go directly after _05.
        /// </summary>
        static public string orangutan_taskUI_01 { get { return Get ("orangutan_taskUI_01"); } }
        static public string orangutan_taskUI_02 { get { return Get ("orangutan_taskUI_02"); } }
        static public string orangutan_taskUI_03 { get { return Get ("orangutan_taskUI_03"); } }
        static public string orangutan_taskUI_04 { get { return Get ("orangutan_taskUI_04"); } }
        static public string orangutan_taskUI_05 { get { return Get ("orangutan_taskUI_05"); } }
        /// <summary>
        /// It sorts before the out_of_move keys because, after the shared "out_of_", 'l' precedes
        /// 'm'.
        /// </summary>
        static public string out_of_lives { get { return Get ("out_of_lives"); } }
        /// <summary>
        /// The key reads out_of_move_title, without the "s" that the following keys carry, and the
        /// property copies that spelling exactly, so callers must use this name. It sorts ahead of
        /// out_of_moves_body because '_' has a lower character code than 's'.
        /// </summary>
        static public string out_of_move_title { get { return Get ("out_of_move_title"); } }
        /// <summary>
        /// Three body keys share the out_of_moves_body prefix: the plain one, a _hare variant and a
        /// _new variant. These suffixes differ from the fifteen used in the notify_ blocks, so no
        /// suffix scheme is shared between the two families.
        /// </summary>
        static public string out_of_moves_body { get { return Get ("out_of_moves_body"); } }
        static public string out_of_moves_body_hare { get { return Get ("out_of_moves_body_hare"); } }
        static public string out_of_moves_body_new { get { return Get ("out_of_moves_body_new"); } }
        /// <summary>
        /// Keys directly under out_of_moves_ have no body or title split. Each is a single term
        /// read on its own, ordered alphabetically: collect, continue, hare, parakeet, path,
        /// penguin, race.
        /// </summary>
        static public string out_of_moves_collect { get { return Get ("out_of_moves_collect"); } }
        static public string out_of_moves_continue { get { return Get ("out_of_moves_continue"); } }
        /// <summary>
        /// out_of_moves_hare and out_of_moves_body_hare are two distinct keys. Reading one never
        /// reads the other, and each must exist separately in the language source to return its own
        /// text.
        /// </summary>
        static public string out_of_moves_hare { get { return Get ("out_of_moves_hare"); } }
        static public string out_of_moves_parakeet { get { return Get ("out_of_moves_parakeet"); } }
        static public string out_of_moves_path { get { return Get ("out_of_moves_path"); } }
        static public string out_of_moves_penguin { get { return Get ("out_of_moves_penguin"); } }
        static public string out_of_moves_race { get { return Get ("out_of_moves_race"); } }
        /// <summary>
        /// Ordinal comparison puts digits before uppercase letters, and uppercase letters before
        /// '_'. That is why park2_unlock through park5_unlock come first, then the parkS_ keys,
        /// then park_camel_. A key such as "park6_unlock" would go directly after park5_unlock.
        /// </summary>
        static public string park2_unlock { get { return Get ("park2_unlock"); } }
        static public string park3_unlock { get { return Get ("park3_unlock"); } }
        static public string park4_unlock { get { return Get ("park4_unlock"); } }
        static public string park5_unlock { get { return Get ("park5_unlock"); } }
        /// <summary>
        /// parkS_tiger_goal precedes parkS_unlock because 't' sorts before 'u'. Both keys keep the
        /// uppercase S exactly as written, so the property names carry it too.
        /// </summary>
        static public string parkS_tiger_goal { get { return Get ("parkS_tiger_goal"); } }
        static public string parkS_unlock { get { return Get ("parkS_unlock"); } }
        /// <summary>
        /// Three dialogue keys numbered a01 to a03 with zero padding, so text order and numeric
        /// order agree. They are the only park_camel_ keys in this listing.
        /// </summary>
        static public string park_camel_dialogue_a01 { get { return Get ("park_camel_dialogue_a01"); } }
        static public string park_camel_dialogue_a02 { get { return Get ("park_camel_dialogue_a02"); } }
        /// <summary>
        /// Last property in ordinal order. A new key that sorts after "park_camel_dialogue_a03"
        /// would go below this line, and one that sorts earlier would go at its ordinal place
        /// above.
        /// </summary>
        static public string park_camel_dialogue_a03 { get { return Get ("park_camel_dialogue_a03"); } }
    }
}
