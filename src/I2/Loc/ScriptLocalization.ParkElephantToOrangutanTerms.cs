/*
 * Exposes read-only static string properties on ScriptLocalization. Each one passes a fixed term
 * key to ScriptLocalization.Get and returns whatever Get returns. The keys cover park content
 * grouped by animal (elephant, fox, giraffe, kangaroo, koala, orangutan), plus a shared park_intro
 * sequence. Within each animal, the keys follow dialogue, intro/outro, stage and task_goal
 * patterns. Nothing is stored here: every property read calls Get again with literal arguments, so
 * the properties need no setup order and depend only on Get at the moment of the read.
 */
namespace I2.Loc {
    public static partial class ScriptLocalization {
        /// <summary>
        /// The key string is the only per-property input, and it matches the property name
        /// character for character. Renaming the property without renaming the quoted key leaves
        /// callers reading the old term under a new name. Renaming only the key makes the property
        /// quietly look up a different term.
        /// </summary>
        public static string park_elephant_dialogue_outro {
            get {
                // Every getter in this class passes the same six trailing arguments after the key:
                // true, 0, true, false, null, null. A term that needs different Get options must
                // spell out its own argument list in its own getter, because nothing here shares
                // one.
                return Get("park_elephant_dialogue_outro", true, 0, true, false, null, null);
            }
        }
        
        /// <summary>
        /// Elephant stages run from stage01 through stage17, seventeen getters in a row that differ
        /// only in the two-digit number in the name and key.
        /// </summary>
        public static string park_elephant_stage01 {
            get {
                // Numbers are zero-padded to two digits in both the name and the key. So stage 1
                // is park_elephant_stage01 and stage 10 is park_elephant_stage10. Because of the
                // padding, keys for stages 1 to 99 sort the same way ordinally as numerically.
                return Get("park_elephant_stage01", true, 0, true, false, null, null);
            }
        }
        
        public static string park_elephant_stage02 {
            get {
                return Get("park_elephant_stage02", true, 0, true, false, null, null);
            }
        }
        
        public static string park_elephant_stage03 {
            get {
                return Get("park_elephant_stage03", true, 0, true, false, null, null);
            }
        }
        
        /// <summary>
        /// The getter holds no cached value. Reading park_elephant_stage04 twice calls Get twice,
        /// so a caller that reads it inside a loop pays for one lookup per read and can keep the
        /// string in a local to avoid that.
        /// </summary>
        public static string park_elephant_stage04 {
            get {
                return Get("park_elephant_stage04", true, 0, true, false, null, null);
            }
        }
        
        public static string park_elephant_stage05 {
            get {
                return Get("park_elephant_stage05", true, 0, true, false, null, null);
            }
        }
        
        public static string park_elephant_stage06 {
            get {
                return Get("park_elephant_stage06", true, 0, true, false, null, null);
            }
        }
        
        public static string park_elephant_stage07 {
            get {
                return Get("park_elephant_stage07", true, 0, true, false, null, null);
            }
        }
        
        /// <summary>
        /// A caller cannot reach stage 8 by building the string from the integer 8. The property is
        /// fixed at compile time to the literal "park_elephant_stage08" and takes no index.
        /// </summary>
        public static string park_elephant_stage08 {
            get {
                return Get("park_elephant_stage08", true, 0, true, false, null, null);
            }
        }
        
        public static string park_elephant_stage09 {
            get {
                return Get("park_elephant_stage09", true, 0, true, false, null, null);
            }
        }
        
        public static string park_elephant_stage10 {
            get {
                return Get("park_elephant_stage10", true, 0, true, false, null, null);
            }
        }
        
        public static string park_elephant_stage11 {
            get {
                return Get("park_elephant_stage11", true, 0, true, false, null, null);
            }
        }
        
        public static string park_elephant_stage12 {
            get {
                return Get("park_elephant_stage12", true, 0, true, false, null, null);
            }
        }
        
        public static string park_elephant_stage13 {
            get {
                return Get("park_elephant_stage13", true, 0, true, false, null, null);
            }
        }
        
        public static string park_elephant_stage14 {
            get {
                return Get("park_elephant_stage14", true, 0, true, false, null, null);
            }
        }
        
        public static string park_elephant_stage15 {
            get {
                return Get("park_elephant_stage15", true, 0, true, false, null, null);
            }
        }
        
        public static string park_elephant_stage16 {
            get {
                return Get("park_elephant_stage16", true, 0, true, false, null, null);
            }
        }
        
        /// <summary>
        /// This is the highest elephant stage getter. Adding stage18 means adding both a new
        /// property and a matching term, because no shown code derives a stage count from these
        /// getters.
        /// </summary>
        public static string park_elephant_stage17 {
            get {
                return Get("park_elephant_stage17", true, 0, true, false, null, null);
            }
        }
        
        /// <summary>
        /// The task goal key ends in task_goal instead of a number. It sorts after every stageNN
        /// key because 't' follows 's', which keeps the elephant entries in ordinal key order.
        /// </summary>
        public static string park_elephant_task_goal {
            get {
                return Get("park_elephant_task_goal", true, 0, true, false, null, null);
            }
        }
        
        /// <summary>
        /// Fox dialogue keys run from a01 to a17, with lettered variants placed right after their
        /// base number. The leading 'a' in a01 names the series; a trailing 'a', as in a10a, marks
        /// a separate variant term.
        /// </summary>
        public static string park_fox_dialogue_a01 {
            get {
                return Get("park_fox_dialogue_a01", true, 0, true, false, null, null);
            }
        }
        
