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
}
