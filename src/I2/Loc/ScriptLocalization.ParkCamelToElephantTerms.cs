/*
 * Exposes a fixed set of localization keys as static string properties, so callers write
 * ScriptLocalization.park_cheetah_stage03 instead of typing the key as a string literal at each
 * use. Every property is expression-bodied and passes a literal identical to its own name to Get,
 * so nothing is stored here and each read runs the lookup again. The keys fall into runs per park
 * animal (camel, cape buffalo, cheetah, crocodile, elephant), made of numbered dialogue lines,
 * intro and outro lines, numbered stage entries and a task goal, plus a few shared park entries
 * for doors and a default notification name. Any initialisation or call order that lookups depend
 * on belongs to Get, since these properties add no logic of their own.
 */
namespace I2.Loc
{
    public static partial class ScriptLocalization
    {

        /// <summary>
        /// Camel dialogue keys follow the pattern park_camel_dialogue_ plus a series letter and a
        /// two-digit number, and this a series climbs from a04 to a19. The literal is typed
        /// separately from the property name, so renaming the property leaves the looked-up key
        /// unchanged, while editing only the literal makes the property fetch a different entry
        /// than its name suggests; the two must be kept identical by hand.
        /// </summary>
        public static string park_camel_dialogue_a04 => Get("park_camel_dialogue_a04");

        /// <summary>
        /// Because the getter is an expression body rather than a stored field, reading
        /// park_camel_dialogue_a05 twice calls Get twice, so whatever cost or variation Get has is
        /// paid on every read; a caller needing one consistent string for several uses can read it
        /// once into a local.
        /// </summary>
        public static string park_camel_dialogue_a05 => Get("park_camel_dialogue_a05");

        /// <summary>
        /// A trailing letter after the number, as in a05a, names a separate key that sorts directly
        /// after a05. The full string is passed as one literal, so any link between a05 and a05a
        /// exists only in the naming, not in how the value is fetched.
        /// </summary>
        public static string park_camel_dialogue_a05a => Get("park_camel_dialogue_a05a");

        public static string park_camel_dialogue_a06 => Get("park_camel_dialogue_a06");

        public static string park_camel_dialogue_a07 => Get("park_camel_dialogue_a07");

        public static string park_camel_dialogue_a08 => Get("park_camel_dialogue_a08");

        public static string park_camel_dialogue_a09 => Get("park_camel_dialogue_a09");

        public static string park_camel_dialogue_a10 => Get("park_camel_dialogue_a10");

        /// <summary>
        /// Same letter-suffix scheme as a05a: a10a is its own key placed between a10 and a11,
        /// looked up independently of both.
        /// </summary>
        public static string park_camel_dialogue_a10a => Get("park_camel_dialogue_a10a");

        public static string park_camel_dialogue_a11 => Get("park_camel_dialogue_a11");

        public static string park_camel_dialogue_a12 => Get("park_camel_dialogue_a12");

        public static string park_camel_dialogue_a13 => Get("park_camel_dialogue_a13");

        public static string park_camel_dialogue_a14 => Get("park_camel_dialogue_a14");

        public static string park_camel_dialogue_a15 => Get("park_camel_dialogue_a15");

        public static string park_camel_dialogue_a15a => Get("park_camel_dialogue_a15a");

        public static string park_camel_dialogue_a16 => Get("park_camel_dialogue_a16");

        public static string park_camel_dialogue_a17 => Get("park_camel_dialogue_a17");

        public static string park_camel_dialogue_a18 => Get("park_camel_dialogue_a18");

        public static string park_camel_dialogue_a19 => Get("park_camel_dialogue_a19");

        /// <summary>
        /// The b series restarts numbering at 01 and mixes plain and letter-suffixed keys like the
        /// a series; for the camel it runs b01, b01a, b02, b04, b04a.
        /// </summary>
        public static string park_camel_dialogue_b01 => Get("park_camel_dialogue_b01");

        public static string park_camel_dialogue_b01a => Get("park_camel_dialogue_b01a");

        public static string park_camel_dialogue_b02 => Get("park_camel_dialogue_b02");

        public static string park_camel_dialogue_b04 => Get("park_camel_dialogue_b04");

        public static string park_camel_dialogue_b04a => Get("park_camel_dialogue_b04a");