        public static string park_fox_dialogue_a02 {
            get {
                return Get("park_fox_dialogue_a02", true, 0, true, false, null, null);
            }
        }
        
        public static string park_fox_dialogue_a03 {
            get {
                return Get("park_fox_dialogue_a03", true, 0, true, false, null, null);
            }
        }
        
        public static string park_fox_dialogue_a04 {
            get {
                return Get("park_fox_dialogue_a04", true, 0, true, false, null, null);
            }
        }
        
        public static string park_fox_dialogue_a05 {
            get {
                return Get("park_fox_dialogue_a05", true, 0, true, false, null, null);
            }
        }
        
        public static string park_fox_dialogue_a06 {
            get {
                return Get("park_fox_dialogue_a06", true, 0, true, false, null, null);
            }
        }
        
        public static string park_fox_dialogue_a07 {
            get {
                return Get("park_fox_dialogue_a07", true, 0, true, false, null, null);
            }
        }
        
        public static string park_fox_dialogue_a08 {
            get {
                return Get("park_fox_dialogue_a08", true, 0, true, false, null, null);
            }
        }
        
        public static string park_fox_dialogue_a09 {
            get {
                return Get("park_fox_dialogue_a09", true, 0, true, false, null, null);
            }
        }
        
        /// <summary>
        /// a10 and a10a are distinct terms with distinct getters. Reading one never yields the
        /// other's text, since each getter passes only its own key.
        /// </summary>
        public static string park_fox_dialogue_a10 {
            get {
                return Get("park_fox_dialogue_a10", true, 0, true, false, null, null);
            }
        }
        
        /// <summary>
        /// In ordinal order a10a sits between a10 and a11. a10 is a prefix of a10a, so a10 sorts
        /// first. At the third character, '0' in a10a comes before '1' in a11.
        /// </summary>
        public static string park_fox_dialogue_a10a {
            get {
                return Get("park_fox_dialogue_a10a", true, 0, true, false, null, null);
            }
        }
        
        public static string park_fox_dialogue_a11 {
            get {
                return Get("park_fox_dialogue_a11", true, 0, true, false, null, null);
            }
        }
        
        public static string park_fox_dialogue_a12 {
            get {
                return Get("park_fox_dialogue_a12", true, 0, true, false, null, null);
            }
        }
        
        public static string park_fox_dialogue_a13 {
            get {
                return Get("park_fox_dialogue_a13", true, 0, true, false, null, null);
            }
        }
        
        public static string park_fox_dialogue_a14 {
            get {
                return Get("park_fox_dialogue_a14", true, 0, true, false, null, null);
            }
        }
        
        public static string park_fox_dialogue_a15 {
            get {
                return Get("park_fox_dialogue_a15", true, 0, true, false, null, null);
            }
        }
        
        public static string park_fox_dialogue_a16 {
            get {
                return Get("park_fox_dialogue_a16", true, 0, true, false, null, null);
            }
        }
        
        /// <summary>
        /// a16a follows the same rule as a10a: it is a separate key read only through this getter,
        /// and it sits after a16 and before a17.
        /// </summary>
        public static string park_fox_dialogue_a16a {
            get {
                return Get("park_fox_dialogue_a16a", true, 0, true, false, null, null);
            }
        }
        
        public static string park_fox_dialogue_a17 {
            get {
                return Get("park_fox_dialogue_a17", true, 0, true, false, null, null);
            }
        }
        
        /// <summary>
        /// a17a is the last entry of the fox a series, which holds twenty getters: a01 to a17 plus
        /// the variants a10a, a16a and a17a.
        /// </summary>
        public static string park_fox_dialogue_a17a {
            get {
                return Get("park_fox_dialogue_a17a", true, 0, true, false, null, null);
            }
        }
        
        /// <summary>
        /// The fox b series has five getters: b01, b01a, b02, b02a and b03. Every b key sorts after
        /// every a key because 'b' follows 'a' at the same position.
        /// </summary>
        public static string park_fox_dialogue_b01 {
            get {
                return Get("park_fox_dialogue_b01", true, 0, true, false, null, null);
            }
        }
        
        /// <summary>
        /// b01a pairs with b01 the way the a-series variants pair with their base numbers; the two
        /// keys differ only by the trailing letter.
        /// </summary>
        public static string park_fox_dialogue_b01a {
            get {
                return Get("park_fox_dialogue_b01a", true, 0, true, false, null, null);
            }
        }
        
        public static string park_fox_dialogue_b02 {
            get {
                return Get("park_fox_dialogue_b02", true, 0, true, false, null, null);
            }
        }
        
        public static string park_fox_dialogue_b02a {
            get {
                return Get("park_fox_dialogue_b02a", true, 0, true, false, null, null);
            }
        }
        
        public static string park_fox_dialogue_b03 {
            get {
                return Get("park_fox_dialogue_b03", true, 0, true, false, null, null);
            }
        }
        
        /// <summary>
        /// The fox has three intro keys: intro, intro_a and intro_b. Unlike the dialogue variants,
        /// these suffixes are joined with an underscore, so the key for the second one is
        /// park_fox_dialogue_intro_a and not park_fox_dialogue_introa.
        /// </summary>
        public static string park_fox_dialogue_intro {
            get {
                return Get("park_fox_dialogue_intro", true, 0, true, false, null, null);
            }
        }
        
        /// <summary>
        /// Ordinally, intro sorts before intro_a because it is a prefix of it, and intro_a sorts
        /// before intro_b because 'a' comes before 'b'.
        /// </summary>
        public static string park_fox_dialogue_intro_a {
            get {
                return Get("park_fox_dialogue_intro_a", true, 0, true, false, null, null);
            }
        }
        
