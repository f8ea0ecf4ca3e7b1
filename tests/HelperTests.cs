using System;
using WelroTo;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace WelroTo.Tests
{
    public class HelperTests
    {
        [Fact]
        public void DateDiff_counts_days()
        {
            Assert.Equal(3, DateAndTime.DateDiff(DateInterval.Day, new DateTime(2020, 1, 1), new DateTime(2020, 1, 4)));
            Assert.Equal(Environment.GetEnvironmentVariable("HOME"), Environment.GetFolderPath(Environment.SpecialFolder.Personal));
        }
    }
}
