/*
 * Holds one bounty row's sprites, text meshes, button and progress bar, which BountyPanel fills
 * from a Bounty on each layout pass.
 */
using UnityEngine;

public class BountyScrollItem : SolvaraMonoBehaviour {

    public tk2dSprite IconSprite;

	public tk2dTextMesh TitleTextmesh;

    public tk2dTextMesh RewardTextmesh;

    public tk2dSprite RewardSprite;

    public tk2dUIItem Button;

    public tk2dBaseSprite ButtonColourSprite;

    public tk2dTextMesh ButtonTextmesh;

    public tk2dTextMesh ProgressTextmesh;

    public tk2dUIProgressBar ProgressBar;
}