        public static string park_fox_dialogue_intro_b {
            get {
                return Get("park_fox_dialogue_intro_b", true, 0, true, false, null, null);
            }
        }
        
        /// <summary>
        /// outro sorts after every intro key because 'o' follows 'i'. It closes the fox dialogue
        /// entries before the stage keys begin.
        /// </summary>
        public static string park_fox_dialogue_outro {
            get {
                return Get("park_fox_dialogue_outro", true, 0, true, false, null, null);
            }
        }
        
        /// <summary>
        /// Fox stages run from stage01 to stage18, one more than the elephant. The pattern
        /// park_fox_stageNN holds for every NN from 01 through 18.
        /// </summary>
        public static string park_fox_stage01 {
            get {
                return Get("park_fox_stage01", true, 0, true, false, null, null);
            }
        }
        
        public static string park_fox_stage02 {
            get {
                return Get("park_fox_stage02", true, 0, true, false, null, null);
            }
        }
        
        public static string park_fox_stage03 {
            get {
                return Get("park_fox_stage03", true, 0, true, false, null, null);
            }
        }
        
        public static string park_fox_stage04 {
            get {
                return Get("park_fox_stage04", true, 0, true, false, null, null);
            }
        }
        
        public static string park_fox_stage05 {
            get {
                return Get("park_fox_stage05", true, 0, true, false, null, null);
            }
        }
        
        public static string park_fox_stage06 {
            get {
                return Get("park_fox_stage06", true, 0, true, false, null, null);
            }
        }
        
        public static string park_fox_stage07 {
            get {
                return Get("park_fox_stage07", true, 0, true, false, null, null);
            }
        }
        
        public static string park_fox_stage08 {
            get {
                return Get("park_fox_stage08", true, 0, true, false, null, null);
            }
        }
        
        public static string park_fox_stage09 {
            get {
                return Get("park_fox_stage09", true, 0, true, false, null, null);
            }
        }
        
        /// <summary>
        /// stage10 follows stage09 directly in ordinal order only because of the zero padding. An
        /// unpadded stage9 would sort after stage18.
        /// </summary>
        public static string park_fox_stage10 {
            get {
                return Get("park_fox_stage10", true, 0, true, false, null, null);
            }
        }
        
        public static string park_fox_stage11 {
            get {
                return Get("park_fox_stage11", true, 0, true, false, null, null);
            }
        }
        
        public static string park_fox_stage12 {
            get {
                return Get("park_fox_stage12", true, 0, true, false, null, null);
            }
        }
        
        public static string park_fox_stage13 {
            get {
                return Get("park_fox_stage13", true, 0, true, false, null, null);
            }
        }
        
        public static string park_fox_stage14 {
            get {
                return Get("park_fox_stage14", true, 0, true, false, null, null);
            }
        }
        
        public static string park_fox_stage15 {
            get {
                return Get("park_fox_stage15", true, 0, true, false, null, null);
            }
        }
        
        public static string park_fox_stage16 {
            get {
                return Get("park_fox_stage16", true, 0, true, false, null, null);
            }
        }
        
        public static string park_fox_stage17 {
            get {
                return Get("park_fox_stage17", true, 0, true, false, null, null);
            }
        }
        
        /// <summary>
        /// This is the last fox stage getter; the next fox entry is the task goal.
        /// </summary>
        public static string park_fox_stage18 {
            get {
                return Get("park_fox_stage18", true, 0, true, false, null, null);
            }
        }
        
        /// <summary>
        /// As with the elephant, the fox task goal key has no number and sorts after all fox stage
        /// keys.
        /// </summary>
        public static string park_fox_task_goal {
            get {
                return Get("park_fox_task_goal", true, 0, true, false, null, null);
            }
        }
        
        /// <summary>
        /// Giraffe dialogue starts at a00 rather than a01. Its a series is short: a00, a00a, a01,
        /// a01a and a02, five getters.
        /// </summary>
        public static string park_giraffe_dialogue_a00 {
            get {
                return Get("park_giraffe_dialogue_a00", true, 0, true, false, null, null);
            }
        }
        
        /// <summary>
        /// a00a is a separate term from a00. The trailing 'a' works the same way it does in the
        /// other animals' variant keys.
        /// </summary>
        public static string park_giraffe_dialogue_a00a {
            get {
                return Get("park_giraffe_dialogue_a00a", true, 0, true, false, null, null);
            }
        }
        
        public static string park_giraffe_dialogue_a01 {
            get {
                return Get("park_giraffe_dialogue_a01", true, 0, true, false, null, null);
            }
        }
        
        public static string park_giraffe_dialogue_a01a {
            get {
                return Get("park_giraffe_dialogue_a01a", true, 0, true, false, null, null);
            }
        }
        
        public static string park_giraffe_dialogue_a02 {
            get {
                return Get("park_giraffe_dialogue_a02", true, 0, true, false, null, null);
            }
        }
        
        /// <summary>
        /// The giraffe has a single intro and a single outro. They come after the a series because
        /// 'i' and 'o' follow 'a' at the position after "dialogue_".
        /// </summary>
        public static string park_giraffe_dialogue_intro {
            get {
                return Get("park_giraffe_dialogue_intro", true, 0, true, false, null, null);
            }
        }
        
        public static string park_giraffe_dialogue_outro {
            get {
                return Get("park_giraffe_dialogue_outro", true, 0, true, false, null, null);
            }
        }
        
