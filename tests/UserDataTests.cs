/*
 * Checks that user data survives a restart: values set between Host.Start and Host.Quit are
 * written to userData.dat in encrypted form and read back on the next start. A cut-off file makes
 * the next start treat the player as new, and that player's data is saved again.
 */
using System.IO;
using Xunit;

public class UserDataTests
{
    [Fact]
    public void SavedUserDataIsEncryptedAndReadsBackAfterARestart()
    {
        using (Save save = new Save())
        {
            Host.Start();
            UserData data = UserDataManager.Instance.Data;
            data.Coins = 4321;
            data.Exp = 77;
            data.TotalNumOfGamesPlayed = 3;
            Host.Quit();

            // Neither the value nor the field name appears in the stored text.
            string raw = File.ReadAllText(save.File("userData.dat"));
            Assert.DoesNotContain("4321", raw);
            Assert.DoesNotContain("Coins", raw);

            Host.Start();
            data = UserDataManager.Instance.Data;
            Assert.Equal(4321, data.Coins);
            Assert.Equal(77, data.Exp);
            Assert.Equal(3, data.TotalNumOfGamesPlayed);
            Host.Quit();
        }
    }

    [Fact]
    public void ASaveCutOffWhileWritingStartsANewPlayerWhoseDataIsSaved()
    {
        using (Save save = new Save())
        {
            Host.Start();
            UserDataManager.Instance.Data.Coins = 4321;
            Host.Quit();
            string raw = File.ReadAllText(save.File("userData.dat"));
            string json = EncryptedFileStream.Read(save.File("userData.dat"));
            // Cut off half way: as stored (it does not decrypt), and as text before encryption (it does not deserialize).
            foreach (string cut in new[] { raw.Substring(0, raw.Length / 2), SolvaraAES.Instance.Encrypt(json.Substring(0, json.Length / 2)) })
            {
                File.WriteAllText(save.File("userData.dat"), cut);
                Host.Start();
                Assert.Equal("TutorialScene", Host.SceneName());
                UserDataManager.Instance.Data.Coins = 1234;
                Host.Quit();
                // Reading back through EncryptedFileStream shows that the new player's data
                // replaced the cut file.
                Assert.Contains("1234", EncryptedFileStream.Read(save.File("userData.dat")));
            }
        }
    }
}
