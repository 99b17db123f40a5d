/*
 * xUnit checks that the localization helper maps each requested resource key to its English text,
 * and that the generated resource properties load their strings.
 */
using System.Collections.Generic;
using pc_notification;
using pc_notification.Properties;
using Xunit;

namespace IxraVan.Tests
{
    public class LocalizationTests
    {
        [Fact]
        public void TranslationsGiveEachKeysTextNullForUnknownAndSkipNullKeys()
        {
            var texts = LocalizationHelper.getTranslationsForStrings(new List<string> { "SoundDefault", "NoSuchKey", null, "SelectShareScreenFormat" });

            // Four keys go in, but the null one is skipped, leaving three entries.
            Assert.Equal(3, texts.Count);
            Assert.Equal("Default", texts["SoundDefault"]);
            Assert.Equal("Share Screen with {0}", texts["SelectShareScreenFormat"]);
            // An unknown key still gets an entry, holding null.
            Assert.Null(texts["NoSuchKey"]);
        }

        [Fact]
        public void ResourceStringsLoad()
        {
            Assert.Equal("Default", Resources.SoundDefault);
            Assert.Equal("Windows Sound File (.wav)|*.wav|All Files (*.*)|*.*", Resources.WindowsSoundFiles);
        }
    }
}