        /// <summary>
        /// The giraffe has only four stages, stage01 to stage04, still written with two-digit
        /// padding like the other groups.
        /// </summary>
        public static string park_giraffe_stage01 {
            get {
                return Get("park_giraffe_stage01", true, 0, true, false, null, null);
            }
        }
        
        public static string park_giraffe_stage02 {
            get {
                return Get("park_giraffe_stage02", true, 0, true, false, null, null);
            }
        }
        
        public static string park_giraffe_stage03 {
            get {
                return Get("park_giraffe_stage03", true, 0, true, false, null, null);
            }
        }
        
        public static string park_giraffe_stage04 {
            get {
                return Get("park_giraffe_stage04", true, 0, true, false, null, null);
            }
        }
        
        /// <summary>
        /// The giraffe task goal is its last entry and closes the animal-specific terms before the
        /// shared park_intro keys.
        /// </summary>
        public static string park_giraffe_task_goal {
            get {
                return Get("park_giraffe_task_goal", true, 0, true, false, null, null);
            }
        }
        
        /// <summary>
        /// park_intro keys have no animal segment. Numbering starts at 02, and each number from 02
        /// to 05 has a base key plus a, b and c variants, sixteen getters in all.
        /// </summary>
        public static string park_intro_02 {
            get {
                return Get("park_intro_02", true, 0, true, false, null, null);
            }
        }
        
        /// <summary>
        /// The variant letter is appended straight to the number, as in 02a, with no underscore.
        /// This matches the dialogue variants rather than the fox intro_a form.
        /// </summary>
        public static string park_intro_02a {
            get {
                return Get("park_intro_02a", true, 0, true, false, null, null);
            }
        }
        
        public static string park_intro_02b {
            get {
                return Get("park_intro_02b", true, 0, true, false, null, null);
            }
        }
        
        public static string park_intro_02c {
            get {
                return Get("park_intro_02c", true, 0, true, false, null, null);
            }
        }
        
        /// <summary>
        /// 03 begins the second block of four. Its order of base, a, b, c matches the 02 block, so
        /// ordinal sorting keeps each number's variants together.
        /// </summary>
        public static string park_intro_03 {
            get {
                return Get("park_intro_03", true, 0, true, false, null, null);
            }
        }
        
        public static string park_intro_03a {
            get {
                return Get("park_intro_03a", true, 0, true, false, null, null);
            }
        }
        
        public static string park_intro_03b {
            get {
                return Get("park_intro_03b", true, 0, true, false, null, null);
            }
        }
        
        public static string park_intro_03c {
            get {
                return Get("park_intro_03c", true, 0, true, false, null, null);
            }
        }
        
        /// <summary>
        /// The 04 block has the same four keys, 04, 04a, 04b and 04c, each reached only through its
        /// own getter.
        /// </summary>
        public static string park_intro_04 {
            get {
                return Get("park_intro_04", true, 0, true, false, null, null);
            }
        }
        
        public static string park_intro_04a {
            get {
                return Get("park_intro_04a", true, 0, true, false, null, null);
            }
        }
        
        public static string park_intro_04b {
            get {
                return Get("park_intro_04b", true, 0, true, false, null, null);
            }
        }
        
        public static string park_intro_04c {
            get {
                return Get("park_intro_04c", true, 0, true, false, null, null);
            }
        }
        
        /// <summary>
        /// 05 and its variants end the park_intro sequence. The next entries switch back to
        /// animal-specific kangaroo keys.
        /// </summary>
        public static string park_intro_05 {
            get {
                return Get("park_intro_05", true, 0, true, false, null, null);
            }
        }
        
        public static string park_intro_05a {
            get {
                return Get("park_intro_05a", true, 0, true, false, null, null);
            }
        }
        
        public static string park_intro_05b {
            get {
                return Get("park_intro_05b", true, 0, true, false, null, null);
            }
        }
        
        public static string park_intro_05c {
            get {
                return Get("park_intro_05c", true, 0, true, false, null, null);
            }
        }
        
        /// <summary>
        /// Kangaroo dialogue runs from a01 to a18 with variants a11a and a17a, twenty getters in
        /// the a series.
        /// </summary>
        public static string park_kangaroo_dialogue_a01 {
            get {
                return Get("park_kangaroo_dialogue_a01", true, 0, true, false, null, null);
            }
        }
        
        public static string park_kangaroo_dialogue_a02 {
            get {
                return Get("park_kangaroo_dialogue_a02", true, 0, true, false, null, null);
            }
        }
        
        public static string park_kangaroo_dialogue_a03 {
            get {
                return Get("park_kangaroo_dialogue_a03", true, 0, true, false, null, null);
            }
        }
        
        public static string park_kangaroo_dialogue_a04 {
            get {
                return Get("park_kangaroo_dialogue_a04", true, 0, true, false, null, null);
            }
        }
        
        public static string park_kangaroo_dialogue_a05 {
            get {
                return Get("park_kangaroo_dialogue_a05", true, 0, true, false, null, null);
            }
        }
        
        public static string park_kangaroo_dialogue_a06 {
            get {
                return Get("park_kangaroo_dialogue_a06", true, 0, true, false, null, null);
            }
        }
        
        public static string park_kangaroo_dialogue_a07 {
            get {
                return Get("park_kangaroo_dialogue_a07", true, 0, true, false, null, null);
            }
        }
        
        public static string park_kangaroo_dialogue_a08 {
            get {
                return Get("park_kangaroo_dialogue_a08", true, 0, true, false, null, null);
            }
        }
        
        public static string park_kangaroo_dialogue_a09 {
            get {
                return Get("park_kangaroo_dialogue_a09", true, 0, true, false, null, null);
            }
        }
        
