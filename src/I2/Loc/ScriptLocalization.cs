/*
 * Gives read-only string properties that each look up one localization term by a fixed key, all
 * going through Get and then LocalizationManager.GetTranslation. Every property passes only its
 * key, so each lookup uses Get's defaults: FixForRTL true, maxLineLengthForRTL 0, ignoreRTLnumbers
 * true, applyParameters false, no local parameters root and no language override. Nothing is
 * cached or shared, so each read of a property runs a new lookup and returns whatever
 * GetTranslation gives at that moment. Callers who need other options call Get directly with a
 * term string.
 */
using UnityEngine;

namespace I2.Loc
{
    public static partial class ScriptLocalization
	{
        /// <summary>
        /// Shared entry point for every property below, and usable directly when a caller needs
        /// options a property cannot take, such as a language override or applied parameters. It
        /// adds no logic: each argument is handed on in the same order and the translation comes
        /// back unchanged. Because the properties rely on these default values, changing a default
        /// here changes every property's result at once.
        /// </summary>
        public static string Get( string Term, bool FixForRTL=true, int maxLineLengthForRTL =0, bool ignoreRTLnumbers=true, bool applyParameters = false, GameObject localParametersRoot = null, string overrideLanguage = null)
		{
			// Argument order must follow GetTranslation's parameter list. ignoreRTLnumbers and
			// applyParameters are adjacent bools, so swapping them would still compile but would
			// silently change the behaviour of every lookup.
			return LocalizationManager.GetTranslation( Term, FixForRTL, maxLineLengthForRTL, ignoreRTLnumbers, applyParameters, localParametersRoot, overrideLanguage );
		}