        /// <summary>
        /// Intro and outro keys carry no number; the camel marks the second entry of each pair with
        /// a bare trailing 2 (intro2, outro2), whereas cape buffalo and crocodile use _a and _b
        /// with an underscore for their extra intro lines.
        /// </summary>
        public static string park_camel_dialogue_intro => Get("park_camel_dialogue_intro");

        public static string park_camel_dialogue_intro2 => Get("park_camel_dialogue_intro2");

        public static string park_camel_dialogue_outro => Get("park_camel_dialogue_outro");

        public static string park_camel_dialogue_outro2 => Get("park_camel_dialogue_outro2");

        /// <summary>
        /// Stage keys use two-digit zero padding from stage01 to stage20, so code that builds a
        /// matching key from a stage number has to pad it, for example 7 becomes stage07 and 12
        /// stays stage12. These properties take no index; each one returns exactly one entry.
        /// </summary>
        public static string park_camel_stage01 => Get("park_camel_stage01");

        public static string park_camel_stage02 => Get("park_camel_stage02");

        public static string park_camel_stage03 => Get("park_camel_stage03");

        public static string park_camel_stage04 => Get("park_camel_stage04");

        public static string park_camel_stage05 => Get("park_camel_stage05");

        public static string park_camel_stage06 => Get("park_camel_stage06");

        public static string park_camel_stage07 => Get("park_camel_stage07");

        public static string park_camel_stage08 => Get("park_camel_stage08");

        public static string park_camel_stage09 => Get("park_camel_stage09");

        public static string park_camel_stage10 => Get("park_camel_stage10");

        public static string park_camel_stage11 => Get("park_camel_stage11");

        public static string park_camel_stage12 => Get("park_camel_stage12");

        public static string park_camel_stage13 => Get("park_camel_stage13");

        public static string park_camel_stage14 => Get("park_camel_stage14");

        public static string park_camel_stage15 => Get("park_camel_stage15");

        public static string park_camel_stage16 => Get("park_camel_stage16");

        public static string park_camel_stage17 => Get("park_camel_stage17");

        public static string park_camel_stage18 => Get("park_camel_stage18");

        public static string park_camel_stage19 => Get("park_camel_stage19");

        public static string park_camel_stage20 => Get("park_camel_stage20");

        /// <summary>
        /// The task-goal key closes the camel run and, like every property here, passes no
        /// formatting arguments, so the text comes back exactly as Get returns it with nothing
        /// substituted.
        /// </summary>
        public static string park_camel_task_goal => Get("park_camel_task_goal");

        /// <summary>
        /// Cape buffalo keys use the single token capebuffalo with no separator between the words,
        /// and this a series runs unbroken from a01 to a19 with no letter-suffixed entries.
        /// </summary>
        public static string park_capebuffalo_dialogue_a01 => Get("park_capebuffalo_dialogue_a01");

        public static string park_capebuffalo_dialogue_a02 => Get("park_capebuffalo_dialogue_a02");

        public static string park_capebuffalo_dialogue_a03 => Get("park_capebuffalo_dialogue_a03");

        public static string park_capebuffalo_dialogue_a04 => Get("park_capebuffalo_dialogue_a04");

        public static string park_capebuffalo_dialogue_a05 => Get("park_capebuffalo_dialogue_a05");

        public static string park_capebuffalo_dialogue_a06 => Get("park_capebuffalo_dialogue_a06");

        public static string park_capebuffalo_dialogue_a07 => Get("park_capebuffalo_dialogue_a07");

        public static string park_capebuffalo_dialogue_a08 => Get("park_capebuffalo_dialogue_a08");

        public static string park_capebuffalo_dialogue_a09 => Get("park_capebuffalo_dialogue_a09");

        public static string park_capebuffalo_dialogue_a10 => Get("park_capebuffalo_dialogue_a10");

        public static string park_capebuffalo_dialogue_a11 => Get("park_capebuffalo_dialogue_a11");

        public static string park_capebuffalo_dialogue_a12 => Get("park_capebuffalo_dialogue_a12");

        public static string park_capebuffalo_dialogue_a13 => Get("park_capebuffalo_dialogue_a13");

        public static string park_capebuffalo_dialogue_a14 => Get("park_capebuffalo_dialogue_a14");

        public static string park_capebuffalo_dialogue_a15 => Get("park_capebuffalo_dialogue_a15");