        public static string park_kangaroo_dialogue_a10 {
            get {
                return Get("park_kangaroo_dialogue_a10", true, 0, true, false, null, null);
            }
        }
        
        public static string park_kangaroo_dialogue_a11 {
            get {
                return Get("park_kangaroo_dialogue_a11", true, 0, true, false, null, null);
            }
        }
        
        /// <summary>
        /// a11a lies between a11 and a12 in both key order and file order, like the lettered
        /// variants in the other groups.
        /// </summary>
        public static string park_kangaroo_dialogue_a11a {
            get {
                return Get("park_kangaroo_dialogue_a11a", true, 0, true, false, null, null);
            }
        }
        
        public static string park_kangaroo_dialogue_a12 {
            get {
                return Get("park_kangaroo_dialogue_a12", true, 0, true, false, null, null);
            }
        }
        
        public static string park_kangaroo_dialogue_a13 {
            get {
                return Get("park_kangaroo_dialogue_a13", true, 0, true, false, null, null);
            }
        }
        
        public static string park_kangaroo_dialogue_a14 {
            get {
                return Get("park_kangaroo_dialogue_a14", true, 0, true, false, null, null);
            }
        }
        
        public static string park_kangaroo_dialogue_a15 {
            get {
                return Get("park_kangaroo_dialogue_a15", true, 0, true, false, null, null);
            }
        }
        
        public static string park_kangaroo_dialogue_a16 {
            get {
                return Get("park_kangaroo_dialogue_a16", true, 0, true, false, null, null);
            }
        }
        
        public static string park_kangaroo_dialogue_a17 {
            get {
                return Get("park_kangaroo_dialogue_a17", true, 0, true, false, null, null);
            }
        }
        
        /// <summary>
        /// a17a is followed by a18, so here the a series continues past a variant instead of ending
        /// on one, unlike the fox a series.
        /// </summary>
        public static string park_kangaroo_dialogue_a17a {
            get {
                return Get("park_kangaroo_dialogue_a17a", true, 0, true, false, null, null);
            }
        }
        
        public static string park_kangaroo_dialogue_a18 {
            get {
                return Get("park_kangaroo_dialogue_a18", true, 0, true, false, null, null);
            }
        }
        
        /// <summary>
        /// The kangaroo b series holds five getters: b01, b01a, b03, b04 and b04a.
        /// </summary>
        public static string park_kangaroo_dialogue_b01 {
            get {
                return Get("park_kangaroo_dialogue_b01", true, 0, true, false, null, null);
            }
        }
        
        public static string park_kangaroo_dialogue_b01a {
            get {
                return Get("park_kangaroo_dialogue_b01a", true, 0, true, false, null, null);
            }
        }
        
        public static string park_kangaroo_dialogue_b03 {
            get {
                return Get("park_kangaroo_dialogue_b03", true, 0, true, false, null, null);
            }
        }
        
        public static string park_kangaroo_dialogue_b04 {
            get {
                return Get("park_kangaroo_dialogue_b04", true, 0, true, false, null, null);
            }
        }
        
        /// <summary>
        /// b04a ends the kangaroo b series and pairs with b04 by its trailing letter.
        /// </summary>
        public static string park_kangaroo_dialogue_b04a {
            get {
                return Get("park_kangaroo_dialogue_b04a", true, 0, true, false, null, null);
            }
        }
        
        /// <summary>
        /// The kangaroo has three intro keys: intro, intro2 and intro3. The number is appended
        /// directly with no underscore, unlike the fox's intro_a and intro_b.
        /// </summary>
        public static string park_kangaroo_dialogue_intro {
            get {
                return Get("park_kangaroo_dialogue_intro", true, 0, true, false, null, null);
            }
        }
        
        public static string park_kangaroo_dialogue_intro2 {
            get {
                return Get("park_kangaroo_dialogue_intro2", true, 0, true, false, null, null);
            }
        }
        
        /// <summary>
        /// intro3 sorts after intro2 because '3' follows '2'. It stays ahead of outro because 'i'
        /// comes before 'o'.
        /// </summary>
        public static string park_kangaroo_dialogue_intro3 {
            get {
                return Get("park_kangaroo_dialogue_intro3", true, 0, true, false, null, null);
            }
        }
        
        public static string park_kangaroo_dialogue_outro {
            get {
                return Get("park_kangaroo_dialogue_outro", true, 0, true, false, null, null);
            }
        }
        
        /// <summary>
        /// Kangaroo stages run from stage01 to stage19, the longest stage run in this class.
        /// </summary>
        public static string park_kangaroo_stage01 {
            get {
                return Get("park_kangaroo_stage01", true, 0, true, false, null, null);
            }
        }
        
        public static string park_kangaroo_stage02 {
            get {
                return Get("park_kangaroo_stage02", true, 0, true, false, null, null);
            }
        }
        
        public static string park_kangaroo_stage03 {
            get {
                return Get("park_kangaroo_stage03", true, 0, true, false, null, null);
            }
        }
        
        public static string park_kangaroo_stage04 {
            get {
                return Get("park_kangaroo_stage04", true, 0, true, false, null, null);
            }
        }
        
        public static string park_kangaroo_stage05 {
            get {
                return Get("park_kangaroo_stage05", true, 0, true, false, null, null);
            }
        }
        
        public static string park_kangaroo_stage06 {
            get {
                return Get("park_kangaroo_stage06", true, 0, true, false, null, null);
            }
        }
        
        public static string park_kangaroo_stage07 {
            get {
                return Get("park_kangaroo_stage07", true, 0, true, false, null, null);
            }
        }
        
