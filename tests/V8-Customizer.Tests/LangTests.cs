/*
 * Checks that Lang offers three language names, gives French text for index 1 and falls back to
 * English for an unknown index such as 99.
 */
using System.Linq;
using Xunit;

namespace V8_Customizer.Tests
{
    public class LangTests
    {
        [Fact]
        public void Languages_fall_back_to_English()
        {
            Lang.init();
            Assert.Equal(new[] { "English", "Français", "Español" }, Lang.getNames().Distinct());
            Lang.setLanguage(1);
            Assert.Equal("Aucun lecteur détecté", Lang.get(Lang.ERROR_NO_READER));
            Lang.setLanguage(99);
            Assert.Equal("No reader found", Lang.get(Lang.ERROR_NO_READER));
        }
    }
}