        public static string park_capebuffalo_dialogue_a16 => Get("park_capebuffalo_dialogue_a16");

        public static string park_capebuffalo_dialogue_a17 => Get("park_capebuffalo_dialogue_a17");

        public static string park_capebuffalo_dialogue_a18 => Get("park_capebuffalo_dialogue_a18");

        public static string park_capebuffalo_dialogue_a19 => Get("park_capebuffalo_dialogue_a19");

        /// <summary>
        /// In the cape buffalo b series each number is paired with an a-suffixed entry, giving the
        /// order b01, b01a, b02, b02a, b03, b03a.
        /// </summary>
        public static string park_capebuffalo_dialogue_b01 => Get("park_capebuffalo_dialogue_b01");

        public static string park_capebuffalo_dialogue_b01a => Get("park_capebuffalo_dialogue_b01a");

        public static string park_capebuffalo_dialogue_b02 => Get("park_capebuffalo_dialogue_b02");

        public static string park_capebuffalo_dialogue_b02a => Get("park_capebuffalo_dialogue_b02a");

        public static string park_capebuffalo_dialogue_b03 => Get("park_capebuffalo_dialogue_b03");

        public static string park_capebuffalo_dialogue_b03a => Get("park_capebuffalo_dialogue_b03a");

        /// <summary>
        /// The extra cape buffalo intro uses intro_a, with an underscore before the letter, unlike
        /// dialogue keys such as b01a where the letter follows the number directly; a caller
        /// building one of these names by concatenation must follow the matching form.
        /// </summary>
        public static string park_capebuffalo_dialogue_intro => Get("park_capebuffalo_dialogue_intro");

        public static string park_capebuffalo_dialogue_intro_a => Get("park_capebuffalo_dialogue_intro_a");

        public static string park_capebuffalo_dialogue_outro => Get("park_capebuffalo_dialogue_outro");

        /// <summary>
        /// Cape buffalo stages span stage01 to stage20, the same twenty entries as the camel run.
        /// </summary>
        public static string park_capebuffalo_stage01 => Get("park_capebuffalo_stage01");

        public static string park_capebuffalo_stage02 => Get("park_capebuffalo_stage02");

        public static string park_capebuffalo_stage03 => Get("park_capebuffalo_stage03");

        public static string park_capebuffalo_stage04 => Get("park_capebuffalo_stage04");

        public static string park_capebuffalo_stage05 => Get("park_capebuffalo_stage05");

        public static string park_capebuffalo_stage06 => Get("park_capebuffalo_stage06");

        public static string park_capebuffalo_stage07 => Get("park_capebuffalo_stage07");

        public static string park_capebuffalo_stage08 => Get("park_capebuffalo_stage08");

        public static string park_capebuffalo_stage09 => Get("park_capebuffalo_stage09");

        public static string park_capebuffalo_stage10 => Get("park_capebuffalo_stage10");

        public static string park_capebuffalo_stage11 => Get("park_capebuffalo_stage11");

        public static string park_capebuffalo_stage12 => Get("park_capebuffalo_stage12");

        public static string park_capebuffalo_stage13 => Get("park_capebuffalo_stage13");

        public static string park_capebuffalo_stage14 => Get("park_capebuffalo_stage14");

        public static string park_capebuffalo_stage15 => Get("park_capebuffalo_stage15");

        public static string park_capebuffalo_stage16 => Get("park_capebuffalo_stage16");

        public static string park_capebuffalo_stage17 => Get("park_capebuffalo_stage17");

        public static string park_capebuffalo_stage18 => Get("park_capebuffalo_stage18");

        public static string park_capebuffalo_stage19 => Get("park_capebuffalo_stage19");

        public static string park_capebuffalo_stage20 => Get("park_capebuffalo_stage20");

        /// <summary>
        /// Ends the cape buffalo run with its task-goal key, fetched with no arguments like the
        /// camel one.
        /// </summary>
        public static string park_capebuffalo_task_goal => Get("park_capebuffalo_task_goal");

        /// <summary>
        /// Cheetah a dialogue runs a01 to a15, with letter-suffixed entries only at a11a and a15a,
        /// each placed directly after its plain number.
        /// </summary>
        public static string park_cheetah_dialogue_a01 => Get("park_cheetah_dialogue_a01");