        public static string park_kangaroo_stage08 {
            get {
                return Get("park_kangaroo_stage08", true, 0, true, false, null, null);
            }
        }
        
        public static string park_kangaroo_stage09 {
            get {
                return Get("park_kangaroo_stage09", true, 0, true, false, null, null);
            }
        }
        
        /// <summary>
        /// Zero padding again keeps stage10 after stage09 in ordinal order, matching the numeric
        /// order of the stages.
        /// </summary>
        public static string park_kangaroo_stage10 {
            get {
                return Get("park_kangaroo_stage10", true, 0, true, false, null, null);
            }
        }
        
        public static string park_kangaroo_stage11 {
            get {
                return Get("park_kangaroo_stage11", true, 0, true, false, null, null);
            }
        }
        
        public static string park_kangaroo_stage12 {
            get {
                return Get("park_kangaroo_stage12", true, 0, true, false, null, null);
            }
        }
        
        public static string park_kangaroo_stage13 {
            get {
                return Get("park_kangaroo_stage13", true, 0, true, false, null, null);
            }
        }
        
        public static string park_kangaroo_stage14 {
            get {
                return Get("park_kangaroo_stage14", true, 0, true, false, null, null);
            }
        }
        
        public static string park_kangaroo_stage15 {
            get {
                return Get("park_kangaroo_stage15", true, 0, true, false, null, null);
            }
        }
        
        public static string park_kangaroo_stage16 {
            get {
                return Get("park_kangaroo_stage16", true, 0, true, false, null, null);
            }
        }
        
        public static string park_kangaroo_stage17 {
            get {
                return Get("park_kangaroo_stage17", true, 0, true, false, null, null);
            }
        }
        
        public static string park_kangaroo_stage18 {
            get {
                return Get("park_kangaroo_stage18", true, 0, true, false, null, null);
            }
        }
        
        /// <summary>
        /// stage19 is the last kangaroo stage, and the task goal follows it.
        /// </summary>
        public static string park_kangaroo_stage19 {
            get {
                return Get("park_kangaroo_stage19", true, 0, true, false, null, null);
            }
        }
        
        /// <summary>
        /// The kangaroo task goal closes the kangaroo group.
        /// </summary>
        public static string park_kangaroo_task_goal {
            get {
                return Get("park_kangaroo_task_goal", true, 0, true, false, null, null);
            }
        }
        
        /// <summary>
        /// Koala dialogue starts with two variant pairs, a01/a01a and a02/a02a. It then runs a03
        /// through a16 without variants, eighteen getters in the a series.
        /// </summary>
        public static string park_koala_dialogue_a01 {
            get {
                return Get("park_koala_dialogue_a01", true, 0, true, false, null, null);
            }
        }
        
        public static string park_koala_dialogue_a01a {
            get {
                return Get("park_koala_dialogue_a01a", true, 0, true, false, null, null);
            }
        }
        
        public static string park_koala_dialogue_a02 {
            get {
                return Get("park_koala_dialogue_a02", true, 0, true, false, null, null);
            }
        }
        
        /// <summary>
        /// a02a is the last koala a-series variant. From a03 on, each number has a single key.
        /// </summary>
        public static string park_koala_dialogue_a02a {
            get {
                return Get("park_koala_dialogue_a02a", true, 0, true, false, null, null);
            }
        }
        
        public static string park_koala_dialogue_a03 {
            get {
                return Get("park_koala_dialogue_a03", true, 0, true, false, null, null);
            }
        }
        
        public static string park_koala_dialogue_a04 {
            get {
                return Get("park_koala_dialogue_a04", true, 0, true, false, null, null);
            }
        }
        
        public static string park_koala_dialogue_a05 {
            get {
                return Get("park_koala_dialogue_a05", true, 0, true, false, null, null);
            }
        }
        
        public static string park_koala_dialogue_a06 {
            get {
                return Get("park_koala_dialogue_a06", true, 0, true, false, null, null);
            }
        }
        
        public static string park_koala_dialogue_a07 {
            get {
                return Get("park_koala_dialogue_a07", true, 0, true, false, null, null);
            }
        }
        
        public static string park_koala_dialogue_a08 {
            get {
                return Get("park_koala_dialogue_a08", true, 0, true, false, null, null);
            }
        }
        
        public static string park_koala_dialogue_a09 {
            get {
                return Get("park_koala_dialogue_a09", true, 0, true, false, null, null);
            }
        }
        
        public static string park_koala_dialogue_a10 {
            get {
                return Get("park_koala_dialogue_a10", true, 0, true, false, null, null);
            }
        }
        
        public static string park_koala_dialogue_a11 {
            get {
                return Get("park_koala_dialogue_a11", true, 0, true, false, null, null);
            }
        }
        
        public static string park_koala_dialogue_a12 {
            get {
                return Get("park_koala_dialogue_a12", true, 0, true, false, null, null);
            }
        }
        
        public static string park_koala_dialogue_a13 {
            get {
                return Get("park_koala_dialogue_a13", true, 0, true, false, null, null);
            }
        }
        
        public static string park_koala_dialogue_a14 {
            get {
                return Get("park_koala_dialogue_a14", true, 0, true, false, null, null);
            }
        }
        
        public static string park_koala_dialogue_a15 {
            get {
                return Get("park_koala_dialogue_a15", true, 0, true, false, null, null);
            }
        }
        
        /// <summary>
        /// a16 is the last koala a key, and the b keys start right after it.
        /// </summary>
        public static string park_koala_dialogue_a16 {
            get {
                return Get("park_koala_dialogue_a16", true, 0, true, false, null, null);
            }
        }
        
