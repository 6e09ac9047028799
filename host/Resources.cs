// The assets the game loads by name through Resources.Load (shared/own-gaps.md §5). Art and sound are blank.
using System;
using UnityEngine;
using static Build;

public static class GameResources
{
    static readonly string[] AudioNames = { "panelSlideIn", "panelSlideOut", "visionArrowAppear", "freeze", "inspiration", "frenzy", "shuffle", "hint" };
    static readonly string[] PhotoNames = { "GrandMaster", "Master", "Expert", "Intermediate", "Novice", "User_Default" };

    public static void Register()
    {
        var globals = new GameGlobalsSO();
        globals.name = "globals";
        Resource("globals", globals);

        Resource("GuidedTutorial", GuidedTutorialPrefab());

        foreach (string name in AudioNames)
            Resource("Audio/" + name, Clip(name));
        foreach (string name in PhotoNames)
        {
            var photo = new Texture2D(1, 1, TextureFormat.RGB24, false);
            photo.name = name;
            Resource("AIPhotos/" + name, photo);
        }

        Resource("PowerUps/Freeze/ScreenOverlay", Overlay("FreezeScreenOverlay"));
        Resource("PowerUps/Frenzy/ScreenOverlay", Overlay("FrenzyScreenOverlay"));
        Resource("PowerUps/Freeze/FreezeExtension", Extension("FreezeExtension"));
        Resource("PowerUps/Frenzy/FrenzyExtension", Extension("FrenzyExtension"));
        Resource("PowerUps/Vision/UIPowerUpVisionPanel", VisionPanel());
        GameObject arrow = Prefab("TileLinkArrow");
        Child<tk2dSprite>(arrow.transform, "Arrow");
        arrow.AddComponent<ArrowCaption>().Caption = Text(arrow.transform, "VisionArrow", "");
        Resource("PowerUps/Inspiration/TileLinkArrow", arrow);
    }

    /// <summary>A silent clip.</summary>
    public static AudioClip Clip(string name)
    {
        AudioClip clip = AudioClip.Create(name, 1, 1, 44100, false);
        return clip;
    }

    /// <summary>
    /// The guide: her sprite with the speech text under it, the "show Inspiration" picture, the
    /// tap-anywhere layer, the mask that frames a button and the four colliders around it.
    /// </summary>
    static GameObject GuidedTutorialPrefab()
    {
        GameObject root = Prefab("GuidedTutorial");
        var guide = root.AddComponent<GuidedTutorial>();
        guide.PanelOwnerSprite = Child<tk2dSprite>(root.transform, "PanelOwnerSprite");
        guide.GirlTextMesh = Text(guide.PanelOwnerSprite.transform, "GirlTextMesh", "", 420f, 60f);
        guide.ShowInspiarationButtonObject = Child<tk2dSprite>(root.transform, "ShowInspirationButton").gameObject;
        guide.TapAnyWhereObject = Child<tk2dSprite>(root.transform, "TapAnyWhere").gameObject;
        guide.PanelMask = Child<tk2dUIMask>(root.transform, "PanelMask");
        guide.Sides = new BoxCollider[4];
        for (int i = 0; i < 4; i++)
            guide.Sides[i] = Child<BoxCollider>(root.transform, "Side" + i);
        return root;
    }

    /// <summary>A power-up's screen tint: a sprite and a particle system in its children.</summary>
    static GameObject Overlay(string name)
    {
        GameObject root = Prefab(name);
        Child<tk2dSprite>(root.transform, "Tint");
        Child<ParticleSystem>(root.transform, "Particles");
        return root;
    }

    /// <summary>The "+Ns" label a power-up shows when it adds time.</summary>
    static GameObject Extension(string name)
    {
        GameObject root = Prefab(name);
        Text(root.transform, "Label", "");
        return root;
    }

    /// <summary>
    /// The scroll that lists the words Inspiration finds: three texts between two handles. The panel
    /// lays them out from 0 to its scroll width (1000) and rests at x 0; they sit under a node half
    /// that width to the left, so that the scroll is centred on the screen (the camera looks at 0).
    /// </summary>
    static GameObject VisionPanel()
    {
        GameObject root = Prefab("UIPowerUpVisionPanel");
        var panel = root.AddComponent<UIPowerUpVisionPanel>();
        Transform scroll = Ui.Node("Scroll", root.transform, -500f, 0f).transform;
        panel.TextMeshes = new tk2dTextMesh[3];
        for (int i = 0; i < panel.TextMeshes.Length; i++)
            panel.TextMeshes[i] = Text(scroll, "Word" + i, "");
        panel.LeftScrollHandle = Ui.Node("LeftScrollHandle", scroll, 0f, 0f).transform;
        panel.RightScrollHandle = Ui.Node("RightScrollHandle", scroll, 0f, 0f).transform;
        return root;
    }
}