        public static string park_cheetah_dialogue_a02 => Get("park_cheetah_dialogue_a02");

        public static string park_cheetah_dialogue_a03 => Get("park_cheetah_dialogue_a03");

        public static string park_cheetah_dialogue_a04 => Get("park_cheetah_dialogue_a04");

        public static string park_cheetah_dialogue_a05 => Get("park_cheetah_dialogue_a05");

        public static string park_cheetah_dialogue_a06 => Get("park_cheetah_dialogue_a06");

        public static string park_cheetah_dialogue_a07 => Get("park_cheetah_dialogue_a07");

        public static string park_cheetah_dialogue_a08 => Get("park_cheetah_dialogue_a08");

        public static string park_cheetah_dialogue_a09 => Get("park_cheetah_dialogue_a09");

        public static string park_cheetah_dialogue_a10 => Get("park_cheetah_dialogue_a10");

        public static string park_cheetah_dialogue_a11 => Get("park_cheetah_dialogue_a11");

        public static string park_cheetah_dialogue_a11a => Get("park_cheetah_dialogue_a11a");

        public static string park_cheetah_dialogue_a12 => Get("park_cheetah_dialogue_a12");

        public static string park_cheetah_dialogue_a13 => Get("park_cheetah_dialogue_a13");

        public static string park_cheetah_dialogue_a14 => Get("park_cheetah_dialogue_a14");

        public static string park_cheetah_dialogue_a15 => Get("park_cheetah_dialogue_a15");

        public static string park_cheetah_dialogue_a15a => Get("park_cheetah_dialogue_a15a");

        /// <summary>
        /// The cheetah b series runs b01, b01a, b02, b02a, b03, b04, so only the first two numbers
        /// have suffixed companions.
        /// </summary>
        public static string park_cheetah_dialogue_b01 => Get("park_cheetah_dialogue_b01");

        public static string park_cheetah_dialogue_b01a => Get("park_cheetah_dialogue_b01a");

        public static string park_cheetah_dialogue_b02 => Get("park_cheetah_dialogue_b02");

        public static string park_cheetah_dialogue_b02a => Get("park_cheetah_dialogue_b02a");

        public static string park_cheetah_dialogue_b03 => Get("park_cheetah_dialogue_b03");

        public static string park_cheetah_dialogue_b04 => Get("park_cheetah_dialogue_b04");

        /// <summary>
        /// The cheetah uses the same bare-digit scheme as the camel for its extra framing lines:
        /// intro, intro2, outro, outro2.
        /// </summary>
        public static string park_cheetah_dialogue_intro => Get("park_cheetah_dialogue_intro");

        public static string park_cheetah_dialogue_intro2 => Get("park_cheetah_dialogue_intro2");

        public static string park_cheetah_dialogue_outro => Get("park_cheetah_dialogue_outro");

        public static string park_cheetah_dialogue_outro2 => Get("park_cheetah_dialogue_outro2");

        /// <summary>
        /// Cheetah stages span stage01 to stage16, four fewer than camel and cape buffalo; a stage
        /// number above 16 has no property for this animal, so a loop sized for twenty stages
        /// cannot be reused here as is.
        /// </summary>
        public static string park_cheetah_stage01 => Get("park_cheetah_stage01");

        public static string park_cheetah_stage02 => Get("park_cheetah_stage02");

        public static string park_cheetah_stage03 => Get("park_cheetah_stage03");

        public static string park_cheetah_stage04 => Get("park_cheetah_stage04");

        public static string park_cheetah_stage05 => Get("park_cheetah_stage05");

        public static string park_cheetah_stage06 => Get("park_cheetah_stage06");

        public static string park_cheetah_stage07 => Get("park_cheetah_stage07");

        public static string park_cheetah_stage08 => Get("park_cheetah_stage08");

        public static string park_cheetah_stage09 => Get("park_cheetah_stage09");

        public static string park_cheetah_stage10 => Get("park_cheetah_stage10");

        public static string park_cheetah_stage11 => Get("park_cheetah_stage11");

        public static string park_cheetah_stage12 => Get("park_cheetah_stage12");

        public static string park_cheetah_stage13 => Get("park_cheetah_stage13");

        public static string park_cheetah_stage14 => Get("park_cheetah_stage14");

        public static string park_cheetah_stage15 => Get("park_cheetah_stage15");

