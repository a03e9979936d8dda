/*
 * Tests UserInfo's encrypted settings file and its validation. xUnit builds a new
 * UserInfoFileTests instance for each test. Each test therefore gets its own random ProgramData
 * folder, set up in the constructor and deleted in Dispose, along with the config folder derived
 * from it. The validation rows sit at the length limits and at the characters allowed in user
 * names.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;
using Xunit;

namespace Plus.EverDrv.Tests
{
    /// <summary>
    /// Points the config folder at a temp folder through ProgramData, and removes it afterwards.
    /// </summary>
    public class UserInfoFileTests : IDisposable
    {
        /// <summary>
        /// A fresh random name under the temp path for each test instance.
        /// </summary>
        private readonly string programData = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

        public UserInfoFileTests()
        {
            Environment.SetEnvironmentVariable("ProgramData", programData);
            // CreateDirectory also makes the missing programData folder itself, which Dispose
            // later deletes recursively.
            Directory.CreateDirectory(UserInfo.GetFolderNameForConfigFile());
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("ProgramData", null);
            Directory.Delete(programData, true);
        }

        private string SettingsFile()
        {
            // Searches the whole temp tree because the settings file sits in a subfolder; Single
            // also fails the test if there are zero files or several.
            return Directory.GetFiles(programData, "EverDrv.bin", SearchOption.AllDirectories).Single();
        }

        [Fact]
        public void WriteFile_saves_the_six_fields_encrypted_and_ReadFile_loads_them()
        {
            string[] fields = { "ver-3", "alice", "secret1", "Work", "store-url", "token-x" };
            new UserInfo { Version = fields[0], UserName = fields[1], Password = fields[2], NoteBook = fields[3], NoteStore = fields[4], AccessToken = fields[5] }.WriteFile();

            string onDisk = Encoding.UTF8.GetString(File.ReadAllBytes(SettingsFile()));
            // Decoding the raw bytes as UTF-8 and finding none of the six values shows that none
            // of them is stored as plain text.
            Assert.All(fields, field => Assert.DoesNotContain(field, onDisk));
            UserInfo ui = UserInfo.ReadFile();
            Assert.Equal(fields, new[] { ui.Version, ui.UserName, ui.Password, ui.NoteBook, ui.NoteStore, ui.AccessToken });
        }

        [Fact]
        public void ReadFile_without_a_file_gives_the_defaults()
        {
            UserInfo ui = UserInfo.ReadFile();
            // With no file present, ReadFile gives the defaults: version "2", notebook "SAMPLE
            // UPIC", and settings that fail IsValid.
            Assert.Equal("2", ui.Version);
            Assert.Equal("SAMPLE UPIC", ui.NoteBook);
            Assert.False(ui.IsValid());
        }

        [Fact]
        public void ReadFile_of_a_file_cut_short_throws()
        {
            new UserInfo { UserName = "alice", Password = "secret1" }.WriteFile();
            string file = SettingsFile();
            byte[] bytes = File.ReadAllBytes(file);
            // Drops the last three bytes so that decrypting the shortened file fails; ThrowsAny
            // also accepts exceptions derived from CryptographicException.
            File.WriteAllBytes(file, bytes.Take(bytes.Length - 3).ToArray());
            Assert.ThrowsAny<CryptographicException>(() => UserInfo.ReadFile());
        }

        [Fact]
        public void Config_folder_is_under_ProgramData_else_the_exe_folder()
        {
            string exeFolder = Path.GetDirectoryName(Application.ExecutablePath);
            string folder = UserInfo.GetFolderNameForConfigFile();
            // Expects ProgramData followed by a backslash as the prefix, and the exe folder's own
            // name as the last part of the path.
            Assert.StartsWith(programData + "\\", folder);
            Assert.EndsWith(Path.GetFileName(exeFolder), folder);

            // With ProgramData unset, the method falls back to the folder of the running
            // executable.
            Environment.SetEnvironmentVariable("ProgramData", null);
            Assert.Equal(exeFolder, UserInfo.GetFolderNameForConfigFile());
        }
    }

    public class UserInfoValidationTests
    {
        /// <summary>
        /// Each row gives a user name, password, notebook and the expected result. The rows pin
        /// lengths 64, 64 and 100 as accepted and 65, 65 and 101 as rejected. A five-digit password
        /// is rejected while "secret" passes. A user name may contain '-' or '_' but may not start
        /// or end with one, and may not contain '.'.
        /// </summary>
        public static TheoryData<string, string, string, bool> Rows = new TheoryData<string, string, string, bool>
        {
            { "a", "secret", "Work", true },
            { new string('a', 64), new string('p', 64), new string('n', 100), true },
            { "al_ice-x", "secret", "Work", true },
            { new string('a', 65), "secret", "Work", false },
            { "-alice", "secret", "Work", false },
            { "alice-", "secret", "Work", false },
            { "_alice", "secret", "Work", false },
            { "alice_", "secret", "Work", false },
            { "al.ice", "secret", "Work", false },
            { "alice", "12345", "Work", false },
            { "alice", new string('p', 65), "Work", false },
            { "alice", "secret", new string('n', 101), false },
            { "alice", "secret", "", false },
        };

        [Theory]
        [MemberData(nameof(Rows))]
        public void IsValid_checks_user_name_password_and_notebook(string userName, string password, string noteBook, bool expected)
        {
            Assert.Equal(expected, new UserInfo { UserName = userName, Password = password, NoteBook = noteBook }.IsValid());
        }
    }
}
