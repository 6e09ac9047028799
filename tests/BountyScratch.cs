using System.IO;
using Xunit;
using Xunit.Abstractions;
public class BountyScratch
{
    readonly ITestOutputHelper o; public BountyScratch(ITestOutputHelper o) { this.o = o; }
    [Fact]
    public void Scratch()
    {
        using (var save = new Save())
        {
            Host.Start();
            var d = UserDataManager.Instance.Data;
            d.Bounties = new Bounty[4];
            d.Bounties[0] = new WordBounty { WordToFind = "CAT", Type = BountyType.FindWord, Progress = 2, Goal = 3, RewardType = RewardType.Lives, Reward = 2, IsClaimed = true, TimeSkipped = 12345 };
            Host.Quit();
            string raw = SolvaraAES.Instance.Decrypt(File.ReadAllText(save.File("userData.dat")));
            int i = raw.IndexOf("Bounties"); o.WriteLine(raw.Substring(i < 0 ? 0 : i, 600));
            Host.Start();
            Bounty b = UserDataManager.Instance.Data.Bounties[0];
            o.WriteLine(b.GetType().Name + " " + b.Title + " " + b.Progress + "/" + b.Goal + " " + b.RewardType + " " + b.Reward + " " + b.IsClaimed + " " + b.TimeSkipped);
            Host.Quit();
        }
    }
}