	    /// <summary>
	    /// First of six parallel groups, each with fifteen properties for the same animals in the
	    /// same order: Camel, CapeBuffalo, Cheetah, Crocodile, Elephant, Fox, Giraffe, Kangaroo,
	    /// Koala, Lion, MountainGoat, Orangutan, Rhino, Walrus, Zebra. In each group the property
	    /// name equals the key string, with the prefix naming the group and the suffix naming the
	    /// animal. Keeping the groups parallel means a new animal gets one line in each of the six
	    /// groups.
	    /// </summary>
	    public static string Big_Win_Camel						{ get { return Get ( "Big_Win_Camel" ); } }
		public static string Big_Win_CapeBuffalo				{ get { return Get ( "Big_Win_CapeBuffalo" ); } }
		public static string Big_Win_Cheetah					{ get { return Get ( "Big_Win_Cheetah" ); } }
		public static string Big_Win_Crocodile					{ get { return Get ( "Big_Win_Crocodile" ); } }
		public static string Big_Win_Elephant					{ get { return Get ( "Big_Win_Elephant" ); } }
		public static string Big_Win_Fox						{ get { return Get ( "Big_Win_Fox" ); } }
		public static string Big_Win_Giraffe					{ get { return Get ( "Big_Win_Giraffe" ); } }
		public static string Big_Win_Kangaroo					{ get { return Get ( "Big_Win_Kangaroo" ); } }
		public static string Big_Win_Koala						{ get { return Get ( "Big_Win_Koala" ); } }
		public static string Big_Win_Lion						{ get { return Get ( "Big_Win_Lion" ); } }
		public static string Big_Win_MountainGoat				{ get { return Get ( "Big_Win_MountainGoat" ); } }
		public static string Big_Win_Orangutan					{ get { return Get ( "Big_Win_Orangutan" ); } }
		public static string Big_Win_Rhino						{ get { return Get ( "Big_Win_Rhino" ); } }
		public static string Big_Win_Walrus						{ get { return Get ( "Big_Win_Walrus" ); } }
		public static string Big_Win_Zebra						{ get { return Get ( "Big_Win_Zebra" ); } }
		/// <summary>
		/// Same fifteen animals under the Close_Fail_ prefix. The key is written twice, once as the
		/// name and once as the string. Renaming a property without editing its string keeps the
		/// old lookup. Editing only the string changes which term is read while callers still
		/// compile.
		/// </summary>
		public static string Close_Fail_Camel					{ get { return Get ( "Close_Fail_Camel" ); } }
		public static string Close_Fail_CapeBuffalo				{ get { return Get ( "Close_Fail_CapeBuffalo" ); } }
		public static string Close_Fail_Cheetah					{ get { return Get ( "Close_Fail_Cheetah" ); } }
		public static string Close_Fail_Crocodile				{ get { return Get ( "Close_Fail_Crocodile" ); } }
		public static string Close_Fail_Elephant				{ get { return Get ( "Close_Fail_Elephant" ); } }
		public static string Close_Fail_Fox						{ get { return Get ( "Close_Fail_Fox" ); } }
		public static string Close_Fail_Giraffe					{ get { return Get ( "Close_Fail_Giraffe" ); } }
		public static string Close_Fail_Kangaroo				{ get { return Get ( "Close_Fail_Kangaroo" ); } }
		public static string Close_Fail_Koala					{ get { return Get ( "Close_Fail_Koala" ); } }
		public static string Close_Fail_Lion					{ get { return Get ( "Close_Fail_Lion" ); } }
		public static string Close_Fail_MountainGoat			{ get { return Get ( "Close_Fail_MountainGoat" ); } }
		public static string Close_Fail_Orangutan				{ get { return Get ( "Close_Fail_Orangutan" ); } }
		public static string Close_Fail_Rhino					{ get { return Get ( "Close_Fail_Rhino" ); } }
		public static string Close_Fail_Walrus					{ get { return Get ( "Close_Fail_Walrus" ); } }
		public static string Close_Fail_Zebra					{ get { return Get ( "Close_Fail_Zebra" ); } }
		/// <summary>
		/// Close_Win_ group, in the same animal order as the groups above. Keeping that order makes
		/// it easy to check by eye that no animal has been skipped when comparing groups.
		/// </summary>
		public static string Close_Win_Camel					{ get { return Get ( "Close_Win_Camel" ); } }
		public static string Close_Win_CapeBuffalo				{ get { return Get ( "Close_Win_CapeBuffalo" ); } }
		public static string Close_Win_Cheetah					{ get { return Get ( "Close_Win_Cheetah" ); } }
		public static string Close_Win_Crocodile				{ get { return Get ( "Close_Win_Crocodile" ); } }
		public static string Close_Win_Elephant					{ get { return Get ( "Close_Win_Elephant" ); } }
		public static string Close_Win_Fox						{ get { return Get ( "Close_Win_Fox" ); } }
		public static string Close_Win_Giraffe					{ get { return Get ( "Close_Win_Giraffe" ); } }
		public static string Close_Win_Kangaroo					{ get { return Get ( "Close_Win_Kangaroo" ); } }
		public static string Close_Win_Koala					{ get { return Get ( "Close_Win_Koala" ); } }
		public static string Close_Win_Lion						{ get { return Get ( "Close_Win_Lion" ); } }
		public static string Close_Win_MountainGoat				{ get { return Get ( "Close_Win_MountainGoat" ); } }
		public static string Close_Win_Orangutan				{ get { return Get ( "Close_Win_Orangutan" ); } }
		public static string Close_Win_Rhino					{ get { return Get ( "Close_Win_Rhino" ); } }
		public static string Close_Win_Walrus					{ get { return Get ( "Close_Win_Walrus" ); } }
		public static string Close_Win_Zebra					{ get { return Get ( "Close_Win_Zebra" ); } }
		/// <summary>
		/// Last_Move_ group for the same fifteen animals. As elsewhere, the getter holds no state,
		/// so reading the property twice performs two lookups.
		/// </summary>
		public static string Last_Move_Camel					{ get { return Get ( "Last_Move_Camel" ); } }
		public static string Last_Move_CapeBuffalo				{ get { return Get ( "Last_Move_CapeBuffalo" ); } }
		public static string Last_Move_Cheetah					{ get { return Get ( "Last_Move_Cheetah" ); } }
		public static string Last_Move_Crocodile				{ get { return Get ( "Last_Move_Crocodile" ); } }
		public static string Last_Move_Elephant					{ get { return Get ( "Last_Move_Elephant" ); } }
		public static string Last_Move_Fox						{ get { return Get ( "Last_Move_Fox" ); } }
		public static string Last_Move_Giraffe					{ get { return Get ( "Last_Move_Giraffe" ); } }
		public static string Last_Move_Kangaroo					{ get { return Get ( "Last_Move_Kangaroo" ); } }
		public static string Last_Move_Koala					{ get { return Get ( "Last_Move_Koala" ); } }
		public static string Last_Move_Lion						{ get { return Get ( "Last_Move_Lion" ); } }
		public static string Last_Move_MountainGoat				{ get { return Get ( "Last_Move_MountainGoat" ); } }
		public static string Last_Move_Orangutan				{ get { return Get ( "Last_Move_Orangutan" ); } }
		public static string Last_Move_Rhino					{ get { return Get ( "Last_Move_Rhino" ); } }
		public static string Last_Move_Walrus					{ get { return Get ( "Last_Move_Walrus" ); } }
		public static string Last_Move_Zebra					{ get { return Get ( "Last_Move_Zebra" ); } }
		/// <summary>
		/// TiedHare_ group. The animal suffix matches the other groups exactly, including the
		/// CapeBuffalo and MountainGoat spellings, so keys built from the same animal name line up
		/// across groups.
		/// </summary>
		public static string TiedHare_Camel						{ get { return Get ( "TiedHare_Camel" ); } }
		public static string TiedHare_CapeBuffalo				{ get { return Get ( "TiedHare_CapeBuffalo" ); } }
		public static string TiedHare_Cheetah					{ get { return Get ( "TiedHare_Cheetah" ); } }
		public static string TiedHare_Crocodile					{ get { return Get ( "TiedHare_Crocodile" ); } }
		public static string TiedHare_Elephant					{ get { return Get ( "TiedHare_Elephant" ); } }
		public static string TiedHare_Fox						{ get { return Get ( "TiedHare_Fox" ); } }
		public static string TiedHare_Giraffe					{ get { return Get ( "TiedHare_Giraffe" ); } }
		public static string TiedHare_Kangaroo					{ get { return Get ( "TiedHare_Kangaroo" ); } }
		public static string TiedHare_Koala						{ get { return Get ( "TiedHare_Koala" ); } }
		public static string TiedHare_Lion						{ get { return Get ( "TiedHare_Lion" ); } }
		public static string TiedHare_MountainGoat				{ get { return Get ( "TiedHare_MountainGoat" ); } }
		public static string TiedHare_Orangutan					{ get { return Get ( "TiedHare_Orangutan" ); } }
		public static string TiedHare_Rhino						{ get { return Get ( "TiedHare_Rhino" ); } }
		public static string TiedHare_Walrus					{ get { return Get ( "TiedHare_Walrus" ); } }
		public static string TiedHare_Zebra						{ get { return Get ( "TiedHare_Zebra" ); } }
		/// <summary>
		/// WinStreak_Max_ group, the last of the six per-animal groups. After this point the
		/// properties no longer follow the fifteen-animal pattern.
		/// </summary>
		public static string WinStreak_Max_Camel				{ get { return Get ( "WinStreak_Max_Camel" ); } }
		public static string WinStreak_Max_CapeBuffalo			{ get { return Get ( "WinStreak_Max_CapeBuffalo" ); } }
		public static string WinStreak_Max_Cheetah				{ get { return Get ( "WinStreak_Max_Cheetah" ); } }
		public static string WinStreak_Max_Crocodile			{ get { return Get ( "WinStreak_Max_Crocodile" ); } }
		public static string WinStreak_Max_Elephant				{ get { return Get ( "WinStreak_Max_Elephant" ); } }
		public static string WinStreak_Max_Fox					{ get { return Get ( "WinStreak_Max_Fox" ); } }
		public static string WinStreak_Max_Giraffe				{ get { return Get ( "WinStreak_Max_Giraffe" ); } }
		public static string WinStreak_Max_Kangaroo				{ get { return Get ( "WinStreak_Max_Kangaroo" ); } }
		public static string WinStreak_Max_Koala				{ get { return Get ( "WinStreak_Max_Koala" ); } }
		public static string WinStreak_Max_Lion					{ get { return Get ( "WinStreak_Max_Lion" ); } }
		public static string WinStreak_Max_MountainGoat			{ get { return Get ( "WinStreak_Max_MountainGoat" ); } }
		public static string WinStreak_Max_Orangutan			{ get { return Get ( "WinStreak_Max_Orangutan" ); } }
		public static string WinStreak_Max_Rhino				{ get { return Get ( "WinStreak_Max_Rhino" ); } }
		public static string WinStreak_Max_Walrus				{ get { return Get ( "WinStreak_Max_Walrus" ); } }
		public static string WinStreak_Max_Zebra				{ get { return Get ( "WinStreak_Max_Zebra" ); } }
		/// <summary>
		/// From here on come single terms, followed by per-animal quote and story sets. Names still
		/// equal keys, with one exception on the next line.
		/// </summary>
		public static string accept								{ get { return Get ( "accept" ); } }
		/// <summary>
		/// Unlike every other property, the key here has a space where the name has an underscore.
		/// A search for the key text "accept_all" will not find this term, and tooling that derives
		/// keys from property names would not match it.
		/// </summary>
		public static string accept_all							{ get { return Get ( "accept all" ); } }
		public static string admin_gift							{ get { return Get ( "admin_gift" ); } }
		public static string admin_name							{ get { return Get ( "admin_name" ); } }
		/// <summary>
		/// Camel has five quotes, 01 to 05, while the other animals with quotes here have four.
		/// Quote numbers are zero-padded to two digits, but story numbers are not. For example,
		/// quote 3 is "animalCamel_quote03" but story 3 is "animalCamel_story_3", so code that
		/// builds keys from an index must format the two sets differently.
		/// </summary>
		public static string animalCamel_quote01				{ get { return Get ( "animalCamel_quote01" ); } }
		public static string animalCamel_quote02				{ get { return Get ( "animalCamel_quote02" ); } }
		public static string animalCamel_quote03				{ get { return Get ( "animalCamel_quote03" ); } }
		public static string animalCamel_quote04				{ get { return Get ( "animalCamel_quote04" ); } }
		public static string animalCamel_quote05				{ get { return Get ( "animalCamel_quote05" ); } }
		/// <summary>
		/// Camel's story set runs from story_0 to story_6, which is seven terms. The same 0 to 6
		/// span is used by the Crocodile, Fox, Giraffe, Kangaroo, Koala, Lion, Pig and Ram story
		/// sets.
		/// </summary>
		public static string animalCamel_story_0				{ get { return Get ( "animalCamel_story_0" ); } }
		public static string animalCamel_story_1				{ get { return Get ( "animalCamel_story_1" ); } }
		public static string animalCamel_story_2				{ get { return Get ( "animalCamel_story_2" ); } }
		public static string animalCamel_story_3				{ get { return Get ( "animalCamel_story_3" ); } }
		public static string animalCamel_story_4				{ get { return Get ( "animalCamel_story_4" ); } }
		public static string animalCamel_story_5				{ get { return Get ( "animalCamel_story_5" ); } }
		public static string animalCamel_story_6				{ get { return Get ( "animalCamel_story_6" ); } }
		/// <summary>
		/// Cheetah has four quotes and no story properties in this class.
		/// </summary>
		public static string animalCheetah_quote01				{ get { return Get ( "animalCheetah_quote01" ); } }
		public static string animalCheetah_quote02				{ get { return Get ( "animalCheetah_quote02" ); } }
		public static string animalCheetah_quote03				{ get { return Get ( "animalCheetah_quote03" ); } }
		public static string animalCheetah_quote04				{ get { return Get ( "animalCheetah_quote04" ); } }
		/// <summary>
		/// Crocodile has four quotes followed by a seven-term story set.
		/// </summary>
		public static string animalCrocodile_quote01			{ get { return Get ( "animalCrocodile_quote01" ); } }
		public static string animalCrocodile_quote02			{ get { return Get ( "animalCrocodile_quote02" ); } }
		public static string animalCrocodile_quote03			{ get { return Get ( "animalCrocodile_quote03" ); } }
		public static string animalCrocodile_quote04			{ get { return Get ( "animalCrocodile_quote04" ); } }
		public static string animalCrocodile_story_0			{ get { return Get ( "animalCrocodile_story_0" ); } }
		public static string animalCrocodile_story_1			{ get { return Get ( "animalCrocodile_story_1" ); } }
		public static string animalCrocodile_story_2			{ get { return Get ( "animalCrocodile_story_2" ); } }
		public static string animalCrocodile_story_3			{ get { return Get ( "animalCrocodile_story_3" ); } }
		public static string animalCrocodile_story_4			{ get { return Get ( "animalCrocodile_story_4" ); } }
		public static string animalCrocodile_story_5			{ get { return Get ( "animalCrocodile_story_5" ); } }
		public static string animalCrocodile_story_6			{ get { return Get ( "animalCrocodile_story_6" ); } }
		/// <summary>
		/// Elephant, like Cheetah, has only four quotes here.
		/// </summary>
		public static string animalElephant_quote01				{ get { return Get ( "animalElephant_quote01" ); } }
		public static string animalElephant_quote02				{ get { return Get ( "animalElephant_quote02" ); } }
		public static string animalElephant_quote03				{ get { return Get ( "animalElephant_quote03" ); } }
		public static string animalElephant_quote04				{ get { return Get ( "animalElephant_quote04" ); } }
		/// <summary>
		/// Fox has four quotes and a seven-term story set. The layout is the same as Crocodile's,
		/// so index-based key building works the same way for both.
		/// </summary>
		public static string animalFox_quote01					{ get { return Get ( "animalFox_quote01" ); } }
		public static string animalFox_quote02					{ get { return Get ( "animalFox_quote02" ); } }
		public static string animalFox_quote03					{ get { return Get ( "animalFox_quote03" ); } }
		public static string animalFox_quote04					{ get { return Get ( "animalFox_quote04" ); } }
		public static string animalFox_story_0					{ get { return Get ( "animalFox_story_0" ); } }
		public static string animalFox_story_1					{ get { return Get ( "animalFox_story_1" ); } }
		public static string animalFox_story_2					{ get { return Get ( "animalFox_story_2" ); } }
		public static string animalFox_story_3					{ get { return Get ( "animalFox_story_3" ); } }
		public static string animalFox_story_4					{ get { return Get ( "animalFox_story_4" ); } }
		public static string animalFox_story_5					{ get { return Get ( "animalFox_story_5" ); } }
		public static string animalFox_story_6					{ get { return Get ( "animalFox_story_6" ); } }
		/// <summary>
		/// Giraffe has four quotes and stories 0 to 6.
		/// </summary>
		public static string animalGiraffe_quote01				{ get { return Get ( "animalGiraffe_quote01" ); } }
		public static string animalGiraffe_quote02				{ get { return Get ( "animalGiraffe_quote02" ); } }
		public static string animalGiraffe_quote03				{ get { return Get ( "animalGiraffe_quote03" ); } }
		public static string animalGiraffe_quote04				{ get { return Get ( "animalGiraffe_quote04" ); } }
		public static string animalGiraffe_story_0				{ get { return Get ( "animalGiraffe_story_0" ); } }
		public static string animalGiraffe_story_1				{ get { return Get ( "animalGiraffe_story_1" ); } }
		public static string animalGiraffe_story_2				{ get { return Get ( "animalGiraffe_story_2" ); } }
		public static string animalGiraffe_story_3				{ get { return Get ( "animalGiraffe_story_3" ); } }
		public static string animalGiraffe_story_4				{ get { return Get ( "animalGiraffe_story_4" ); } }
		public static string animalGiraffe_story_5				{ get { return Get ( "animalGiraffe_story_5" ); } }
		public static string animalGiraffe_story_6				{ get { return Get ( "animalGiraffe_story_6" ); } }
		/// <summary>
		/// Kangaroo has four quotes and stories 0 to 6.
		/// </summary>
		public static string animalKangaroo_quote01				{ get { return Get ( "animalKangaroo_quote01" ); } }
		public static string animalKangaroo_quote02				{ get { return Get ( "animalKangaroo_quote02" ); } }
		public static string animalKangaroo_quote03				{ get { return Get ( "animalKangaroo_quote03" ); } }
		public static string animalKangaroo_quote04				{ get { return Get ( "animalKangaroo_quote04" ); } }
		public static string animalKangaroo_story_0				{ get { return Get ( "animalKangaroo_story_0" ); } }
		public static string animalKangaroo_story_1				{ get { return Get ( "animalKangaroo_story_1" ); } }
		public static string animalKangaroo_story_2				{ get { return Get ( "animalKangaroo_story_2" ); } }
		public static string animalKangaroo_story_3				{ get { return Get ( "animalKangaroo_story_3" ); } }
		public static string animalKangaroo_story_4				{ get { return Get ( "animalKangaroo_story_4" ); } }
		public static string animalKangaroo_story_5				{ get { return Get ( "animalKangaroo_story_5" ); } }
		public static string animalKangaroo_story_6				{ get { return Get ( "animalKangaroo_story_6" ); } }
		/// <summary>
		/// Koala has two story sets. The alt_story set sorts before the quotes and the main stories
		/// because the entries are listed alphabetically by name. Both story sets span 0 to 6, so
		/// the same index works in either.
		/// </summary>
		public static string animalKoala_alt_story_0			{ get { return Get ( "animalKoala_alt_story_0" ); } }
		public static string animalKoala_alt_story_1			{ get { return Get ( "animalKoala_alt_story_1" ); } }
		public static string animalKoala_alt_story_2			{ get { return Get ( "animalKoala_alt_story_2" ); } }
		public static string animalKoala_alt_story_3			{ get { return Get ( "animalKoala_alt_story_3" ); } }
		public static string animalKoala_alt_story_4			{ get { return Get ( "animalKoala_alt_story_4" ); } }
		public static string animalKoala_alt_story_5			{ get { return Get ( "animalKoala_alt_story_5" ); } }
		public static string animalKoala_alt_story_6			{ get { return Get ( "animalKoala_alt_story_6" ); } }
		/// <summary>
		/// Koala's four quotes sit between its alt_story and story sets. The listing order has no
		/// effect on behaviour.
		/// </summary>
		public static string animalKoala_quote01				{ get { return Get ( "animalKoala_quote01" ); } }
		public static string animalKoala_quote02				{ get { return Get ( "animalKoala_quote02" ); } }
		public static string animalKoala_quote03				{ get { return Get ( "animalKoala_quote03" ); } }
		public static string animalKoala_quote04				{ get { return Get ( "animalKoala_quote04" ); } }
		public static string animalKoala_story_0				{ get { return Get ( "animalKoala_story_0" ); } }
		public static string animalKoala_story_1				{ get { return Get ( "animalKoala_story_1" ); } }
		public static string animalKoala_story_2				{ get { return Get ( "animalKoala_story_2" ); } }
		public static string animalKoala_story_3				{ get { return Get ( "animalKoala_story_3" ); } }
		public static string animalKoala_story_4				{ get { return Get ( "animalKoala_story_4" ); } }
		public static string animalKoala_story_5				{ get { return Get ( "animalKoala_story_5" ); } }
		public static string animalKoala_story_6				{ get { return Get ( "animalKoala_story_6" ); } }
		/// <summary>
		/// Lion has four quotes and stories 0 to 6.
		/// </summary>
		public static string animalLion_quote01					{ get { return Get ( "animalLion_quote01" ); } }
		public static string animalLion_quote02					{ get { return Get ( "animalLion_quote02" ); } }
		public static string animalLion_quote03					{ get { return Get ( "animalLion_quote03" ); } }
		public static string animalLion_quote04					{ get { return Get ( "animalLion_quote04" ); } }
		public static string animalLion_story_0					{ get { return Get ( "animalLion_story_0" ); } }
		public static string animalLion_story_1					{ get { return Get ( "animalLion_story_1" ); } }
		public static string animalLion_story_2					{ get { return Get ( "animalLion_story_2" ); } }
		public static string animalLion_story_3					{ get { return Get ( "animalLion_story_3" ); } }
		public static string animalLion_story_4					{ get { return Get ( "animalLion_story_4" ); } }
		public static string animalLion_story_5					{ get { return Get ( "animalLion_story_5" ); } }
		public static string animalLion_story_6					{ get { return Get ( "animalLion_story_6" ); } }
		/// <summary>
		/// Orangutan has only four quotes here, with no story set.
		/// </summary>
		public static string animalOrangutan_quote01			{ get { return Get ( "animalOrangutan_quote01" ); } }
		public static string animalOrangutan_quote02			{ get { return Get ( "animalOrangutan_quote02" ); } }
		public static string animalOrangutan_quote03			{ get { return Get ( "animalOrangutan_quote03" ); } }
		public static string animalOrangutan_quote04			{ get { return Get ( "animalOrangutan_quote04" ); } }
		/// <summary>
		/// Pig is not one of the fifteen animals in the per-animal groups above, yet it has the
		/// fullest set here: alt_story 0 to 6, four quotes, and story 0 to 6.
		/// </summary>
		public static string animalPig_alt_story_0				{ get { return Get ( "animalPig_alt_story_0" ); } }
		public static string animalPig_alt_story_1				{ get { return Get ( "animalPig_alt_story_1" ); } }
		public static string animalPig_alt_story_2				{ get { return Get ( "animalPig_alt_story_2" ); } }
		public static string animalPig_alt_story_3				{ get { return Get ( "animalPig_alt_story_3" ); } }
		public static string animalPig_alt_story_4				{ get { return Get ( "animalPig_alt_story_4" ); } }
		public static string animalPig_alt_story_5				{ get { return Get ( "animalPig_alt_story_5" ); } }
		public static string animalPig_alt_story_6				{ get { return Get ( "animalPig_alt_story_6" ); } }
		public static string animalPig_quote01					{ get { return Get ( "animalPig_quote01" ); } }
		public static string animalPig_quote02					{ get { return Get ( "animalPig_quote02" ); } }
		public static string animalPig_quote03					{ get { return Get ( "animalPig_quote03" ); } }
		public static string animalPig_quote04					{ get { return Get ( "animalPig_quote04" ); } }
		/// <summary>
		/// Pig's main story set uses the same unpadded numbering as its alt_story set above.
		/// </summary>
		public static string animalPig_story_0					{ get { return Get ( "animalPig_story_0" ); } }
		public static string animalPig_story_1					{ get { return Get ( "animalPig_story_1" ); } }
		public static string animalPig_story_2					{ get { return Get ( "animalPig_story_2" ); } }
		public static string animalPig_story_3					{ get { return Get ( "animalPig_story_3" ); } }
		public static string animalPig_story_4					{ get { return Get ( "animalPig_story_4" ); } }
		public static string animalPig_story_5					{ get { return Get ( "animalPig_story_5" ); } }
		public static string animalPig_story_6					{ get { return Get ( "animalPig_story_6" ); } }
		/// <summary>
		/// Ram is also outside the fifteen-animal groups. It has four quotes and a seven-term story
		/// set.
		/// </summary>
		public static string animalRam_quote01					{ get { return Get ( "animalRam_quote01" ); } }
		public static string animalRam_quote02					{ get { return Get ( "animalRam_quote02" ); } }
		public static string animalRam_quote03					{ get { return Get ( "animalRam_quote03" ); } }
		public static string animalRam_quote04					{ get { return Get ( "animalRam_quote04" ); } }
		public static string animalRam_story_0					{ get { return Get ( "animalRam_story_0" ); } }
		public static string animalRam_story_1					{ get { return Get ( "animalRam_story_1" ); } }
		public static string animalRam_story_2					{ get { return Get ( "animalRam_story_2" ); } }
		public static string animalRam_story_3					{ get { return Get ( "animalRam_story_3" ); } }
		public static string animalRam_story_4					{ get { return Get ( "animalRam_story_4" ); } }
		public static string animalRam_story_5					{ get { return Get ( "animalRam_story_5" ); } }
		public static string animalRam_story_6					{ get { return Get ( "animalRam_story_6" ); } }
		/// <summary>
		/// Rhino has four quotes. Its story set differs from the others: it runs 0 to 4 with an
		/// extra 1v2 term, six in total, rather than 0 to 6.
		/// </summary>
		public static string animalRhino_quote01				{ get { return Get ( "animalRhino_quote01" ); } }
		public static string animalRhino_quote02				{ get { return Get ( "animalRhino_quote02" ); } }
		public static string animalRhino_quote03				{ get { return Get ( "animalRhino_quote03" ); } }
		public static string animalRhino_quote04				{ get { return Get ( "animalRhino_quote04" ); } }
		public static string animalRhino_story_0				{ get { return Get ( "animalRhino_story_0" ); } }
		public static string animalRhino_story_1				{ get { return Get ( "animalRhino_story_1" ); } }
		/// <summary>
		/// The 1v2 suffix is not a number, so a key built by appending an integer index never
		/// reaches this term. A caller has to name it explicitly.
		/// </summary>
		public static string animalRhino_story_1v2				{ get { return Get ( "animalRhino_story_1v2" ); } }
		public static string animalRhino_story_2				{ get { return Get ( "animalRhino_story_2" ); } }
		public static string animalRhino_story_3				{ get { return Get ( "animalRhino_story_3" ); } }
		public static string animalRhino_story_4				{ get { return Get ( "animalRhino_story_4" ); } }
		/// <summary>
		/// These two sit after the alphabetical run. Their position does not matter, because every
		/// property is looked up by its own key.
		/// </summary>
		public static string try_again						{ get { return Get ( "try_again" ); } }
		/// <summary>
		/// Name and key match, and the getter works like every other: a direct Get call with
		/// default options and no stored result.
		/// </summary>
		public static string reset_game						{ get { return Get ( "reset_game" ); } }
	}
}
