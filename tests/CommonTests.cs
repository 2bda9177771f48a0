/*
 * Checks the shared Resources class: it must expose exactly 151 public static strings, none of
 * them null or empty.
 */
namespace Fentetia.Tests
{
    using System.Linq;
    using System.Reflection;

    using Fentetia.Pcee.Common.Properties;
    using Xunit;

    public class CommonTests
    {
        [Fact]
        public void EveryResourceStringResolves()
        {
            var strings = typeof(Resources).GetProperties(BindingFlags.Public | BindingFlags.Static).Where(p => p.PropertyType == typeof(string)).ToList();

            Assert.Equal(151, strings.Count);
            // The property name is the failure message, so a failure names the string that is
            // missing.
            Assert.All(strings, p => Assert.False(string.IsNullOrEmpty((string)p.GetValue(null)), p.Name));
            Assert.Equal("OK", Resources.IDS_OK);
        }
    }
}
