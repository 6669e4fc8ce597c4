/*
 * Checks that SettingsFactory loads every non-empty leaf value of the shipped settings file into
 * the BaseSettings property of the same name. It also checks that a local file overrides shipped
 * values, while missing or unaccepted values take defaults.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using DrariBex.CustomizationReourses;
using Xunit;

namespace DrariBex.Tests.CustomizationReourses
{
    public class SettingsFactoryTests
    {
        [Fact]
        public void ReadsEveryValueTheShippedFileHolds()
        {
            BaseSettings settings = SettingsFactory.Load(SettingsFactory.SettingsFile);
            // Only elements without child elements and with a non-empty value are compared.
            foreach (XElement item in XDocument.Load(SettingsFactory.SettingsFile).Root.Elements().Where(e => !e.HasElements && e.Value != ""))
            {
                object value = typeof(BaseSettings).GetProperty(item.Name.LocalName).GetValue(settings, null);
                // Values are converted with the invariant culture and compared ignoring case, so a
                // bool read as True equals the text true.
                Assert.Equal(item.Value, Convert.ToString(value, CultureInfo.InvariantCulture), ignoreCase: true);
            }
        }

        [Fact]
        public void LocalFileOverridesAndMissingSettingsTakeDefaults()
        {
            string shipped = Path.GetTempFileName(), local = Path.GetTempFileName();
            File.WriteAllText(shipped, "<Settings><SchoolNo>dx</SchoolNo><HttpServerIP>cloud.school.example</HttpServerIP></Settings>");
            File.WriteAllText(local, "<Settings><HttpServerIP>127.0.0.1</HttpServerIP><HttpServerPort>8081</HttpServerPort><XXConfig>custom</XXConfig></Settings>");

            BaseSettings settings = SettingsFactory.Load(shipped, local);

            Assert.Equal("dx", settings.SchoolNo);
            // The local XXConfig value custom is not kept; the setting ends up as
            // DrariBexConfig.Zenreren.
            Assert.Equal(DrariBexConfig.Zenreren, settings.XXConfig);
            // Built from the local file's IP and port plus the cloudlexueserver context path.
            Assert.Equal("http://127.0.0.1:8081/cloudlexueserver", settings.HttpServerWithContext);
            Assert.Equal("", settings.FensaVioServer);
            // Absent from both files, the image size limit takes its default of 20 MB, 20971520
            // bytes.
            Assert.Equal(20L * 1024 * 1024, settings.MaxImageFileSize);
            File.Delete(shipped);
            File.Delete(local);
        }
    }
}
