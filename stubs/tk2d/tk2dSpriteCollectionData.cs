// Stand-in for tk2d's sprite collection: one collection shared by every sprite, knowing each sprite name the
// game looks up; the images are blank squares of one size.
using UnityEngine;

public class tk2dSpriteCollectionData
{
    public const float SpriteSize = 100f;

    static readonly string[] Names = {
        "tileNormal", "tileGreen", "tileLighted",
        "tileMultiplier2", "tileMultiplier3", "tileMultiplier4", "tileMultiplier5",
        "toastReady", "toastGo", "toastTimesUp", "toastWordBlast", "toastWordFormed",
        "toastSpellicious", "toastSpelltastic", "toastSpellerific",
        "powerUpInspiration", "powerUpTimeFreeze", "powerUpShuffle", "powerUpFrenzy", "powerUpVision",
        "powerUpFreeze",
        "bountyWords", "bountyTiles", "bountyPoints", "currency", "heartIcon", "googlePlayLogo",
        "labIconx2Crystal", "labIconx3Exp", "labIconHearts", "labIconMoreHearts",
        "labIcon200Crystal", "labIcon500Crystal", "labIcon12000Crystal",
    };

    public static readonly tk2dSpriteCollectionData Shared = new tk2dSpriteCollectionData();

    public readonly tk2dSpriteDefinition[] spriteDefinitions;

    tk2dSpriteCollectionData()
    {
        spriteDefinitions = new tk2dSpriteDefinition[Names.Length];
        for (int i = 0; i < Names.Length; i++)
            spriteDefinitions[i] = new tk2dSpriteDefinition(Names[i], new Vector2(SpriteSize, SpriteSize));
    }

    // -1 when the collection has no sprite of that name.
    public int GetSpriteIdByName(string name)
    {
        for (int i = 0; i < spriteDefinitions.Length; i++)
            if (spriteDefinitions[i].name == name)
                return i;
        return -1;
    }

    public bool IsValidSpriteId(int id)
    {
        return id >= 0 && id < spriteDefinitions.Length;
    }
}
