/*
 * Runs two one-off guided tutorials chosen by how many games the player has finished, once user
 * data has loaded. The first main-menu session walks the player to the lab, has them learn the
 * Inspiration power-up, then has them load it into slot 0. The second session, only in the game
 * scene, pauses the countdown and board input and explains Inspiration until a power-up button is
 * clicked. Both flows share one pattern: a typewriter coroutine writes the guide's line while
 * PanelLining slides and grows a mask to frame the control being pointed at. PanelLiningJob and
 * LiningTween are shared so that each new step can stop the previous typing and finish the
 * previous mask move.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GuidedTutorial : MonoBehaviour
{
    public tk2dSprite PanelOwnerSprite;
    public tk2dTextMesh GirlTextMesh;
    public GameObject ShowInspiarationButtonObject;
    public GameObject TapAnyWhereObject;
    public tk2dUIMask PanelMask;
    /// <summary>
    /// Read by index 0 to 3 after each mask move, so at least four colliders must be assigned.
    /// </summary>
    public BoxCollider[] Sides;
    // used to kill the previous job if interupted
    Job PanelLiningJob;
    /// <summary>
    /// Position tween of the mask; PanelLining finishes it early when a new step starts before it
    /// ends.
    /// </summary>
    Tween LiningTween;

    IEnumerator Start()
    {
        // Data is null until loading finishes, and both branches below read it.
        while (UserDataManager.Instance.Data == null)
            yield return null;

        if (UserDataManager.Instance.Data.TotalNumOfGamesPlayed == 1)
        {
            // set the panel out of camera view
            gameObject.transform.position = new Vector3(0, 0, -200);
            PanelOwnerSprite.transform.localPosition = new Vector3(-1500, -700, -1);

            // start the tutorial
            ShowInspiarationButtonObject.SetActive(false);
            TapAnyWhereObject.SetActive(false);
            StartCoroutine(TutorialStep1());
        }

        // tutorial 2
        if (UserDataManager.Instance.Data.TotalNumOfGamesPlayed == 2)
        {
            // only shown in the game scene
            if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name.Equals("GameScene"))
            {
                // Only the returned job is stored, so KillGuidedTutorial can stop this flow during
                // its first second.
                PanelLiningJob = Job.Make(ShowControllsStep());
            }
        }
    }

    IEnumerator TutorialStep1()
    {
        yield return new WaitForSeconds(1);

        // wait while the daily rewards panel is on the screen
        while (DailyRewardsPanel.Reference && DailyRewardsPanel.Reference.IsShowing)
            yield return null;

        // scale y according to aspect ratio
        float yOffset = Mathf.Max((((float)Screen.height) / ((float)Screen.width) - (16f / 9f)) * 2180 / 4f, 0);

        // activate tap anywhere button
        TapAnyWhereObject.SetActive(true);

        // tween to lab panel
        Go.to(PanelOwnerSprite.transform, 1, new TweenConfig().localPosition(new Vector3(-405, -790 - yOffset, -1)).setEaseType(EaseType.ExpoOut).onComplete((AbstractTween tween) =>
        {
            // show lab canvas once tweeen ended
            ShowInspiarationButtonObject.SetActive(true);
            ShowInspiarationButtonObject.transform.localPosition = new Vector3(-150, -485 - yOffset, -1);
        }));

        // wait a little for the lab tween to end
        yield return new WaitForSeconds(1.0f);

        char[] msg;

        // If Inspiration is already learned, the lab steps are skipped and the flow goes straight
        // to the pre-game prompt.
        if (PowerUpsData.GetUserUpgradeLevel(PowerUpsEnum.Inspiration) <= 0)
        {
            // kill any coroutines running
            if (PanelLiningJob != null)
                PanelLiningJob.Kill();

            msg = ("Hi there! Before we begin, let's visit the lab...").ToCharArray();
            PanelLiningJob = Job.Make(TypeWriter(msg, GirlTextMesh));
            // The mask grows out from the guide sprite's spot with zero size, so the first framing
            // expands from there.
            PanelMask.transform.localPosition = new Vector3(PanelOwnerSprite.transform.localPosition.x, PanelOwnerSprite.transform.localPosition.y, 0);
            PanelMask.MaskSize = Vector2.zero;
            StartCoroutine(PanelLining(new Vector3(420f, -890 - yOffset, 0), new Vector2(205, 156)));

            // wait for the lab to open
            while (!MainMenuSceneManager.Instance.LabRoot.activeInHierarchy)
                yield return null;

            // kill any coroutines running
            if (PanelLiningJob != null)
                PanelLiningJob.Kill();

            msg = ("Now, let's learn the Inspiration power-up spell!").ToCharArray();
            PanelLiningJob = Job.Make(TypeWriter(msg, GirlTextMesh));
            StartCoroutine(PanelLining(new Vector3(227f, 35 + yOffset, 0), new Vector2(256, 120)));

            // wait for the power up to be learned
            while (PowerUpsData.GetUserUpgradeLevel(PowerUpsEnum.Inspiration) <= 0)
                yield return null;
        }

        // kill any coroutines running
        if (PanelLiningJob != null)
            PanelLiningJob.Kill();

        msg = ("Right! Now back to the pre-game screen!").ToCharArray();
        PanelLiningJob = Job.Make(TypeWriter(msg, GirlTextMesh));
        StartCoroutine(PanelLining(new Vector3(0f, -888 - yOffset, 0), new Vector2(220, 180)));

        while (!MainMenuSceneManager.Instance.PlayRoot.activeInHierarchy)
            yield return null;

        // The prompt is shown only when slot 0 is empty. Otherwise the wait below runs with the
        // previous message still on screen.
        if (UserDataManager.Instance.Data.GetLoadedPowerUp(0) == PowerUpsEnum.Null)
        {
            if (PanelLiningJob != null)
                PanelLiningJob.Kill();

            msg = "Prepare your newly learned spell...".ToCharArray();
            PanelLiningJob = Job.Make(TypeWriter(msg, GirlTextMesh));
            StartCoroutine(PanelLining(new Vector3(-375, -200 + yOffset, 0), new Vector2(150, 180)));
        }

        // Waits until slot 0 holds Inspiration in particular, so any other power-up in that slot
        // keeps the tutorial waiting.
        while (UserDataManager.Instance.Data.GetLoadedPowerUp(0) != PowerUpsEnum.Inspiration)
            yield return null;

        // kill any coroutines running
        if (PanelLiningJob != null)
            PanelLiningJob.Kill();

        // Clears the text before the guide moves, so the last prompt does not follow the sprite.
        GirlTextMesh.text = string.Empty;
        GirlTextMesh.Commit();
        Go.to(PanelOwnerSprite.transform, 0.7f, new TweenConfig().localPosition(new Vector3(-400, -200, -1)).setEaseType(EaseType.ExpoOut));
        Go.to(ShowInspiarationButtonObject.transform, 0.7f, new TweenConfig().localPosition(new Vector3(-130, 15, -1)).setEaseType(EaseType.ExpoOut));

        // Waits out the 0.7 s tweens before the closing message.
        yield return new WaitForSeconds(1f);

        char[] msg2 = ("Well done! Let's get cracking!").ToCharArray();
        PanelLiningJob = Job.Make(TypeWriter(msg2, GirlTextMesh));
        StartCoroutine(PanelLining(new Vector3(30f, -720 - yOffset, 0), new Vector2(600, 180)));
    }

    /// <summary>
    /// Adds one character and commits the mesh each step. WaitForSeconds always waits at least one
    /// frame, so this usually types about one character per frame.
    /// </summary>
    IEnumerator TypeWriter(char[] msg, tk2dTextMesh GirlTextMesh)
    {
        int i;
        GirlTextMesh.text = string.Empty;
        GirlTextMesh.Commit();
        for (i = 0; i < msg.Length; i++)
        {
            GirlTextMesh.text += msg[i];
            GirlTextMesh.Commit();
            yield return new WaitForSeconds(0.008f);
        }
    }

    IEnumerator PanelLining(Vector3 newPos, Vector2 newSize)
    {
        // Jumps a running mask tween to its end, so the new tween starts from a settled position.
        if ((LiningTween != null) && (LiningTween.state == TweenState.Running))
            LiningTween.complete();

        LiningTween = Go.to(PanelMask.transform, 1, new TweenConfig().localPosition(newPos).setEaseType(EaseType.ExpoOut));

        float TimeElapsed = 0.0f;
        // Start size and total change are captured once. For 0x0 to 205x156, half a second in
        // gives about 102.5x78.
        float origWidth = PanelMask.MaskSize.x;
        float newWidth = newSize.x - PanelMask.MaskSize.x;
        float origHeigth = PanelMask.MaskSize.y;
        float newHeigth = newSize.y - PanelMask.MaskSize.y;
        float currentPer;

        while (TimeElapsed < 1.0f)
        {
            TimeElapsed += Time.deltaTime;
            // Mathf.Lerp clamps its t to 0..1, so the final frame, where TimeElapsed passes 1,
            // lands exactly on newSize.
            currentPer = Mathf.Lerp(0, 1, (TimeElapsed / 1.0f));
            PanelMask.MaskSize = new Vector2(origWidth + (newWidth * currentPer), origHeigth + (newHeigth * currentPer));
            // The mask is rebuilt after every size change; without this the new size would not
            // show.
            PanelMask.Build();

            yield return null;
        }

        // Places the colliders at the top-left, top-right, bottom-right and bottom-left corners of
        // the finished mask. This runs only after the roughly one-second resize, when the position
        // tween has also ended.
        Sides[0].transform.localPosition = new Vector3(PanelMask.transform.localPosition.x - PanelMask.MaskSize.x / 2.0f, PanelMask.transform.localPosition.y + PanelMask.MaskSize.y / 2.0f, PanelMask.transform.localPosition.z);
        Sides[1].transform.localPosition = new Vector3(PanelMask.transform.localPosition.x + PanelMask.MaskSize.x / 2.0f, PanelMask.transform.localPosition.y + PanelMask.MaskSize.y / 2.0f, PanelMask.transform.localPosition.z);
        Sides[2].transform.localPosition = new Vector3(PanelMask.transform.localPosition.x + PanelMask.MaskSize.x / 2.0f, PanelMask.transform.localPosition.y - PanelMask.MaskSize.y / 2.0f, PanelMask.transform.localPosition.z);
        Sides[3].transform.localPosition = new Vector3(PanelMask.transform.localPosition.x - PanelMask.MaskSize.x / 2.0f, PanelMask.transform.localPosition.y - PanelMask.MaskSize.y / 2.0f, PanelMask.transform.localPosition.z);
    }

    /// <summary>
    /// Handles a power-up click in the first second of the controls step. It stops that step's job
    /// so the panel never appears, then removes itself from every button.
    /// </summary>
    void KillGuidedTutorial(tk2dUIItem sender)
    {
        if (PanelLiningJob != null)
            PanelLiningJob.Kill();

        for (int i = 0; i < PowerUpsController.Instance.PowerUpsActivationPanel.PowerUpBtns.Length; i++)
            PowerUpsController.Instance.PowerUpsActivationPanel.PowerUpBtns[i].uiItem.OnClickUIItem -= KillGuidedTutorial;
    }

    void KillSelf(tk2dUIItem sender)
    {
        // Moves the panel far off-screen as well as deactivating it, then resumes the countdown
        // and board input paused by ShowControllsStep.
        gameObject.transform.localPosition = new Vector3(5000, 0, 0);
        gameObject.SetActive(false);
        TimeController.Instance.PauseCountDown(false);
        TileboardInputController.Instance.Pause(false);

        for (int i = 0; i < PowerUpsController.Instance.PowerUpsActivationPanel.PowerUpBtns.Length; i++)
            PowerUpsController.Instance.PowerUpsActivationPanel.PowerUpBtns[i].uiItem.OnClickUIItem -= KillSelf;
    }

    IEnumerator ShowControllsStep()
    {
        float yOffset = Mathf.Max((((float)Screen.height) / ((float)Screen.width) - (16f / 9f)) * 2180 / 4f, 0);

        // During the one-second delay, a power-up click cancels the whole step.
        for (int i = 0; i < PowerUpsController.Instance.PowerUpsActivationPanel.PowerUpBtns.Length; i++)
        {
            PowerUpsController.Instance.PowerUpsActivationPanel.PowerUpBtns[i].uiItem.OnClickUIItem += KillGuidedTutorial;
        }

        yield return new WaitForSeconds(1);

        // After the delay, a click on any power-up button closes the panel and unpauses the game
        // instead.
        for (int i = 0; i < PowerUpsController.Instance.PowerUpsActivationPanel.PowerUpBtns.Length; i++)
        {
            PowerUpsController.Instance.PowerUpsActivationPanel.PowerUpBtns[i].uiItem.OnClickUIItem -= KillGuidedTutorial;
            PowerUpsController.Instance.PowerUpsActivationPanel.PowerUpBtns[i].uiItem.OnClickUIItem += KillSelf;
        }

        gameObject.transform.position = new Vector3(0f, 0, -10);
        PanelOwnerSprite.transform.localPosition = new Vector3(-1500, -700, -1);

        ShowInspiarationButtonObject.SetActive(false);
        // The countdown and board input stay paused until KillSelf runs.
        TimeController.Instance.PauseCountDown(true);
        TileboardInputController.Instance.Pause(true);

        PanelMask.transform.localPosition = new Vector3(PanelOwnerSprite.transform.localPosition.x, PanelOwnerSprite.transform.localPosition.y, 0);
        PanelMask.MaskSize = Vector2.zero;


        Go.to(PanelOwnerSprite.transform, 1, new TweenConfig().localPosition(new Vector3(-405, -400, -1)).setEaseType(EaseType.ExpoOut).onComplete((AbstractTween tween) =>
        {
            // show lab canvas once tweeen ended
            ShowInspiarationButtonObject.SetActive(true);
            ShowInspiarationButtonObject.transform.localPosition = new Vector3(-150, -100, -1);
        }));

        //wait a little for the tween to end
        yield return new WaitForSeconds(0.5f);

        char[] msg1 = ("Inspiration lets you see a word that's already somewhere on the board!\n               ~Good Luck!~").ToCharArray();
        // This typing runs as a plain coroutine, not as the stored job, so KillGuidedTutorial no
        // longer affects it.
        StartCoroutine(TypeWriter(msg1, GirlTextMesh));

        // With exactly two power-up buttons the frame shifts 100 units right; any other count
        // centres it at x = 0.
        if (PowerUpsController.Instance.PowerUpsActivationPanel.PowerUpBtns.Length == 2)
            StartCoroutine(PanelLining(new Vector3(100f, (-860) - yOffset, 0), new Vector2(165, 178)));
        else
            StartCoroutine(PanelLining(new Vector3(0f, (-860) - yOffset, 0), new Vector2(165, 178)));
    }
}
