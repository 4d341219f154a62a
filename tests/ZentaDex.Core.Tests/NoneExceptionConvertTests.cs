using Vigil.Utils;

namespace ZentaDex.Core.Tests;

/// <summary>Text that is null, empty or not a value of the type gives the default; valid text gives its value.</summary>
public class NoneExceptionConvertTests
{
    [Theory]
    [InlineData(null, 7, 7)]
    [InlineData("", 7, 7)]
    [InlineData("x12", 7, 7)]
    [InlineData(" 42 ", 7, 42)]
    [InlineData("-3", 7, -3)]
    public void IntegerDefaults(string text, int fallback, int expected)
    {
        Assert.Equal(expected, text.ToInt32WithDefault(fallback));
        Assert.Equal(expected, text.ToLongWithDefault(fallback));
    }

    [Theory]
    [InlineData(null, true, true)]
    [InlineData("maybe", true, true)]
    [InlineData("False", true, false)]
    [InlineData("2", false, true)]
    [InlineData("0", true, false)]
    public void BooleanDefaults(string text, bool fallback, bool expected)
    {
        Assert.Equal(expected, text.ToBooleanWithDefault(fallback));
    }

    /// <summary>The verbose form also takes yes/no, on/off, 1/0 in any case, but no other number.</summary>
    [Theory]
    [InlineData("YES", false, true)]
    [InlineData("off", true, false)]
    [InlineData("1", false, true)]
    [InlineData("2", false, false)]
    [InlineData(null, true, true)]
    public void VerboseBooleanDefaults(string text, bool fallback, bool expected)
    {
        Assert.Equal(expected, text.ToBooleanVerboseWithDefault(fallback));
    }

    [Fact]
    public void DoubleUsesInvariantText()
    {
        Assert.Equal(1.5, "1.5".ToDoubleWithDefault(9));
        Assert.Equal(9, "1,5".ToDoubleWithDefault(9));
    }
}
