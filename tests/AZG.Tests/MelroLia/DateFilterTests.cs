using MelroLia;
using Xunit;

namespace AZG.Tests.MelroLia;

public class DateFilterTests
{
    [Fact]
    public void NewerAndOlderThan_CompareWithThePeriodsBeforeNow()
    {
        var newer = new DateFilter { Operator = DateFilter.ComparisonOperators.NewerThan, Value = 2, Period = DateFilter.Periods.Weeks };
        var older = new DateFilter { Operator = DateFilter.ComparisonOperators.OlderThan, Value = 1, Period = DateFilter.Periods.Months };

        Assert.True(newer.GetIsValidDate(DateTime.Now.AddDays(-13)));
        Assert.False(newer.GetIsValidDate(DateTime.Now.AddDays(-15)));
        Assert.True(older.GetIsValidDate(DateTime.Now.AddMonths(-1).AddDays(-1)));
        Assert.False(older.GetIsValidDate(DateTime.Now.AddDays(-3)));
    }

    [Fact]
    public void Between_IncludesBothDays_AndAcceptsSwappedBounds()
    {
        var filter = new DateFilter { Operator = DateFilter.ComparisonOperators.Between, DateFrom = new DateTime(2025, 3, 31), DateTo = new DateTime(2025, 3, 1) };

        Assert.True(filter.GetIsValidDate(new DateTime(2025, 3, 1)));
        Assert.True(filter.GetIsValidDate(new DateTime(2025, 3, 31, 23, 59, 0)));
        Assert.False(filter.GetIsValidDate(new DateTime(2025, 4, 1)));
        Assert.True(new DateFilter { Operator = DateFilter.ComparisonOperators.None }.GetIsValidDate(DateTime.MinValue));
    }
}
