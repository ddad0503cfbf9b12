/*
 * Checks how AppSettings reads positional command-line values through TestSettings.Initialize. The
 * fifth value picks the platform, the sixth the form conversion type, the seventh the box
 * conversion type, and the last three set the three flags. Unknown or non-"true" values fall back
 * to defaults, and no values at all gives the plain defaults.
 */
using Xunit;

namespace Box2FlexConverter.Tests
{
    public class AppSettingsTests
    {
        [Fact]
        public void CommandLineArgumentsSetPlatformConversionTypesAndFlags()
        {
            // "Form" maps to FormType.Form and "Box-FreeFlex" to BoxType.EachBoxAsFreeFormFlex;
            // each "true" turns on one flag.
            AppSettings settings = TestSettings.Initialize("data.xml", "src", "target", "NewApp", "iphonerc", "Form", "Box-FreeFlex", "true", "true", "true");

            Assert.Equal("iphonerc", settings.PlatformSettings.Name);
            Assert.Equal(FormType.Form, settings.FormConvertionType);
            Assert.Equal(BoxType.EachBoxAsFreeFormFlex, settings.BoxConvertionType);
            Assert.True(settings.convert2Percentages);
            Assert.True(settings.setChildHeightToPreferred);
            Assert.True(settings.Is90FlexApp);
        }

        [Fact]
        public void UnknownArgumentValuesKeepTheDefaultPlatformAndTakeTheFallbackTypes()
        {
            // An unknown platform leaves "android". "Vertical" gives FLex_VerticalForm and "HV"
            // gives EachBoxAsHVFlex. The flags stay false for "yes", "false" and "no" alike.
            AppSettings settings = TestSettings.Initialize("data.xml", "src", "target", "NewApp", "nosuchplatform", "Vertical", "HV", "yes", "false", "no");

            Assert.Equal("android", settings.PlatformSettings.Name);
            Assert.Equal(FormType.FLex_VerticalForm, settings.FormConvertionType);
            Assert.Equal(BoxType.EachBoxAsHVFlex, settings.BoxConvertionType);
            Assert.False(settings.convert2Percentages);
            Assert.False(settings.setChildHeightToPreferred);
            Assert.False(settings.Is90FlexApp);
        }

        [Fact]
        public void WithoutArgumentsTheDefaultsReadTheSmProjectPath()
        {
            // With no values given, the results are android, BoxType.Auto and ProjectType.HCG.
            AppSettings settings = TestSettings.Initialize();

            Assert.Equal("android", settings.PlatformSettings.Name);
            Assert.Equal(BoxType.Auto, settings.BoxConvertionType);
            Assert.NotEqual(ProjectType.Mobile, settings.ProjectType);
            Assert.Equal(ProjectType.HCG, settings.ProjectType);
        }
    }
}
