/*
 * Emulates foreign-language text by swapping letters and punctuation, one character at a time, for
 * accented or inverted forms when the static flag is set; otherwise strings pass through
 * untouched.
 */
using System.Xml.Serialization;
using System.Linq;
using System.Collections.Generic;

public class Internationalizer 
{
    // Change this flag to enable or disable foreign language emulation
    public static bool InternalizationEnabled { get; set; }

    public static string InternationalizeString( string inputString )
    {
        // When disabled, the input is returned as is, null included; when enabled, a null input
        // makes Select throw.
        if (InternalizationEnabled == false)
        {
            return inputString;
        }

        // Each character maps on its own, so "No?" becomes "Ñó¿", while unmapped characters such
        // as 't' or digits keep their value.
        string outputString = new string(inputString.Select(c => internationalizeChar(c)).ToArray());

        return outputString; 
    }

    private static char internationalizeChar( char inputChar )
    {
        if (_internationalizedCharacterMapping.ContainsKey(inputChar))
        {
            return _internationalizedCharacterMapping[inputChar];
        }
        return inputChar;
    }

    private static Dictionary<char, char> _internationalizedCharacterMapping = new Dictionary<char, char>
    {
        { 'n', 'ñ' }, { 'N', 'Ñ' }, { '?', '¿' }, {'!', '¡'},
        {'a', 'á' }, { 'e', 'é' }, { 'i', 'í' }, { 'o', 'ó' }, { 'u', 'ú' },
        {'A', 'Á'}, {'E', 'É'}, {'I', 'Í'}, {'O', 'Ó'}, {'U', 'Ú'}
    };
}
