using FortifyUtils.BrokenAccess;
using FortifyUtils.CryptographicFailure;
using Xunit;

namespace FortifyUtils.Tests;

public class ValidatorTests
{
    [Fact]
    public void PathFilter_KeepsAPlainName()
    {
        Assert.Equal("report", Validator.PathFilter("report"));
    }

    [Fact]
    public void PathFilter_ReplacesInvalidCharacters()
    {
        string filtered = Validator.PathFilter("rep\0ort");
        Assert.False(filtered.Contains('\0'));
        Assert.NotEqual("rep\0ort", filtered);
    }

    [Fact]
    public void SecurityPathFilter_LowerCasesAPathOutsideTheAllowList()
    {
        Assert.Equal("report", Validator.SecurityPathFilter("RePoRt"));
    }

    [Fact]
    public void RemoveSpecialCharacters_DropsCharactersOutsideTheWhiteList()
    {
        Assert.Equal("abc123", Validator.RemoveSpecialCharacters("a\u0001b\u0007c\u001f123"));
    }

    [Fact]
    public void CheckArguments_ReplacesOnlyNull()
    {
        Assert.Equal(string.Empty, Validator.CheckArguments(string.Empty));
        Assert.NotNull(Validator.CheckArguments(null));
    }

    [Fact]
    public void CryptoUtils_RoundTripsThroughSecureString()
    {
        using var secure = CryptoUtils.GetSecurityString("p@ss word");
        Assert.Equal("p@ss word", CryptoUtils.SecurityStringToString(secure));
    }
}
