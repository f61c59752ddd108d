using Xunit;

namespace AstroLords.Tests
{
    public class UtilsTests
    {
        [Fact]
        public void KeyByParamsJoinsValuesAndFormatsNullAsEmpty()
        {
            Assert.Equal("1__x", StringUtils.keyByParams(1, null, "x"));
        }
    }
}
