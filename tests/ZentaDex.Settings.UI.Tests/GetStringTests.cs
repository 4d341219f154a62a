/*
 * Checks the localization lookup's fallbacks: the given default, else the id itself, with options
 * that append a colon or ellipsis and strip the mnemonic ampersand.
 */
using Xunit;
using Vigil.Localization;

namespace ZentaDex.Settings.UI.Tests;

public class GetStringTests
{
    [Fact]
    public void GetString_GivesTheDefaultElseTheId()
    {
        Assert.Equal("Loading", VigilLocalization.GetString("IDS_LOADING", "Loading"));
        Assert.Equal("IDS_LOADING", VigilLocalization.GetString("IDS_LOADING"));
        Assert.Equal("Port:", VigilLocalization.GetString("IDS_PORT", "Port", withColon: true));
        Assert.Equal("Save...", VigilLocalization.GetString("IDS_SAVE", "&Save", withEllipses: true, stripMnemonic: true));
    }
}