        /// <summary>
        /// The koala b series starts at b02 and holds four getters: b02, b03, b03a and b04.
        /// </summary>
        public static string park_koala_dialogue_b02 {
            get {
                return Get("park_koala_dialogue_b02", true, 0, true, false, null, null);
            }
        }
        
        public static string park_koala_dialogue_b03 {
            get {
                return Get("park_koala_dialogue_b03", true, 0, true, false, null, null);
            }
        }
        
        /// <summary>
        /// b03a sits between b03 and b04, the same ordinal placement as the other trailing-letter
        /// variants.
        /// </summary>
        public static string park_koala_dialogue_b03a {
            get {
                return Get("park_koala_dialogue_b03a", true, 0, true, false, null, null);
            }
        }
        
        public static string park_koala_dialogue_b04 {
            get {
                return Get("park_koala_dialogue_b04", true, 0, true, false, null, null);
            }
        }
        
        /// <summary>
        /// The koala has two intro keys, intro and intro2, using the kangaroo's style of a digit
        /// appended with no underscore.
        /// </summary>
        public static string park_koala_dialogue_intro {
            get {
                return Get("park_koala_dialogue_intro", true, 0, true, false, null, null);
            }
        }
        
        public static string park_koala_dialogue_intro2 {
            get {
                return Get("park_koala_dialogue_intro2", true, 0, true, false, null, null);
            }
        }
        
        /// <summary>
        /// The single koala outro sorts after both intro keys.
        /// </summary>
        public static string park_koala_dialogue_outro {
            get {
                return Get("park_koala_dialogue_outro", true, 0, true, false, null, null);
            }
        }
        
        /// <summary>
        /// Koala stages run from stage01 to stage17, the same count as the elephant.
        /// </summary>
        public static string park_koala_stage01 {
            get {
                return Get("park_koala_stage01", true, 0, true, false, null, null);
            }
        }
        
        public static string park_koala_stage02 {
            get {
                return Get("park_koala_stage02", true, 0, true, false, null, null);
            }
        }
        
        public static string park_koala_stage03 {
            get {
                return Get("park_koala_stage03", true, 0, true, false, null, null);
            }
        }
        
        public static string park_koala_stage04 {
            get {
                return Get("park_koala_stage04", true, 0, true, false, null, null);
            }
        }
        
        public static string park_koala_stage05 {
            get {
                return Get("park_koala_stage05", true, 0, true, false, null, null);
            }
        }
        
        public static string park_koala_stage06 {
            get {
                return Get("park_koala_stage06", true, 0, true, false, null, null);
            }
        }
        
        public static string park_koala_stage07 {
            get {
                return Get("park_koala_stage07", true, 0, true, false, null, null);
            }
        }
        
        public static string park_koala_stage08 {
            get {
                return Get("park_koala_stage08", true, 0, true, false, null, null);
            }
        }
        
        public static string park_koala_stage09 {
            get {
                return Get("park_koala_stage09", true, 0, true, false, null, null);
            }
        }
        
        public static string park_koala_stage10 {
            get {
                return Get("park_koala_stage10", true, 0, true, false, null, null);
            }
        }
        
        public static string park_koala_stage11 {
            get {
                return Get("park_koala_stage11", true, 0, true, false, null, null);
            }
        }
        
        public static string park_koala_stage12 {
            get {
                return Get("park_koala_stage12", true, 0, true, false, null, null);
            }
        }
        
        public static string park_koala_stage13 {
            get {
                return Get("park_koala_stage13", true, 0, true, false, null, null);
            }
        }
        
        public static string park_koala_stage14 {
            get {
                return Get("park_koala_stage14", true, 0, true, false, null, null);
            }
        }
        
        public static string park_koala_stage15 {
            get {
                return Get("park_koala_stage15", true, 0, true, false, null, null);
            }
        }
        
        public static string park_koala_stage16 {
            get {
                return Get("park_koala_stage16", true, 0, true, false, null, null);
            }
        }
        
        /// <summary>
        /// stage17 is the last koala stage, and the task goal follows it.
        /// </summary>
        public static string park_koala_stage17 {
            get {
                return Get("park_koala_stage17", true, 0, true, false, null, null);
            }
        }
        
        /// <summary>
        /// The koala task goal closes the koala group.
        /// </summary>
        public static string park_koala_task_goal {
            get {
                return Get("park_koala_task_goal", true, 0, true, false, null, null);
            }
        }
        
        /// <summary>
        /// Orangutan dialogue runs from a01 to a19, plus a single variant a19a, twenty getters in
        /// the a series.
        /// </summary>
        public static string park_orangutan_dialogue_a01 {
            get {
                return Get("park_orangutan_dialogue_a01", true, 0, true, false, null, null);
            }
        }
        
        public static string park_orangutan_dialogue_a02 {
            get {
                return Get("park_orangutan_dialogue_a02", true, 0, true, false, null, null);
            }
        }
        
        public static string park_orangutan_dialogue_a03 {
            get {
                return Get("park_orangutan_dialogue_a03", true, 0, true, false, null, null);
            }
        }
        
        public static string park_orangutan_dialogue_a04 {
            get {
                return Get("park_orangutan_dialogue_a04", true, 0, true, false, null, null);
            }
        }
        
        public static string park_orangutan_dialogue_a05 {
            get {
                return Get("park_orangutan_dialogue_a05", true, 0, true, false, null, null);
            }
        }
        
        public static string park_orangutan_dialogue_a06 {
            get {
                return Get("park_orangutan_dialogue_a06", true, 0, true, false, null, null);
            }
        }
        
