/*
 * Holds the list of end-of-content events, read from JSON through LitJson.
 */
using LitJson;
using System.Collections.Generic;

[System.Serializable]
public class EndOfContentConfig
{
    [JsonInclude] public List<EndOfContentEvent> Events;
}
