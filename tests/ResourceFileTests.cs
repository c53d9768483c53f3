/*
 * Checks two static helpers. Once a resource manager is set, every non-public static property of
 * ResourceFile must yield a non-empty string. CheckOutlookIs64Bit must return false and clear its
 * ref argument when no Outlook keys are present.
 */
using System.Reflection;
using MailMigrationWizard;
using SYSLocalLibrary;
using Xunit;

namespace MailMigrationWizard.Tests
{
    public class ResourceFileTests
    {
        [Fact]
        public void EveryResourceFileStringComesFromTheShippedResource()
        {
            ResourceFile.ResourceStrManager = new ClassResourceManager();
            foreach (PropertyInfo objProperty in typeof(ResourceFile).GetProperties(BindingFlags.Static | BindingFlags.NonPublic))
            {
                string strValue = (string)objProperty.GetValue(null);
                // The property name is passed as the failure message, so an empty entry is
                // reported by name.
                Assert.False(string.IsNullOrEmpty(strValue), objProperty.Name);
            }
            Assert.Equal("Temp", ResourceFile.TEMP_FOLDER_NAME);
        }

        [Fact]
        public void OutlookIsNotSixtyFourBitWithoutOutlookKeys()
        {
            string strVersion = "x";
            Assert.False(MessageClass.CheckOutlookIs64Bit(ref strVersion));
            Assert.Equal("", strVersion);
        }
    }
}