        public static string park_orangutan_dialogue_a07 {
            get {
                return Get("park_orangutan_dialogue_a07", true, 0, true, false, null, null);
            }
        }
        
        public static string park_orangutan_dialogue_a08 {
            get {
                return Get("park_orangutan_dialogue_a08", true, 0, true, false, null, null);
            }
        }
        
        public static string park_orangutan_dialogue_a09 {
            get {
                return Get("park_orangutan_dialogue_a09", true, 0, true, false, null, null);
            }
        }
        
        public static string park_orangutan_dialogue_a10 {
            get {
                return Get("park_orangutan_dialogue_a10", true, 0, true, false, null, null);
            }
        }
        
        public static string park_orangutan_dialogue_a11 {
            get {
                return Get("park_orangutan_dialogue_a11", true, 0, true, false, null, null);
            }
        }
        
        public static string park_orangutan_dialogue_a12 {
            get {
                return Get("park_orangutan_dialogue_a12", true, 0, true, false, null, null);
            }
        }
        
        public static string park_orangutan_dialogue_a13 {
            get {
                return Get("park_orangutan_dialogue_a13", true, 0, true, false, null, null);
            }
        }
        
        public static string park_orangutan_dialogue_a14 {
            get {
                return Get("park_orangutan_dialogue_a14", true, 0, true, false, null, null);
            }
        }
        
        public static string park_orangutan_dialogue_a15 {
            get {
                return Get("park_orangutan_dialogue_a15", true, 0, true, false, null, null);
            }
        }
        
        public static string park_orangutan_dialogue_a16 {
            get {
                return Get("park_orangutan_dialogue_a16", true, 0, true, false, null, null);
            }
        }
        
        public static string park_orangutan_dialogue_a17 {
            get {
                return Get("park_orangutan_dialogue_a17", true, 0, true, false, null, null);
            }
        }
        
        public static string park_orangutan_dialogue_a18 {
            get {
                return Get("park_orangutan_dialogue_a18", true, 0, true, false, null, null);
            }
        }
        
        public static string park_orangutan_dialogue_a19 {
            get {
                return Get("park_orangutan_dialogue_a19", true, 0, true, false, null, null);
            }
        }
        
        /// <summary>
        /// a19a is the only lettered variant in the orangutan a series and sits right after a19.
        /// </summary>
        public static string park_orangutan_dialogue_a19a {
            get {
                return Get("park_orangutan_dialogue_a19a", true, 0, true, false, null, null);
            }
        }
        
        /// <summary>
        /// The orangutan b series has five getters: b01, b01a, b02, b03 and b04.
        /// </summary>
        public static string park_orangutan_dialogue_b01 {
            get {
                return Get("park_orangutan_dialogue_b01", true, 0, true, false, null, null);
            }
        }
        
        public static string park_orangutan_dialogue_b01a {
            get {
                return Get("park_orangutan_dialogue_b01a", true, 0, true, false, null, null);
            }
        }
        
        public static string park_orangutan_dialogue_b02 {
            get {
                return Get("park_orangutan_dialogue_b02", true, 0, true, false, null, null);
            }
        }
        
        public static string park_orangutan_dialogue_b03 {
            get {
                return Get("park_orangutan_dialogue_b03", true, 0, true, false, null, null);
            }
        }
        
        public static string park_orangutan_dialogue_b04 {
            get {
                return Get("park_orangutan_dialogue_b04", true, 0, true, false, null, null);
            }
        }
        
        /// <summary>
        /// The orangutan has two intro keys, intro and intro2, in the digit-appended style.
        /// </summary>
        public static string park_orangutan_dialogue_intro {
            get {
                return Get("park_orangutan_dialogue_intro", true, 0, true, false, null, null);
            }
        }
        
        public static string park_orangutan_dialogue_intro2 {
            get {
                return Get("park_orangutan_dialogue_intro2", true, 0, true, false, null, null);
            }
        }
        
        /// <summary>
        /// The orangutan also has two outro keys, outro and outro2. outro sorts first because it is
        /// a prefix of outro2.
        /// </summary>
        public static string park_orangutan_dialogue_outro {
            get {
                return Get("park_orangutan_dialogue_outro", true, 0, true, false, null, null);
            }
        }
        
        public static string park_orangutan_dialogue_outro2 {
            get {
                return Get("park_orangutan_dialogue_outro2", true, 0, true, false, null, null);
            }
        }
        
        /// <summary>
        /// Orangutan stages run from stage01 to stage06, six getters.
        /// </summary>
        public static string park_orangutan_stage01 {
            get {
                return Get("park_orangutan_stage01", true, 0, true, false, null, null);
            }
        }
        
        public static string park_orangutan_stage02 {
            get {
                return Get("park_orangutan_stage02", true, 0, true, false, null, null);
            }
        }
        
        public static string park_orangutan_stage03 {
            get {
                return Get("park_orangutan_stage03", true, 0, true, false, null, null);
            }
        }
        
        public static string park_orangutan_stage04 {
            get {
                return Get("park_orangutan_stage04", true, 0, true, false, null, null);
            }
        }
        
        public static string park_orangutan_stage05 {
            get {
                return Get("park_orangutan_stage05", true, 0, true, false, null, null);
            }
        }
        
        /// <summary>
        /// This is the last property in the class. A new term added after it keeps the file in
        /// ordinal key order only if its key sorts after park_orangutan_stage06; otherwise it
        /// belongs at its sorted place above.
        /// </summary>
        public static string park_orangutan_stage06 {
            get {
                return Get("park_orangutan_stage06", true, 0, true, false, null, null);
            }
        }
    }
}
