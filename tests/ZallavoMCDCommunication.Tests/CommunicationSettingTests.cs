/*
 * Tests how CommunicationSetting loads from and saves to an XML file. A missing file is created
 * with the defaults, and saved values load back. A file that is not XML raises
 * InvalidDataException and is left untouched, and Clone gives the copy station entries of its own.
 * NewFile gives each test, and the other test classes that need default settings, a random path in
 * the temp folder.
 */
using System.IO;
using Xunit;
using Zallavo.MCD.Common;

namespace Zallavo.MCD.Communication.Tests
{
    public class CommunicationSettingTests
    {
        /// <summary>
        /// A settings file path that does not exist yet.
        /// </summary>
        internal static string NewFile()
        {
            // GetRandomFileName gives a new name on each call, so no two tests share a settings
            // file, and nothing is created at this point.
            return Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".xml");
        }

        [Fact]
        public void MissingFileIsWrittenWithTheDefaults()
        {
            string file = NewFile();

            CommunicationSetting setting = CommunicationSetting.GetInstanceByFile(file);

            // Loading a path that does not exist writes the defaults to it.
            Assert.True(File.Exists(file));
            Assert.Equal(CommunicationFormat.FinsUDP, setting.CommunicationFormat);
            Assert.Equal(9602, setting.LocalPort);
            // Index 1 is the second station, whose default trigger address is 2800 and whose
            // result tag is Result2.
            Assert.Equal(2800, setting.FinsTrigAddrs[1].TrigAddr);
            Assert.Equal("Result2", setting.CIPTrigTags[1].ResultTag);
            // A second load reads the file that the first load wrote and gives the same controller
            // IP.
            Assert.Equal(setting.PLCIP, CommunicationSetting.GetInstanceByFile(file).PLCIP);
        }

        [Fact]
        public void SavedValuesComeBackFromTheFile()
        {
            string file = NewFile();
            CommunicationSetting setting = CommunicationSetting.GetInstanceByFile(file);
            setting.CommunicationFormat = CommunicationFormat.SysmacCIP;
            setting.PLCIP = "127.0.0.1";
            setting.PLCPort = 9600;
            setting.FinsTrigAddrs[1].ResultAddr = 4321;
            setting.CIPTrigTags[0].TrigTag = "A1_Trig";
            // The values are saved with the same XML serializer type that the loader reads with.
            SerializeXml<CommunicationSetting>.WriteXML(setting, file);

            CommunicationSetting loaded = CommunicationSetting.GetInstanceByFile(file);

            Assert.Equal(CommunicationFormat.SysmacCIP, loaded.CommunicationFormat);
            Assert.Equal("127.0.0.1", loaded.PLCIP);
            Assert.Equal(9600, loaded.PLCPort);
            Assert.Equal(4321, loaded.FinsTrigAddrs[1].ResultAddr);
            Assert.Equal("A1_Trig", loaded.CIPTrigTags[0].TrigTag);
        }

        [Fact]
        public void FileThatIsNotXmlIsReportedAndKept()
        {
            string file = NewFile();
            File.WriteAllText(file, "not xml");

            // The text is not XML, so loading fails with InvalidDataException rather than falling
            // back to the defaults.
            Assert.Throws<InvalidDataException>(() => CommunicationSetting.GetInstanceByFile(file));

            // The broken file is not overwritten with the defaults.
            Assert.Equal("not xml", File.ReadAllText(file));
        }

        [Fact]
        public void EditsToACloneLeaveTheStationsOfTheOriginal()
        {
            CommunicationSetting setting = CommunicationSetting.GetInstanceByFile(NewFile());

            // The station arrays of the clone are separate from the original's. Changing the clone
            // leaves the original at its defaults, 2500 and Trig1.
            CommunicationSetting clone = (CommunicationSetting)setting.Clone();
            clone.FinsTrigAddrs[0].TrigAddr = 1234;
            clone.CIPTrigTags[0].TrigTag = "A1_Trig";

            Assert.Equal(1234, clone.FinsTrigAddrs[0].TrigAddr);
            Assert.Equal(2500, setting.FinsTrigAddrs[0].TrigAddr);
            Assert.Equal("Trig1", setting.CIPTrigTags[0].TrigTag);
        }
    }
}