        public static string park_cheetah_stage16 => Get("park_cheetah_stage16");

        /// <summary>
        /// The cheetah task-goal key, read like the others with no arguments.
        /// </summary>
        public static string park_cheetah_task_goal => Get("park_cheetah_task_goal");

        /// <summary>
        /// Crocodile a dialogue runs a01 to a11, with suffixed entries a04a and a08a directly after
        /// their plain numbers.
        /// </summary>
        public static string park_crocodile_dialogue_a01 => Get("park_crocodile_dialogue_a01");

        public static string park_crocodile_dialogue_a02 => Get("park_crocodile_dialogue_a02");

        public static string park_crocodile_dialogue_a03 => Get("park_crocodile_dialogue_a03");

        public static string park_crocodile_dialogue_a04 => Get("park_crocodile_dialogue_a04");

        public static string park_crocodile_dialogue_a04a => Get("park_crocodile_dialogue_a04a");

        public static string park_crocodile_dialogue_a05 => Get("park_crocodile_dialogue_a05");

        public static string park_crocodile_dialogue_a06 => Get("park_crocodile_dialogue_a06");

        public static string park_crocodile_dialogue_a07 => Get("park_crocodile_dialogue_a07");

        public static string park_crocodile_dialogue_a08 => Get("park_crocodile_dialogue_a08");

        public static string park_crocodile_dialogue_a08a => Get("park_crocodile_dialogue_a08a");

        public static string park_crocodile_dialogue_a09 => Get("park_crocodile_dialogue_a09");

        public static string park_crocodile_dialogue_a10 => Get("park_crocodile_dialogue_a10");

        public static string park_crocodile_dialogue_a11 => Get("park_crocodile_dialogue_a11");

        /// <summary>
        /// The crocodile b series pairs both numbers with suffixed entries: b01, b01a, b02, b02a.
        /// </summary>
        public static string park_crocodile_dialogue_b01 => Get("park_crocodile_dialogue_b01");

        public static string park_crocodile_dialogue_b01a => Get("park_crocodile_dialogue_b01a");

        public static string park_crocodile_dialogue_b02 => Get("park_crocodile_dialogue_b02");

        public static string park_crocodile_dialogue_b02a => Get("park_crocodile_dialogue_b02a");

        /// <summary>
        /// The crocodile has three intro keys, intro, intro_a and intro_b, using the underscore
        /// form, followed by a single outro.
        /// </summary>
        public static string park_crocodile_dialogue_intro => Get("park_crocodile_dialogue_intro");

        public static string park_crocodile_dialogue_intro_a => Get("park_crocodile_dialogue_intro_a");

        public static string park_crocodile_dialogue_intro_b => Get("park_crocodile_dialogue_intro_b");

        public static string park_crocodile_dialogue_outro => Get("park_crocodile_dialogue_outro");

        /// <summary>
        /// Crocodile stages span stage01 to stage12, the shortest stage run of the animals here.
        /// </summary>
        public static string park_crocodile_stage01 => Get("park_crocodile_stage01");

        public static string park_crocodile_stage02 => Get("park_crocodile_stage02");

        public static string park_crocodile_stage03 => Get("park_crocodile_stage03");

        public static string park_crocodile_stage04 => Get("park_crocodile_stage04");

        public static string park_crocodile_stage05 => Get("park_crocodile_stage05");

        public static string park_crocodile_stage06 => Get("park_crocodile_stage06");

        public static string park_crocodile_stage07 => Get("park_crocodile_stage07");

        public static string park_crocodile_stage08 => Get("park_crocodile_stage08");

        public static string park_crocodile_stage09 => Get("park_crocodile_stage09");

        public static string park_crocodile_stage10 => Get("park_crocodile_stage10");

        public static string park_crocodile_stage11 => Get("park_crocodile_stage11");

        public static string park_crocodile_stage12 => Get("park_crocodile_stage12");

        /// <summary>
        /// The crocodile task-goal key, fetched the same way as the other animals' goals.
        /// </summary>
        public static string park_crocodile_task_goal => Get("park_crocodile_task_goal");

        /// <summary>
        /// A park-wide key with no animal token in its name; it is read the same way as every other
        /// entry.
        /// </summary>
        public static string park_default_notify_name => Get("park_default_notify_name");

