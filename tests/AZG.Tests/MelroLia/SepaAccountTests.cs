using MelroLia;
using Xunit;

namespace AZG.Tests.MelroLia;

public class SepaAccountTests
{
    [Fact]
    public void IsValidIban_ChecksCountryLengthAndMod97()
    {
        Assert.True(SepaAccount.IsValidIban("DE89 3704 0044 0532 0130 00"));
        Assert.True(SepaAccount.IsValidIban("at611904300234573201"));
        Assert.False(SepaAccount.IsValidIban("DE88370400440532013000"));   // check digits
        Assert.False(SepaAccount.IsValidIban("DE8937040044053201300"));    // length of DE
        Assert.Equal("DE89 3704 0044 0532 0130 00", SepaAccount.FormatIban("de89370400440532013000"));
    }

    [Fact]
    public void Bic_AndEeaCountry()
    {
        Assert.True(SepaAccount.IsValidBic("COBADEFFXXX"));
        Assert.True(SepaAccount.IsValidBic("cobadeff"));
        Assert.False(SepaAccount.IsValidBic("COBADEF"));
        Assert.True(SepaAccount.IsEeaCountry(SepaAccount.GetCountry("AT611904300234573201")));
        Assert.False(SepaAccount.IsEeaCountry("CH"));
    }
}
