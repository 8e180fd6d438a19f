// JsonMapper honours the game's [JsonIgnore] and [JsonInclude] members once UnityTypeBindings has been registered.
using System;
using LitJson;
using Xunit;

namespace Game.Tests
{
using Assert = Xunit.Assert;

public class JsonMapperAttributeTests
{
    public JsonMapperAttributeTests()
    {
        UnityTypeBindings.Register();
    }

    [Fact]
    public void AlternatorStateIsSavedWithoutItsIgnoredLinkAndLoadsBack()
    {
        var on = new AlternatorState(1, "on");
        var off = new AlternatorState(2, "off");
        // The states link round in a loop: written out, NextState would never end.
        on.NextState = off;
        off.NextState = on;

        string json = JsonMapper.ToJson(on);
        AlternatorState loaded = JsonMapper.ToObject<AlternatorState>(json);

        Assert.DoesNotContain("NextState", json);
        Assert.Equal(1, loaded.NumID);
        Assert.Equal("on", loaded.Name);
        Assert.Null(loaded.NextState);
    }
}
}