        /// <summary>
        /// Door keys carry two numbers joined by an underscore, a door number from 01 to 04 and
        /// then _01 or _02, so each of the four doors has exactly two entries; this differs from
        /// the dialogue keys, where a follow-on line is marked with a trailing letter instead.
        /// </summary>
        public static string park_dialogue_door01_01 => Get("park_dialogue_door01_01");

        public static string park_dialogue_door01_02 => Get("park_dialogue_door01_02");

        public static string park_dialogue_door02_01 => Get("park_dialogue_door02_01");

        public static string park_dialogue_door02_02 => Get("park_dialogue_door02_02");

        public static string park_dialogue_door03_01 => Get("park_dialogue_door03_01");

        public static string park_dialogue_door03_02 => Get("park_dialogue_door03_02");

        public static string park_dialogue_door04_01 => Get("park_dialogue_door04_01");

        public static string park_dialogue_door04_02 => Get("park_dialogue_door04_02");

        /// <summary>
        /// A single reminder key with no door number, shared rather than repeated once per door.
        /// </summary>
        public static string park_dialogue_door_reminder => Get("park_dialogue_door_reminder");

        /// <summary>
        /// Elephant a dialogue runs a01 to a16, with suffixed entries a13a and a14a, so two
        /// consecutive numbers each have a companion.
        /// </summary>
        public static string park_elephant_dialogue_a01 => Get("park_elephant_dialogue_a01");

        public static string park_elephant_dialogue_a02 => Get("park_elephant_dialogue_a02");

        public static string park_elephant_dialogue_a03 => Get("park_elephant_dialogue_a03");

        public static string park_elephant_dialogue_a04 => Get("park_elephant_dialogue_a04");

        public static string park_elephant_dialogue_a05 => Get("park_elephant_dialogue_a05");

        public static string park_elephant_dialogue_a06 => Get("park_elephant_dialogue_a06");

        public static string park_elephant_dialogue_a07 => Get("park_elephant_dialogue_a07");

        public static string park_elephant_dialogue_a08 => Get("park_elephant_dialogue_a08");

        public static string park_elephant_dialogue_a09 => Get("park_elephant_dialogue_a09");

        public static string park_elephant_dialogue_a10 => Get("park_elephant_dialogue_a10");

        public static string park_elephant_dialogue_a11 => Get("park_elephant_dialogue_a11");

        public static string park_elephant_dialogue_a12 => Get("park_elephant_dialogue_a12");

        public static string park_elephant_dialogue_a13 => Get("park_elephant_dialogue_a13");

        public static string park_elephant_dialogue_a13a => Get("park_elephant_dialogue_a13a");

        public static string park_elephant_dialogue_a14 => Get("park_elephant_dialogue_a14");

        public static string park_elephant_dialogue_a14a => Get("park_elephant_dialogue_a14a");

        public static string park_elephant_dialogue_a15 => Get("park_elephant_dialogue_a15");

        public static string park_elephant_dialogue_a16 => Get("park_elephant_dialogue_a16");

        /// <summary>
        /// The elephant b series runs b01, b02, b02a, b03, b04, b04a, b05, b05a, where b01 and b03
        /// have no suffixed companion.
        /// </summary>
        public static string park_elephant_dialogue_b01 => Get("park_elephant_dialogue_b01");

        public static string park_elephant_dialogue_b02 => Get("park_elephant_dialogue_b02");

        public static string park_elephant_dialogue_b02a => Get("park_elephant_dialogue_b02a");

        public static string park_elephant_dialogue_b03 => Get("park_elephant_dialogue_b03");

        public static string park_elephant_dialogue_b04 => Get("park_elephant_dialogue_b04");

        public static string park_elephant_dialogue_b04a => Get("park_elephant_dialogue_b04a");

        public static string park_elephant_dialogue_b05 => Get("park_elephant_dialogue_b05");

        public static string park_elephant_dialogue_b05a => Get("park_elephant_dialogue_b05a");

        /// <summary>
        /// The elephant intro pair uses the same underscore form as cape buffalo, intro followed by
        /// intro_a; like every other property, it passes its own name to Get unchanged.
        /// </summary>
        public static string park_elephant_dialogue_intro => Get("park_elephant_dialogue_intro");

        public static string park_elephant_dialogue_intro_a => Get("park_elephant_dialogue_intro_a");
    }
}
