using System.Globalization;
using Platinum_DirectApi_Sample.Helper;
using Xunit;

namespace Platinum_DirectApi_Sample.Tests;

public class HelperTests
{
    [Fact]
    public void GenerateHmac_DoesNotDependOnTheOrderOfThePairs()
    {
        var first = new Dictionary<string, string> { { "SN", "X1" }, { "E", "nonce" } };
        var second = new Dictionary<string, string> { { "E", "nonce" }, { "SN", "X1" } };
        Assert.Equal(HmacGenerator.GenerateHmac("secret", first), HmacGenerator.GenerateHmac("secret", second));
        Assert.NotEqual(HmacGenerator.GenerateHmac("secret", first), HmacGenerator.GenerateHmac("other", first));
    }

    [Fact]
    public void GenerateHmac_LeavesTheHmacEntryOutOfTheSignedMessage()
    {
        var pairs = new Dictionary<string, string> { { "E", "n" }, { "SN", "X" } };
        var withHmac = new Dictionary<string, string>(pairs) { { "HMAC", "old" } };
        Assert.Equal(HmacGenerator.ComputeHash("secret", "E=n|SN=X"), HmacGenerator.GenerateHmac("secret", withHmac));
    }

    [Fact]
    public void MakeRandomString_GivesTwentyFourCharactersOfTheAlphabet()
    {
        string nonce = HmacGenerator.MakeRandomString();
        Assert.Equal(24, nonce.Length);
        Assert.All(nonce, c => Assert.Contains(c, "abcdefghijklmnopqrstuvrxyz-+Abx012345%&"));
    }

    [Fact]
    public void LocalizedStrings_FindsItsResources()
    {
        Assert.NotNull(Support.LocalizedStrings.ResourceManager.GetResourceSet(CultureInfo.InvariantCulture, true, false));
    }
}
